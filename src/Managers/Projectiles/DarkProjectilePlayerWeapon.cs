using UnityEngine;

namespace Managers.Projectiles
{
    /// <summary>
    /// The dark ranged weapon's projectile. While it flies its damage grows by its starting damage
    /// every second, up to MaxDamage. Hits are handled by Projectile.
    /// </summary>
    public class DarkProjectilePlayerWeapon : Projectile
    {
        public float MaxDamage;
        private float _startDamage;

        public void InitialiseProjectile(float speed, Vector3 direction, float damage, bool isHostile, float maxDamage)
        {
            base.InitialiseProjectile(speed, direction, damage, isHostile, false);
            _startDamage = damage;
            MaxDamage = maxDamage;
        }

        void Update()
        {
            Damage = Mathf.Min(Damage + _startDamage * Time.deltaTime, MaxDamage);
        }
    }
}
