/*
 * Declares the fight's phases; Waiting, value 0, is the default starting value.
 */
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public enum BossFightBullState
    {
        Waiting,
        PhaseOne,
        PhaseTwo,
        Finish
    }
}
