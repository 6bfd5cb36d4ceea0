/*
 * A shop tab button with open and close animation triggers and an optional lock icon that shows
 * while the tab cannot be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    public class ShopTab : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private GameObject _lockIcon;

        public void SetActionOnClick(UnityEngine.Events.UnityAction onClick)
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(onClick);
        }

        public void Select()
        {
            // The opposite trigger is cleared first, so a still-pending Close cannot fire after
            // Open before the animator consumes it.
            _animator.ResetTrigger("Close");
            _animator.SetTrigger("Open");
        }

        public void Deselect()
        {
            _animator.ResetTrigger("Open");
            _animator.SetTrigger("Close");
        }

        public void SetInteractable(bool isInteractable)
        {
            _button.interactable = isInteractable;

            if (_lockIcon != null)
            {
                _lockIcon.SetActive(!isInteractable);
            }
        }
    }
}
