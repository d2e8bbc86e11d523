/*
 * Moves a projectile in a straight line and passes each trigger contact to
 * tools.ComputeProjectileHit. It then either stops the projectile on an enemy or fades it out on
 * an obstacle.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Enemies.Mirage;

public class Projectile : MonoBehaviour
{
    public int Id;
    public float Speed;
    public float Damage;
    public bool EnemyProjectile;
    public Vector2 Direction;
    // Check LightQuantityComponent -> (is set there accordingly)
    public bool IsLightProjectile;

    public bool isParryable = true;
    public bool wasParried = false;

    public void InitialiseProjectile(float speed, Vector3 direction, float damage, bool enemyProjectile, bool isLightProjectile)
    {
        Id = ProjectileManager.instance.getProjectileID();

        Speed = speed;
        // Normalizing makes the velocity's length equal speed, e.g. direction (3,4) at speed 10
        // gives (6,8). The rotation uses the raw vector, which has the same angle.
        Direction = direction.normalized;
        Damage = damage;
        EnemyProjectile = enemyProjectile;

        IsLightProjectile = isLightProjectile;

        gameObject.GetComponent<Rigidbody2D>().velocity = speed * Direction;

        gameObject.transform.eulerAngles = new Vector3(0, 0, tools.getAngleFromVectorFloat(direction));
    }

    // basic 2d collider, collides with everything....
    void OnTriggerEnter2D(Collider2D collider)

    {
        bool enemyHit = tools.ComputeProjectileHit(collider, Damage, gameObject, EnemyProjectile, IsLightProjectile);
        MiragePart mp;
        
        // A parried projectile that hits a Mirage part reports back to that part's MirageAI.
        if (enemyHit && collider.gameObject.CompareTag("Enemy") && wasParried && collider.gameObject.TryGetComponent<MiragePart>(out mp)) mp.MirageAI.ParryHit(gameObject);

        if (enemyHit && (collider.gameObject.CompareTag("Enemy") && !EnemyProjectile))
        {
            // Removing the Rigidbody2D stops the projectile in place; the GameObject itself is not
            // destroyed here.
            Destroy(gameObject.GetComponent<Rigidbody2D>());
        } else
        {

            if (collider.gameObject.CompareTag("Obstacle"))
            { // Or a mask?
                Projectile projectile = transform.gameObject.GetComponent<Projectile>();
                // The fade runs as a coroutine on this component and destroys this GameObject
                // after 3 seconds.
                StartCoroutine(ProjectileManager.instance.FadeAndDestroy(3, projectile.gameObject));
            } 
        }

    }
}
