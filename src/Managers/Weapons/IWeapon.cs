using UnityEngine;

namespace Managers.Weapons
{
    /// <summary>
    /// An interface for weapons that can shoot and be stopped
    /// </summary>
    public interface IWeapon
    {
        /// <summary>
        /// The position a shot is created from.
        /// </summary>
        Transform PfPosition { get; set; } // The transform of the position to be instantiated
        /// <summary>
        /// Cooldown that controls how often OnShoot may fire.
        /// </summary>
        Cooldown ShootCooldown { get; set; }
        float Damage { get; set; }
        float FireCooldown { get; set; }

        /// <summary>
        /// isHostile tells whether the shot comes from an enemy or from the player.
        /// </summary>
        void OnShoot(Vector3 playerPosition, Vector3 shootingDirection, bool isHostile);

        void StopShooting();
    }
}
