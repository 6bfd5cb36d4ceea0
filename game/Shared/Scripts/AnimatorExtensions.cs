using UnityEngine;

namespace Welvalin.Shared.Scripts
{
    public static class AnimatorExtensions
    {
        /// <summary>
        ///     Length in seconds of the controller's clip with that name, 0 when there is none.
        /// </summary>
        public static float ClipLength(this Animator animator, string clipName)
        {
            if (animator == null || animator.runtimeAnimatorController == null)
                return 0f;

            foreach (var clip in animator.runtimeAnimatorController.animationClips)
            {
                if (clip.name == clipName)
                    return clip.length;
            }

            return 0f;
        }
    }
}
