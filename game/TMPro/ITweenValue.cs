/*
 * Internal tween contract: apply a percentage, report duration and time-scale use, and check the
 * target.
 */
using UnityEngine;

namespace TMPro
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }
        float duration { get; }

        bool ValidTarget();
    }
}
