/*
 * A plain weapon object that spawns a projectile one direction vector ahead of a given point and
 * destroys it after five seconds. The projectile's own script receives the speed, direction,
 * damage and hostility. Callers read and start ShootCooldown themselves before calling OnShoot.
 */
using Managers.Weapons;
using UnityEngine;

/*
This script describes all the properties of the weapon.
It specifies the gun itself and also the behaviour it exihibits.
*/

public class Autoturret: Object, IWeapon
{
    public Transform PfPosition { get; set; }
    public Cooldown ShootCooldown { get; set; }
    public float FireCooldown { get; set; }
    public float Damage { get; set; }
    public float Speed { get; set; }
    
    
    private float _despawnTimer = 5f;

    public Autoturret(Transform pfPosition, float damage, float fireCooldown, float speed)
    {
        PfPosition = pfPosition;
        Damage = damage;
        FireCooldown = fireCooldown;
        Speed = speed;
        ShootCooldown = new Cooldown(fireCooldown, 0f, "");
    }


    public void OnShoot(Vector3 targetPosition, Vector3 shootingDirection, bool isHostile)
    {

        // Adding the direction puts the spawn one unit out when the direction is normalized, as
        // Target passes it; converting to Vector2 drops z.
        Vector2 projectilePosition = targetPosition + shootingDirection;

        GameObject projectile = Instantiate(PfPosition, projectilePosition, Quaternion.identity).gameObject;
        Destroy(projectile, _despawnTimer);
        Projectile projectileRef = projectile.GetComponent<Projectile>();
        
        projectileRef.InitialiseProjectile(Speed, shootingDirection, Damage, isHostile, false);
    }

    public void StopShooting() { }
}
