using Lean.Touch;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Helpers
{
    public static class TouchHelper
    {
        /// <summary>
        ///     True when the finger's ray first hits the object or one of its children.
        /// </summary>
        public static bool IsTapOnObject(LeanFinger finger, Transform objectTransform)
        {
            if (finger.IsOverGui)
                return false;

            RaycastHit hit;
            return Physics.Raycast(finger.GetRay(), out hit, Mathf.Infinity, LayerMaskByName())
                   && hit.transform.IsChildOf(objectTransform);
        }

        public static int LayerMaskByName(string layerName = "Default")
        {
            return LayerMask.GetMask(layerName);
        }
    }
}
