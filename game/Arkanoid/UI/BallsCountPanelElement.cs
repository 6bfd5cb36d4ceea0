/*
 * Shows one ball icon in the balls-count panel that flips between full and empty by firing the
 * "Open" or "Close" animator trigger and recording the state in IsEmpty.
 */
using UnityEngine;

namespace Welvalin.Arkanoid.UI
{
    public class BallsCountPanelElement : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        [FMODUnity.EventRef]
        private string _removeSound;
        
        /// <summary>
        /// Starts as false, so the first Toggle fires "Close".
        /// </summary>
        public bool IsEmpty { get; private set; }

        private void SetEmpty()
        {
            _animator.SetTrigger("Close");
            IsEmpty = true;
        }

        private void SetFull()
        {
            _animator.SetTrigger("Open");
            IsEmpty = false;
        }

        public void Toggle()
        {
            if (IsEmpty)
            {
                SetFull();
            }
            else
            {
                SetEmpty();
            }
        }

        /// <summary>
        /// The remove sound is separate from Toggle; callers play it themselves.
        /// </summary>
        public void PlayCloseSound()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_removeSound);
        }
    }
}
