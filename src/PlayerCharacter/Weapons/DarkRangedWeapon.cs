/*
 * Ranged weapon. Each shot clones the prefab held in PfPosition at the origin and schedules the
 * clone for destruction after DespawnTimer seconds. It then hands speed, direction, damage, the
 * hostility flag and the damage cap to the clone's DarkProjectilePlayerWeapon component.
 */
using Managers.Projectiles;
using Managers.Weapons;
using UnityEngine;

namespace PlayerCharacter.Weapons
{
    public class DarkRangedWeapon : Object, IWeapon
    {
        private const float DespawnTimer = 10.0f;

        public DarkRangedWeapon(Transform pfPosition, float damage, float fireCooldown, float speed, float maxDamage)
        {
            PfPosition = pfPosition;
            Damage = damage;
            FireCooldown = fireCooldown;
            Speed = speed;
            CurrentDamage = 0;
            MaxDamage = maxDamage;

            // The Cooldown gets the constructor's value; setting FireCooldown later does not
            // change it.
            ShootCooldown = new Cooldown(fireCooldown);
        }

        public void OnShoot(Vector3 origin, Vector3 shootingDirection, bool isHostile)
        {
            // Instantiate and Destroy can be called unqualified because the class derives from
            // UnityEngine.Object.
            var projectile = Instantiate(PfPosition, origin, Quaternion.identity).gameObject;
            // Removes the clone after ten seconds even if nothing else destroys it first.
            Destroy(projectile, DespawnTimer);
            // The prefab must carry DarkProjectilePlayerWeapon; without it GetComponent returns
            // null and the next call throws.
            var projectilePlayerWeapon = projectile.GetComponent<DarkProjectilePlayerWeapon>();
            projectilePlayerWeapon.InitialiseProjectile(Speed, shootingDirection, Damage, isHostile, MaxDamage);
        }

        public void StopShooting()
        {
        }

        public Transform PfPosition { get; set; }
        public Cooldown ShootCooldown { get; set; }
        public float FireCooldown { get; set; }
        public float Damage { get; set; }
        public float MaxDamage { get; }
        private float CurrentDamage { get; }
        public float Speed { get; }
    }
}
