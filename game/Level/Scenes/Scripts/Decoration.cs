/*
 * Plays the wall spell's show, hide and hit animations on one animator, and switches the fence
 * collider on with the shown wall and off with the hidden one.
 */
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class Decoration : MonoBehaviour
    {
        private static readonly int ShowTrigger = Animator.StringToHash("Show");
        private static readonly int HideTrigger = Animator.StringToHash("Hide");
        private static readonly int HitTrigger = Animator.StringToHash("Hit");

        [SerializeField]
        private Animator _wallSpellAnimator;
        [SerializeField]
        private DecorationFenceCollider _fenceCollider;

        public DecorationFenceCollider FenceCollider
        {
            get { return _fenceCollider; }
        }

        public void ShowWall()
        {
            // Clearing both the show and hide triggers first leaves only the latest request
            // pending.
            ResetTriggers();
            _wallSpellAnimator.SetTrigger(ShowTrigger);
            _fenceCollider.BoxCollider.enabled = true;
        }

        public void HideWall()
        {
            ResetTriggers();
            _wallSpellAnimator.SetTrigger(HideTrigger);
            _fenceCollider.BoxCollider.enabled = false;
        }

        public void HitWall()
        {
            // Resetting before setting means repeated hits leave a single pending hit trigger.
            _wallSpellAnimator.ResetTrigger(HitTrigger);
            _wallSpellAnimator.SetTrigger(HitTrigger);
        }

        private void ResetTriggers()
        {
            _wallSpellAnimator.ResetTrigger(HideTrigger);
            _wallSpellAnimator.ResetTrigger(ShowTrigger);
        }
    }
}
