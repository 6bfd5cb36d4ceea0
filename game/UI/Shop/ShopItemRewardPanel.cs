/*
 * Reward popup driven by two animator triggers. Show activates the object and fires Open,
 * OnEndSpown fires Close, and OnClose deactivates the object.
 */
using Welvalin.Purchasing;
using UnityEngine;

namespace Welvalin.UI.Shop
{
    public class ShopItemRewardPanel : MonoBehaviour
    {
        private const string OpenTrigger = "Open";
        private const string CloseTrigger = "Close";

        [SerializeField] private Animator _animator;
        [SerializeField] private RectTransform _startPosition;

        [SerializeField] private RectTransform _coinsRectTransform;

        [SerializeField] private RectTransform _elixirRectTransform;

        [SerializeField] private RectTransform _woodRectTransform;

        [SerializeField] private RectTransform _crystalRectTransform;

        public void OnClose()
        {
            gameObject.SetActive(false);
        }

        public void Show(PackItemData packItemData)
        {
            gameObject.SetActive(true);
            _animator.SetTrigger(OpenTrigger);
        }

        private void OnEndSpown()
        {
            _animator.SetTrigger(CloseTrigger);
        }
    }
}
