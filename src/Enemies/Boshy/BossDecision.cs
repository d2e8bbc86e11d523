/*
 * Lists the actions the boss can choose; Swipe swings back again on SwipeTwo.
 */
using UnityEngine;

namespace Enemies.Boshy
{
    public enum BossDecision
    {
        Idle,
        Hand,
        Swipe,
        SwipeTwo,
        Laser,
        Boomba,
    }
}
