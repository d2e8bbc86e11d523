using UnityEngine;

namespace Enemies.Boshy
{
    /// <summary>
    /// Phases of the swipe attack. Idle comes first, so it is the default.
    /// </summary>
    public enum SwipeState
    {
        Idle,
        Telegraph,
        Attack,
        AttackBack,
        Return,
    }
}
