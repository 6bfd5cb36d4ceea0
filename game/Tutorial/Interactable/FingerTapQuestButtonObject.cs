/*
 * Shows a clone of a quest button above the tutorial overlay and closes the overlay when the clone
 * is pressed. Init only stores the callback and colour, without the base subscriptions. SetButton
 * must come after Init: it logs and returns false when the source button, the serialized fields or
 * the callback are missing. Otherwise it clones the button, matches its size and position under
 * _transform, and adds a listener that restores the colour, invokes the callback and destroys the
 * overlay.
 */
using System;
using JetBrains.Annotations;
using DG.Tweening;
using Welvalin.Quests;
using UnityEngine.UI;
using UnityEngine;

namespace Welvalin.Tutorial.Interactable
{
    
    [UsedImplicitly]
    internal sealed class FingerTapQuestButtonObject : InterpretableObjectBase
    {
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _darkColor;
        
        [SerializeField] private Image _background;
        [SerializeField] private RectTransform _transform;

        public override void Init(Action closeCallback)
        {
            CloseCallback = closeCallback;
            _background.color = _defaultColor;
        }

        public bool SetButton(Button originBtn)
        {
            if (originBtn == null)
            {
                Debug.LogError($"[{GetType().Name}]: originBtn is null");
                return false;
            }

            // CloseCallback starts as an empty delegate in the base class, so it is null here only
            // if Init received null.
            if (_background == null || this._transform == null ||  CloseCallback == null)
            {
                Debug.LogError($"[{GetType().Name}]: is not initialized");
                return false;
            }
            
            
            var btn = Instantiate(originBtn);
            var sourceTransform = originBtn.GetComponent<RectTransform>();
            // This local shadows the field. this._transform is the overlay's container, and
            // _transform is the clone's rect.
            var _transform = btn.GetComponent<RectTransform>();
            _transform.SetParent(this._transform);
            _transform.localScale = Vector3.one;
            _transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sourceTransform.rect.width);
            _transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sourceTransform.rect.height);
            _transform.anchoredPosition = sourceTransform.anchoredPosition;

            // Destroy is deferred to the end of the frame, so the callback runs before the overlay
            // goes away.
            btn.onClick.AddListener(() =>
            {
                _background.color = _defaultColor;
                CloseCallback.Invoke();
                Destroy(gameObject);
            });
            return true;
        }

        public void OnClickOnBackground()
        {
            _background.color = _darkColor;
        }
    }
}
