/*
 * Hands every collider inside the cone to the manager together with the parent tower's current
 * state, and the manager decides whether to damage the player or heal the boss.
 */
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class SmallTowerLightcone : MonoBehaviour
    {
        public SmallTowerManager towerManager;
        
        private void OnTriggerStay2D(Collider2D other)
        {
            towerManager.ApplyDamage(other, GetComponentInParent<SmallTowers>().State);
        }
    }
}
