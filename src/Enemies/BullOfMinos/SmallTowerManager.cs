/*
 * Shared handler for the four small towers: applies light-cone effects and restores or destroys
 * all of them together. All cones report through ApplyDamage, and the tickDamage and
 * bossTickHealing flags, cleared in LateUpdate, limit player damage and boss healing to one
 * application each per frame across all cones.
 */
using PlayerCharacter;
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class SmallTowerManager : MonoBehaviour
    {
        public PlayerAccess playerAccess;
        public SmallTowers smallTowerOne, smallTowerTwo, smallTowerThree, smallTowerFour;
        public BullOfMinosEnemy bullOfMinos;
        public bool tickDamage;
        public bool bossTickHealing;
        public float damage;
        
        private void LateUpdate()
        {
            tickDamage = false;
            bossTickHealing = false;
        }

        /// <summary>
        /// Only phase-one cones act. The player is hurt only when not in the light state, and an
        /// Enemy-tagged collider heals the living bull by calling DamageTarget with the negated
        /// damage.
        /// </summary>
        public void ApplyDamage(Collider2D coll, SmallTowerState state)
        {
            if (!tickDamage && state == SmallTowerState.PhaseOneEnabled)
            {
                if (coll.gameObject.CompareTag("Player"))
                {
                    if (!playerAccess.GetIsLightState())
                    {
                        tickDamage = true;
                        playerAccess.DealDamage(damage, true);
                    }
                }
            }

            if (!bossTickHealing && bullOfMinos.alive)
            {
                if (state == SmallTowerState.PhaseOneEnabled && coll.gameObject.CompareTag("Enemy"))
                {
                    bossTickHealing = true;
                    bullOfMinos.DamageTarget(-damage);
                }
            }
            
        }

        /// <summary>
        /// Towers one and three come back light, two and four dark. RestoreTower skips any tower
        /// not in PhaseOneDisabled, so the main tower must already be out of Idle when this is
        /// called.
        /// </summary>
        public void RestoreSmallTowersPhaseTwo()
        {
            smallTowerOne.RestoreTower(true, 2);
            smallTowerTwo.RestoreTower(false, 2);
            smallTowerThree.RestoreTower(true, 2);
            smallTowerFour.RestoreTower(false, 2);
        }

        public void DestroyAllSmallTowers(int phase)
        {
            smallTowerOne.DestroyTower(phase);
            smallTowerTwo.DestroyTower(phase);
            smallTowerThree.DestroyTower(phase);
            smallTowerFour.DestroyTower(phase);
        }
    }
}
