/*
 * Declares five tower states; Waiting, value 0, is the default for unset fields.
 */
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public enum TowerState
    {
        Waiting,
        KillPhaseOne,
        Idle,
        Attacking,
        Dead,
    }
}
