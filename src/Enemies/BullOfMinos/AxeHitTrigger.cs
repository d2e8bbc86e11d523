/*
 * Hitbox for a thrown axe. While Flying it spins and moves along the set direction each physics
 * step. On hitting the player, a SmallTowers enemy or an obstacle it acts on that target. Then,
 * unless it is the main axe, it drops its Rigidbody2D and PolygonCollider2D so it stays where it
 * hit.
 */
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class AxeHitTrigger : MonoBehaviour
    {
        private float _damage;
        private Rigidbody2D _rb;
        private Vector2 _direction;
        public bool mainAxe;
        public PlayerCharacter.PlayerAccess PlayerAccess { get; set; }
        public bool Flying { get; set; }

        public void SetDirection(Vector2 dir)
        {
            _direction = dir;
        }

        private void Start()
        {
            var bullOfMinosEnemy = GetComponentInParent<BullOfMinosEnemy>();
            // Damage is taken from the parent BullOfMinosEnemy when there is one, otherwise 20.
            _damage = bullOfMinosEnemy != null ? bullOfMinosEnemy.damage : 20f;
            _rb = GetComponent<Rigidbody2D>();
        }

        private void FixedUpdate()
        {
            if (!Flying)
            {
                return;
            }
            // Spins 33 degrees per physics step. _direction is not normalized here, so a direction
            // of length 2 gives speed 36.
            transform.Rotate(0,0, 33);
            _rb.velocity = _direction * 18;
        }

        public void OnTriggerEnter2D(Collider2D col)
        {
            if (col.gameObject.CompareTag("Player"))
            {
                // PlayerAccess is never set in this class, so the thrower must assign it before a
                // hit.
                PlayerAccess.DealDamage(_damage, true);
                CinemachineShake.Instance.ShakePlayerCam(2,1,0.5f);
            }
            else if(col.gameObject.CompareTag("Enemy") && col.gameObject.TryGetComponent<SmallTowers>(out var towers))
            {
                towers.DestroyTower(1);
            }else if(!col.gameObject.CompareTag("Obstacle"))
            {
                // Any other tag is ignored and the axe keeps flying.
                return;
            }

            if (mainAxe)
            {
                return;
            }            
            Flying = false;
            _rb.velocity = Vector2.zero;
            Destroy(_rb);
            Destroy(GetComponent<PolygonCollider2D>());

        }
    }
}
