/*
 * Runs one small tower through SmallTowerState. It starts PhaseOneEnabled; DestroyTower(1)
 * disables it, and RestoreTower brings it back either to phase one as a light tower or to phase
 * two as a light or dark tower. Each enable or disable adds the tower to or removes it from
 * mainTower.activeTowers, which MainTower uses for its phase gates and damage split. In phase two
 * it takes damage, and dying collapses it and passes a share of damage to the main tower.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering.Universal;

namespace Enemies.BullOfMinos
{
    public class SmallTowers : EnemieBase
    {
        public SmallTowerState State { get; set; }
        
        /// <summary>
        /// Phase-two polarity; only a dark restore sets it to false, and nothing here sets it back
        /// to true.
        /// </summary>
        private bool IsLight = true;
        private Light2D _light2D;
        public MainTower mainTower;
        public Transform pfTowerHitParticleEffectDark, pfTowerHitParticleEffectLight;
        private ParticleSystem _particleSystem;
        public Animator animator;
        public PlayerCharacter.PlayerAccess playerAccess;

        public override void Start()
        {
            base.Start();
            State = SmallTowerState.PhaseOneEnabled;
            _light2D = GetComponentInChildren<Light2D>();
            _particleSystem = GetComponentInChildren<ParticleSystem>();
            // The particles stay off until a phase-two restore turns them on.
            _particleSystem.Stop();
        }

        /// <summary>
        /// Takes damage only in PhaseTwoEnabled. A projectile of the same polarity deals half
        /// damage; the opposite polarity deals full damage and spawns a hit effect angled from the
        /// player, so 10 damage becomes 5 or 10.
        /// </summary>
        public override void DamageTarget(float damage, bool isLightProjectile)
        {
            if (State == SmallTowerState.PhaseTwoEnabled)
            {
                if (IsLight == isLightProjectile)
                {
                    base.DamageTarget(damage / 2, isLightProjectile);
                }
                else
                {
                    var particle = Instantiate(IsLight ? pfTowerHitParticleEffectLight : pfTowerHitParticleEffectDark, 
                        transform.position, 
                        Quaternion.Euler(0, 0, tools.getAngleFromVectorFloat((Vector2)transform.position-playerAccess.GetPosition())-90), transform).gameObject;
                    Destroy(particle, 1f);
                    base.DamageTarget(damage, isLightProjectile);
                }
            }
        }

        /// <summary>
        /// Dying always uses the phase-two collapse.
        /// </summary>
        public override void Die()
        {
            DestroyTower(2);
        }

        public void DestroyTower(int phase)
        {
            if (phase == 1)
            {
                animator.SetBool("Disabled", true);
                _light2D.color = new Color(0f, 0f, 0f, 0f);
                State = SmallTowerState.PhaseOneDisabled;
                mainTower.activeTowers.Remove(this);
                AudioManager.instance.PlayFromGameObject("mino_tower_offline", this.gameObject);
            }
            else
            {
                animator.SetTrigger("Dead");
                _particleSystem.Stop();
                State = SmallTowerState.PhaseTwoDisabled;
                mainTower.activeTowers.Remove(this);
                // Removing the tower first and then multiplying by remaining+1 cancels MainTower's
                // division, so the net hit is maxHealth/5; with 500 health and two left, 300 is
                // passed and 100 removed. It counts only while the main tower is Attacking.
                mainTower.DamageTarget(mainTower.maxHealth/5f * (mainTower.activeTowers.Count+1));
                AudioManager.instance.PlayFromGameObject("mino_towercollapse", this.gameObject);
            }
        }

        /// <summary>
        /// Works only on a tower disabled in phase one, and never while the main tower is Idle, so
        /// an enabled tower is not added to activeTowers a second time.
        /// </summary>
        public void RestoreTower(bool asLightTower, int phase)
        {
            if (State != SmallTowerState.PhaseOneDisabled || mainTower.GetTowerState() == TowerState.Idle)
            {
                return;
            }
            
            AudioManager.instance.PlayFromGameObject("mino_tower_online", this.gameObject);
            
            // A phase-one restore always comes back light and ignores asLightTower.
            if (phase == 1)
            {
                animator.SetBool("IsLight", true);
                animator.SetBool("Disabled", false);
                _light2D.color = Color.yellow;
                State = SmallTowerState.PhaseOneEnabled;
                mainTower.activeTowers.Add(this);
                return;
            }
            
            if (asLightTower)
            {
                _light2D.color = new Color(0f, 0f, 0f, 0f);
                animator.SetBool("IsLight", true);
                animator.SetBool("Disabled", false);
                State = SmallTowerState.PhaseTwoEnabled;
                mainTower.activeTowers.Add(this);
                _particleSystem.Play();
            }
            else
            {
                // This is the only place the tower becomes dark, which flips which projectile type
                // DamageTarget halves.
                IsLight = false;
                _light2D.color = new Color(0f, 0f, 0f, 0f);
                animator.SetBool("IsLight", false);
                animator.SetBool("Disabled", false);
                State = SmallTowerState.PhaseTwoEnabled;
                mainTower.activeTowers.Add(this);
                _particleSystem.Play();
            }
        }
    }
}
