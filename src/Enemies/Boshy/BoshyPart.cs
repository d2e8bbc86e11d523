using UnityEngine;

namespace Enemies.Boshy
{
    public class BoshyPart : MonoBehaviour
    {

        public BoshyAI BoshyAI;

        /// <summary>
        /// Sends damage taken by this part to the boss.
        /// </summary>
        public void DamageTarget(float damage, bool isLightProjectile)
        {
            BoshyAI.DamageTarget(damage, isLightProjectile);
        }
    }
}
