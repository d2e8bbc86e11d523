/*
 * Phase-one boss. ChangeState starts each attack through BullOfMinosEnemyAttacks, and Idle always
 * moves on to SpinToWin after two seconds. On death it hands the fight to BullOfMinosAI's
 * PhaseTwo, removes its axe and drifts toward mainTower before hiding its sprite. The alive flag
 * gates both ChangeState and Die, so the bull can die only once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class BullOfMinosEnemy : EnemieBase
    {
        public BullOfMinosAI bossAI;
        private bool _accessInit;
        public Healthbar healthbar;
        public bool alive;
        public BullOfMinosEnemyAttacks minosEnemyAttacks;
        public float movementSpeed;
        public float damage;
        public GameObject lightOrb;
        public Animator animator;
        public ParticleSystem deathExplosion;
        public Transform mainTower;

        public BossState State { get; set; }


        public override void Start()
        {
            // This overwrites any inspector value with the component on the same object.
            minosEnemyAttacks = GetComponent<BullOfMinosEnemyAttacks>();
            base.Start();
            healthbar.SetMaxheath(maxHealth);
            lightOrb.SetActive(false);
            // Set directly rather than through ChangeState, because alive is still false here and
            // ChangeState would turn it into Dead.
            State = BossState.Waiting;
        }

        public void ChangeState(BossState newState)
        {
            // Once dead, every requested state turns into Dead.
            if (!alive)
            {
                newState = BossState.Dead;
            }

            switch (newState)
            {
                case BossState.Idle:
                    State = newState;
                    StartCoroutine(HandleIdle());
                    break;
                case BossState.SpinToWin:
                    State = newState;
                    HandleSpin();
                    break;
                case BossState.Axetually:
                    State = newState;
                    HandleAxe();
                    break;
                case BossState.FirinMyLaser:
                    // State keeps its old value for the one second before the laser coroutine
                    // assigns it.
                    StartCoroutine(HandleLaser());
                    break;
                case BossState.Dead:
                    animator.SetBool("Death", true);
                    State = newState;
                    // StayDead moves the fight controller to PhaseTwo.
                    StayDead();
                    break;
                case BossState.Waiting:
                    break;
                default:
                    // Any enum value without a case throws.
                    throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
            }
        }

        private void StayDead()
        {
            bossAI.ChangeState(BossFightBullState.PhaseTwo);
        }

        private IEnumerator HandleLaser()
        {
            yield return new WaitForSeconds(1);
            State = BossState.FirinMyLaser;
            minosEnemyAttacks.HandleLaser();
        }

        private void HandleAxe()
        {
            minosEnemyAttacks.HandleAxe();
        }

        private void HandleSpin()
        {
            minosEnemyAttacks.HandleSpin();
        }

        /// <summary>
        /// Idle always leads to SpinToWin unless Die stops the coroutine first.
        /// </summary>
        private IEnumerator HandleIdle()
        {
            yield return new WaitForSeconds(2);
            ChangeState(BossState.SpinToWin);
        }

        void Update()
        {
            if (!_accessInit)
            {
                // alive stays false until the first Update, so any ChangeState call before then is
                // turned into Dead.
                alive = true;
                _accessInit = true;
            }
        }

        public override void DamageTarget(float dmg, bool isLightProjectile = false)
        {
            // Light projectiles deal half damage unless ignoreSameTypeDamage is set. For example,
            // a light hit of 30 removes 15.
            if (!ignoreSameTypeDamage & isLightProjectile)
            {
                currentHealth -= dmg / 2;
            }
            else
            {
                currentHealth -= dmg;
            }

            // Die runs before the clamp and the health bar update. Because of its alive guard,
            // further hits at zero or below do nothing more than update the bar.
            if (currentHealth <= 0)
            {
                Die();
            }

            // Only negative damage can push health above the maximum, and it is capped here.
            if (currentHealth > maxHealth)
            {
                currentHealth = maxHealth;
            }

            healthbar.SetHealth(currentHealth);
        }

        public override void Die()
        {
            if (!alive)
            {
                return;
            }

            // Cleared first so the ChangeState call below, and any later one, resolves to Dead.
            alive = false;
            ChangeState(BossState.Dead);
            GetComponent<PolygonCollider2D>().enabled = false;

            deathExplosion.Play();
            AudioManager.instance.PlayFromGameObject("mino_bull_death", transform.gameObject);
            
            // Only the first child AxeHitTrigger found is destroyed.
            Destroy(GetComponentInChildren<AxeHitTrigger>().gameObject);
            // Pending Idle or laser coroutines are stopped before the move starts, so the move
            // coroutine itself survives.
            StopAllCoroutines();
            StartCoroutine(MoveToTargetCoroutine(mainTower));
        }


        /// <summary>
        /// Each physics step closes the fraction 0.1*dt of the remaining gap. With dt of 0.02 that
        /// is 0.2 percent per step. Once within 0.5 units the sprite is hidden.
        /// </summary>
        private IEnumerator MoveToTargetCoroutine(Transform target)
        {
            // current is the same transform, so each loop reads the updated position.
            var current = transform;
            var smoothing = 0.1f;

            while (Vector3.Distance(current.position, target.position) > 0.5f)
            {
                transform.position = Vector3.Lerp(current.position, target.position, smoothing * Time.deltaTime);

                yield return new WaitForFixedUpdate();
            }

            GetComponent<SpriteRenderer>().enabled = false;
            yield return null;
        }
    }
}
