/*
 * Static helpers shared by players, enemies and projectiles: angle and rotation math, melee hits
 * with parrying, projectile hit resolution, an intercept calculation, a reflection setter for a
 * Light2D shape path, and a raycast along the last segment of a point list. Deriving from
 * UnityEngine.Object lets the static methods call Instantiate and Destroy directly. Melee and
 * projectile hits both route damage to BoshyPart, MiragePart or EnemieBase scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Enemies.Boshy;
using Enemies.Mirage;

public class tools : UnityEngine.Object
{

    /// <summary>
    /// Normalizes, takes atan2 in degrees and shifts negatives up by 360 so the result lies in [0,
    /// 360). For example, (0,-1) gives -90 and then 270, and a zero vector gives 0.
    /// </summary>
    public static float getAngleFromVectorFloat(Vector3 dir)
    {
        dir = dir.normalized;
        float n = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (n < 0) n += 360;

        return n;
    }

    /// <summary>
    /// Rotates around the z axis by angle degrees through Quaternion.Euler, leaving the z component
    /// as it is.
    /// </summary>
    public static Vector3 RotateAroundAxis(Vector3 vector, float angle, Vector3 axis = default) {
        return Quaternion.Euler(0f, 0f, angle) * vector;
    }
    
    /// <summary>
    /// Applies the 2D rotation matrix, counterclockwise for positive angles, so (1,0) rotated by 90
    /// gives about (0,1); angle_in_rad holds the sine and angle_out_rad the cosine.
    /// </summary>
    public static Vector2 rotateVector2D(Vector2 vector, float angle)
    {
        var angle_in_rad = Mathf.Sin(angle* Mathf.Deg2Rad);
        var angle_out_rad = Mathf.Cos(angle*Mathf.Deg2Rad);
        var out_x = vector.x; 
        var out_y = vector.y;
         
        return new Vector2(angle_out_rad * out_x - angle_in_rad * out_y, angle_in_rad * out_x + angle_out_rad * out_y);
    }

    public static void MeleeAttack(Vector3 playerPosition, Vector3 attackDirection, float attackRange, LayerMask enemyLayers, float damage, bool weaponIsLight, Transform parryParticle)
    {
        Collider2D[] hitEnemies = Physics2D.OverlapCircleAll(playerPosition, attackRange, enemyLayers);

        foreach (var enemy in hitEnemies)
        {
            var directionToOther = enemy.transform.position - playerPosition;
            directionToOther.Normalize();

            // With a unit attackDirection, a dot product below 0.5 means the target lies more than
            // 60 degrees off the swing, so the hit area is a 120 degree wedge.
            if (Vector2.Dot(directionToOther, attackDirection) < 0.5)
            {
                continue;
            }

            GameObject other = enemy.gameObject;

            // if other gameobject is an enemy or a mirrored enemy
            if (other.CompareTag("Enemy") || other.CompareTag("EnemyMirror"))
            {
                // An object may carry any of the three scripts, and each one found receives the
                // damage.
                var enemyScript = other.GetComponent<EnemieBase>();
                var boshyPartScript = other.GetComponent<BoshyPart>();
                var miragePartScript = other.GetComponent<MiragePart>();
                enemyScript?.DamageTarget(damage, weaponIsLight);
                boshyPartScript?.DamageTarget(damage, weaponIsLight);
                miragePartScript?.DamageTarget(damage, weaponIsLight);
            }

            // if other gameobject is a projectile
            if (other.CompareTag("Projectile"))
            {
                var projectileScript = other.GetComponent<Projectile>();
                if (projectileScript == null) continue;
                
                // A parried projectile keeps its speed times 2.2 but is redirected toward the
                // mouse, measured from the projectile, so speed 5 becomes 11.
                float projectileSpeed = other.GetComponent<Rigidbody2D>().velocity.magnitude;
                const float speedMultiplier = 2.2f;
                Vector3 directionFromMousePosition = ((Vector3)(Vector2)InputManager.instance.getMousePosition(false) - projectileScript.transform.position).normalized;
                if (projectileScript.EnemyProjectile)
                {
                    // Only enemy projectiles marked parryable are reflected, and only when their
                    // light or dark kind matches the weapon's; the two branches are the light and
                    // dark cases.
                    if (projectileScript.IsLightProjectile & weaponIsLight & projectileScript.isParryable)
                    {
                        other.GetComponent<Rigidbody2D>().velocity = (Vector2)(directionFromMousePosition.normalized * projectileSpeed * speedMultiplier);
                        projectileScript.wasParried = true;
                        // The particle spawns at the tip of attackDirection and is turned so its
                        // local up axis points toward the mouse.
                        Instantiate(parryParticle, playerPosition + attackDirection, Quaternion.Euler(0f, 0f, getAngleFromVectorFloat(directionFromMousePosition) - 90f));
                        AudioManager.instance.PlayFromGameObject("parry_succ", projectileScript.transform.gameObject, 1f);
                    }
                    else if (!projectileScript.IsLightProjectile & !weaponIsLight & projectileScript.isParryable)
                    {
                        other.GetComponent<Rigidbody2D>().velocity = (Vector2)(directionFromMousePosition.normalized * projectileSpeed * speedMultiplier);
                        projectileScript.wasParried = true;
                        Instantiate(parryParticle, playerPosition + attackDirection, Quaternion.Euler(0f, 0f, getAngleFromVectorFloat(directionFromMousePosition) - 90f));
                        AudioManager.instance.PlayFromGameObject("parry_succ", projectileScript.transform.gameObject, 1f);
                    }

                }
            }
        }
    }
    //Comment this method out to not see Melee attack indication on screen
    public static void DrawMeleeAttack(float attackRange, Vector3 playerPosition, Vector3 attackDirection)
    {
        GameObject gameObject = new GameObject();
        LineRenderer lineRenderer = gameObject.AddComponent<LineRenderer>();

        lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
        lineRenderer.startColor = Color.blue;
        lineRenderer.endColor = Color.blue;
        // The 102 points are the centre, 100 arc points and the centre again, which closes the
        // wedge outline.
        lineRenderer.positionCount = 102;
        lineRenderer.startWidth = 0.1f;
        lineRenderer.endWidth = 0.1f;
        lineRenderer.rendererPriority = 5;
        List<Vector3> points = new List<Vector3>();

        points.Add(new Vector3(playerPosition.x, playerPosition.y, 0));//from
        // The arc starts 45 degrees counterclockwise of the attack direction and steps 0.9 degrees
        // clockwise 99 times, ending about 44 degrees on the other side.
        var angle = getAngleFromVectorFloat(attackDirection) + 45;

        for (int i = 0; i < 100; i++)
        {
            float y = Mathf.Sin((Mathf.Deg2Rad * angle)) * attackRange;
            float x = Mathf.Cos((Mathf.Deg2Rad * angle)) * attackRange;
            points.Add(new Vector3(playerPosition.x + x, playerPosition.y + y, 0));
            angle -= 0.9f;
        }
        points.Add(new Vector3(playerPosition.x, playerPosition.y, 0));//to
        lineRenderer.SetPositions(points.ToArray());
        Destroy(gameObject, 0.5f);
        Destroy(lineRenderer.material, 0.5f);
    }

    /// <summary>
    /// Returns true when the projectile go struck an opponent. That means a non-enemy projectile
    /// hitting Enemy or EnemyMirror, an enemy projectile hitting Player, or a projectile with
    /// wasParried set hitting Enemy. Other contacts return false and change nothing.
    /// </summary>
    public static bool ComputeProjectileHit(Collider2D collider, float damage,  GameObject go, bool enemyProjectile, bool IsLightProjectile)
        {
        bool collision_with_opponent = false;
            
            bool hitPlayer = (collider.gameObject.tag == "Player") & enemyProjectile;
            bool hitEnemy = (collider.gameObject.tag == "Enemy") & !enemyProjectile;
            bool hitBoshy = ((collider.gameObject.tag == "EnemyMirror") & !enemyProjectile);
            bool parriedProjectile = false;
            
            Projectile projectileScript;
            if (go.TryGetComponent<Projectile>(out projectileScript)){
                // This lets a projectile reflected by MeleeAttack damage Enemy-tagged objects even
                // when enemyProjectile is true.
                parriedProjectile = ((collider.gameObject.tag == "Enemy") & (projectileScript.wasParried));
            }
            
            if (hitEnemy | hitBoshy | parriedProjectile)
            {
                collision_with_opponent = true;
                BoshyPart boshyPartScript;
                MiragePart miragePartScript;
                EnemieBase enemyScript;
                // Damage goes to the first script found, in the order BoshyPart, MiragePart,
                // EnemieBase, so one hit damages only one of them.
                if (collider.TryGetComponent<BoshyPart>(out boshyPartScript))
                {
                    boshyPartScript.DamageTarget(damage, IsLightProjectile);
                } else if (collider.TryGetComponent<MiragePart>(out miragePartScript))
                {
                    // Outside PhaseOne a MiragePart takes no damage, but the hit still returns
                    // true.
                    if(miragePartScript.MirageAI.phase == MirageAI.Bossphase.PhaseOne)
                        miragePartScript.DamageTarget(damage, IsLightProjectile);
                }
                else if (collider.TryGetComponent<EnemieBase>(out enemyScript)){
                    if (enemyScript != null)
                    {
                        enemyScript.DamageTarget(damage, IsLightProjectile);
                    }
                }
            }
            if (hitPlayer == true)
            {
                collision_with_opponent = true;
                var player_controller = collider.GetComponent<PlayerCharacterMain>();
                if (player_controller != null)
                {
                    player_controller.DamageTarget(damage, IsLightProjectile);
                }
                // Only a player hit destroys the projectile here; after an enemy hit, go is left
                // to the caller.
                Destroy(go);
            }
            return collision_with_opponent;
        }
    

    /// <summary>
    /// The point to aim at from ownPos so that a projectile of projectileSpeed meets a target at
    /// targetPos moving with velocity v = targetMovementDir scaled by targetSpeed. It solves
    /// |targetPos + v t - ownPos| = projectileSpeed t for the earliest t > 0 and returns
    /// targetPos + v t, or targetPos when no meeting is possible.
    /// </summary>
    public Vector2 predictedShooting(Vector2 ownPos, Vector2 targetPos, Vector2 targetMovementDir, Vector2 targetSpeed, float projectileSpeed)
    {
        var v = Vector2.Scale(targetMovementDir, targetSpeed);
        var d = targetPos - ownPos;
        // a t^2 + b t + c = 0
        var a = Vector2.Dot(v, v) - projectileSpeed * projectileSpeed;
        var b = 2f * Vector2.Dot(d, v);
        var c = Vector2.Dot(d, d);
        var t = -1f;
        // a is zero when the target's speed equals projectileSpeed, which leaves the linear
        // equation b t + c = 0; if b is also zero, t stays -1 and targetPos is returned.
        if (a == 0f)
        {
            if (b != 0f) t = -c / b;
        }
        else
        {
            var discriminant = b * b - 4f * a * c;
            if (discriminant >= 0f)
            {
                var root = Mathf.Sqrt(discriminant);
                var t1 = (-b - root) / (2f * a);
                var t2 = (-b + root) / (2f * a);
                // The smaller root is tried first, and the larger one only if the smaller is not
                // positive. Example: ownPos (0,0), a stationary target at (10,0) and speed 5 give
                // a = -25, b = 0 and c = 100, so the roots are 2 and -2, t = 2 and the aim point
                // is (10,0).
                t = Mathf.Min(t1, t2);
                if (t <= 0f) t = Mathf.Max(t1, t2);
            }
        }

        return t > 0f ? targetPos + v * t : targetPos;
    }

   static void SetFieldValue<T>(object obj, string propertyName, T val)
    {
        Type type = obj.GetType();
        // Looks up an instance field of obj's runtime type by name, public or not; if none is
        // found, nothing is set.
        var field = type.GetField(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        field?.SetValue(obj, val);
    }

    public static void SetShapePath(Light2D light, Vector3[] path)
    {
        SetFieldValue(light, "m_ShapePath", path);
    }

    public static GameObject GetGameObjectFromPointList(List<Vector2> points)
    {
        // Needs at least two points; with fewer, the indexing throws.
        var last_point = points[points.Count - 1];
        var second_last_point = points[points.Count - 2];
        var dir = last_point - second_last_point;
        // The ray starts 0.01 units past the second-last point along the last segment and
        // continues in that direction without limit.
        var point = second_last_point + 0.01f * dir.normalized;
        // Setting bits 8 and 9 and then inverting makes the ray ignore those two layers and hit
        // every other layer.
        var layerMask = (1 << 8) | (1 << 9);
        layerMask = ~layerMask;
        var hit = Physics2D.Raycast(point, dir, Mathf.Infinity, layerMask);
        // If the ray hits nothing, hit.collider is null and this line throws.
        return hit.collider.gameObject;
    }
    
}
