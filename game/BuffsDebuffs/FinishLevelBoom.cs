/*
 * Holds inspector-tuned settings for a level-finish effect: an optional time slowdown with its
 * strength and ramp times, plus destruction delays; it has no behavior of its own.
 */
using UnityEngine;

namespace Welvalin.BuffsDebuffs
{
    public class FinishLevelBoom : MonoBehaviour
    {
        [SerializeField] public bool EnableSlowTime;
        [SerializeField] public float DelayBeforeDestroy = 0.5f;
        [SerializeField] public float DestroyDelayByDistance = 0.015f;
        [SerializeField] public float SlowDownFactor = 10f;
        [SerializeField] public float SlowInTime = 0.1f;
        [SerializeField] public float SlowOutTime = 0.5f;
    }
}
