/*
 * Base for the shop tab pages. Show activates the page and fires an open trigger, and Hide fires a
 * close trigger. The page is deactivated only when FromAnimation_OnHide runs while it is still
 * hidden. All four triggers are reset before each new one, so a trigger left pending by an
 * unfinished switch cannot fire later.
 */
using UnityEngine;

namespace Welvalin.UI.Shop
{
    public abstract class ShopBaseContent : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        public abstract ShopPanel.ContentType Type { get; }
        private bool _isShown = false;

        public virtual void Show(bool fromLeft)
        {
            gameObject.SetActive(true);
            
            ResetAllTriggers();
            
            _animator.SetTrigger(fromLeft ? "OpenFromLeft" : "OpenFromRight");

            _isShown = true;
        }

        public void Hide(bool toLeft)
        {
            ResetAllTriggers();
            _animator.SetTrigger(toLeft ? "CloseToLeft" : "CloseToRight");

            _isShown = false;
        }

        public void FromAnimation_OnHide()
        {
            // If Show ran again after Hide, _isShown is true and the page stays active.
            if(_isShown) return;
            
            gameObject.SetActive(false);
        }

        private void ResetAllTriggers()
        {
            _animator.ResetTrigger("CloseToRight");
            _animator.ResetTrigger("CloseToLeft");
            _animator.ResetTrigger("OpenFromLeft");
            _animator.ResetTrigger("OpenFromRight");
        }
    }
}
