/*
 * Moves the real spell-button container onto the tutorial overlay instead of copying it, and
 * returns it when the button is pressed. SetButton records the container's parent and rotation and
 * reparents it under _transform. It then attaches the finger to the button and adds OnClickHandler
 * to the real button. OnClickHandler removes itself, puts the container back with scale one and
 * the saved rotation, and invokes the close callback once. It then replaces the callback with an
 * empty delegate, hides the finger and destroys the overlay.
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
    internal sealed class FingerTapOnBombingSpellButton : InterpretableObjectBase
    {
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _darkColor;
        
        [SerializeField] private Image _background;
        [SerializeField] private Transform _transform;
        [SerializeField] private Image _finger;
        
        private Transform _oldParent;
        private Transform _originalContainerTransform;
        private Button _originBtn;
        private Vector3 _rotation;

        /// <summary>
        /// base.Init is not called, so the LeanTouch and pause-panel listeners are never added.
        /// Only the button press closes this overlay.
        /// </summary>
        public override void Init(Action closeCallback)
        {
            CloseCallback = closeCallback;
            _background.color = _defaultColor;
        }

        public void SetButton(Button originBtn, Transform originContainerTransform, Vector3? fingerOffset = null)
        {
            _rotation = originContainerTransform.localEulerAngles;
            _originalContainerTransform = originContainerTransform;
            _oldParent = originContainerTransform.parent;
            // Passing false keeps the container's local position, so it sits at the same local
            // offset inside _transform.
            _originalContainerTransform.SetParent(_transform, false);
            _originalContainerTransform.localScale = Vector3.one;
            // The rotation saved before reparenting is written back, while scale is forced to one
            // rather than restored.
            _originalContainerTransform.localEulerAngles = _rotation;
            
            _originBtn = originBtn;
            _originBtn.onClick.AddListener(OnClickHandler); 

            // The finger keeps its local position relative to the button, and fingerOffset is
            // added to it.
            _finger.transform.SetParent(originBtn.transform, false);
            if (fingerOffset.HasValue)
            {
                _finger.transform.localPosition += fingerOffset.Value;
            }
        }

        private void OnClickHandler()
        {
            try
            {
                // The handler unhooks itself first, so a later press on the real button does not
                // run this teardown again.
                _originBtn.onClick.RemoveListener(OnClickHandler);
            }
            catch (Exception exc)
            {
                Debug.Log(exc.Message);
            }

            _originalContainerTransform.SetParent(_oldParent, false);
            _originalContainerTransform.localScale = Vector3.one;
            _originalContainerTransform.localEulerAngles = _rotation;
            _background.color = _defaultColor;
            CloseCallback.Invoke();
            // After closing, any later invocation through the base class does nothing.
            CloseCallback = delegate {};
            // The finger is now a child of the original button, so destroying the overlay would
            // not remove it; hiding it is what clears it.
            _finger.gameObject.SetActive(false);
            Destroy(gameObject);
        }

        public void OnClickOnBackground()
        {
            _background.color = _darkColor;
        }
    }
}
