/*
 * Destroys each child GameObject of a transform and returns the same transform, so calls can
 * chain.
 */
using UnityEngine;

namespace Welvalin.Extensions
{
    public static class TransformExtension
    {
        public static Transform Clear(this Transform transform)
        {
            foreach (Transform trans in transform)
            {
                // Unity delays Destroy until the end of the frame, so the children still exist
                // until then.
                Object.Destroy(trans.gameObject);
            }
            return transform;
        }
    }
}
