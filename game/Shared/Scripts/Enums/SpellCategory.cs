/*
 * Names spell categories; None is -1 and Earthshake follows as 3.
 */
using UnityEngine;

namespace Welvalin.Shared.Scripts.Enums
{
    public enum SpellCategory
    {
        None = -1,
        Bombing = 0,
        Wall = 1,
        SlowTime = 2,
        Earthshake
    }
}
