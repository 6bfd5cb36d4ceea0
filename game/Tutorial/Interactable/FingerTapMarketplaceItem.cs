/*
 * Points the tutorial at one marketplace entry by showing a copy of it inside this overlay's
 * scroll content, with a finger marker on the copy. SetMarketplaceItem clones the given item and
 * matches the source's size and anchored position. It parents the finger to the clone and rewires
 * the clone's confirm button. Pressing the copy first runs the original button's click event and
 * then Kill, which restores the background colour, invokes the close callback and destroys the
 * overlay. Tapping the background only darkens it.
 */
using JetBrains.Annotations;
using DG.Tweening;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using UnityEngine.UI;
using UnityEngine;

namespace Welvalin.Tutorial.Interactable
{
    [UsedImplicitly]
    internal sealed class FingerTapMarketplaceItem : InterpretableObjectBase
    {
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _darkColor;
        
        [SerializeField] private Image _background;
        [SerializeField] private RectTransform _scrollViewContent;
        [SerializeField] private Transform _fingerTransform;
        
        private MarketPlacePositionItem _marketplaceItem;

        private void Kill()
        {
            // Destroy is deferred to the end of the frame, so the close callback still runs on a
            // live overlay.
            _background.color = _defaultColor;
            CloseCallback.Invoke();
            Destroy(gameObject);
        }

        public void OnClickOnBackground()
        {
            _background.color = _darkColor;
        }
        
        public void SetMarketplaceItem(MarketPlacePositionItem originItem)
        {
            // A clone is shown so the original entry stays in its own list. The copy only forwards
            // its confirm press to the original.
            _marketplaceItem = Instantiate(originItem);
            var _sourceTransform = originItem.GetComponent<RectTransform>();
            var _transform = _marketplaceItem.GetComponent<RectTransform>();
            _transform.SetParent(_scrollViewContent);
            _transform.localScale = Vector3.one;
            // Width and height are taken from the source's rect so the copy appears the same size
            // under its new parent.
            _transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _sourceTransform.rect.width);
            _transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _sourceTransform.rect.height);
            _transform.anchoredPosition = _sourceTransform.anchoredPosition;
            
            _fingerTransform.SetParent(_marketplaceItem.transform);
            var fingerRect = _fingerTransform.GetComponent<RectTransform>();
            fingerRect.localScale = Vector3.one;
            fingerRect.localEulerAngles = Vector3.zero;
            fingerRect.anchorMin = new Vector2(0.5f, 0.5f);
            fingerRect.anchorMax = new Vector2(0.5f, 0.5f);
            // The finger is anchored at the clone's centre and offset 60 units right and 50 up in
            // the clone's local space.
            fingerRect.anchoredPosition = new Vector2(60, 50);
            _fingerTransform.gameObject.SetActive(true);
            
            // A fresh event drops any listeners the clone carries from instantiation, so only the
            // two listeners added below run on a press.
            _marketplaceItem.ConfirmButton.onClick = new Button.ButtonClickedEvent();
            // The original's Invoke is bound here, so whatever listeners the original button has
            // when the clone is pressed will run.
            _marketplaceItem.ConfirmButton.onClick.AddListener(originItem.ConfirmButton.onClick.Invoke);
            _marketplaceItem.ConfirmButton.onClick.AddListener(Kill);
        }
    }
}
