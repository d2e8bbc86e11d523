/*
 * Passes damage on to MirageAI.DamageTarget, which applies it only in phase one.
 */
using UnityEngine;

namespace Enemies.Mirage
{
    public class MiragePart : MonoBehaviour
    {

        public MirageAI MirageAI;

        public void DamageTarget(float damage, bool isLightProjectile)
        {
            MirageAI.DamageTarget(damage, isLightProjectile);
        }

        public int[] hitSequence;

        public int[] seq1;
    }
}
