/*
 * Boss laser bolt moved by the rigidbody velocity set in InitProjectile, which must run before any
 * hit because OnTriggerEnter2D uses Damage and PlayerAccess. Hitting the player deals damage, and
 * hitting an Enemy-tagged small tower restores it to phase one; either hit, or an Obstacle,
 * destroys the bolt, and any other collider lets it pass.
 */
using PlayerCharacter;
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class LaserProjectile : MonoBehaviour
    {
        private Rigidbody2D _rb;
        private PlayerAccess PlayerAccess { get; set; }
        private float Damage { get; set; }

        public void InitProjectile(Vector2 direction, float damage, PlayerAccess playerAccess)
        {
            _rb = GetComponent<Rigidbody2D>();
            _rb.velocity = direction;
            Damage = damage;
            PlayerAccess = playerAccess;
        }

        public void OnTriggerEnter2D(Collider2D col)
        {
            if (col.gameObject.CompareTag("Player"))
            {
                // The second argument, true, marks this as light-type damage.
                PlayerAccess.DealDamage(Damage, true);
            }
            else if ((col.gameObject.CompareTag("Enemy") && col.gameObject.TryGetComponent<SmallTowers>(out var tower)))
            {   
                tower.RestoreTower(true, 1);
            }
            else if (!col.gameObject.CompareTag("Obstacle"))
            {
                // Any collider that is not the player, a small tower or an obstacle is passed
                // through, and the bolt stays alive.
                return;
            }
            Destroy(this.gameObject);
        }
    }
}
