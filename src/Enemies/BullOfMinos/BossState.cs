/*
 * Declares six boss states; Idle, value 0, is the default for unset fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Enemies.BullOfMinos
{
    public enum BossState
    {
        Idle,
        SpinToWin,
        Axetually,
        FirinMyLaser,
        Dead,
        Waiting
    }
}
