/*
 * Declares five hand states: Idle, Following, RaiseHand, Whack and Return.
 */
using UnityEngine;

namespace Enemies.Boshy
{
    public enum HandState
    {
        Idle,
        Following,
        RaiseHand,
        Whack,
        Return,
    }
}
