/*
 * Pairs an enabled and a disabled state for each of two phases.
 */
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public enum SmallTowerState
    {
        PhaseOneEnabled,
        PhaseOneDisabled,

        PhaseTwoEnabled,
        PhaseTwoDisabled
    }
}
