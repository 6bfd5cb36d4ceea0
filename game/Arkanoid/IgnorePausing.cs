/*
 * An empty marker component with no data or behaviour of its own.
 */
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class IgnorePausing : MonoBehaviour { }
}
