/*
 * Declares four laser states; Idle, value 0, is the default for unset fields.
 */
using UnityEngine;

namespace Enemies.Boshy
{
    public enum LaserState
    {
        Idle,
        Charge,
        Unleash,
        Fadeout,
    }
}
