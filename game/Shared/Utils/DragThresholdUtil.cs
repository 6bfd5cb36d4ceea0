/*
 * Scales the UI drag threshold by screen dpi over 160 but never lowers it, so 10 pixels at 480 dpi
 * become 30.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Welvalin.Shared.Utils
{
    using EventSystem = UnityEngine.EventSystems.EventSystem;

    public class DragThresholdUtil : MonoBehaviour
    {
        private const float MediumDpi = 160f;

        private void Start()
        {
            int currentThreshold = EventSystem.current.pixelDragThreshold;
            EventSystem.current.pixelDragThreshold =
                Mathf.Max(currentThreshold, (int) (currentThreshold * Screen.dpi / MediumDpi));
        }
    }
}
