/*
 * Pop-up placed at the screen position of a world point. It closes on the next touch anywhere.
 * Init stores the anchor, and Show copies it, positions the panel and subscribes to touches.
 * Closing or disabling the panel removes that subscription.
 */
using System;
using Lean.Touch;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.UI.ResourceInfoPopup
{
    public class EnergyPopupPanel : PopUpPanel
    {
        [SerializeField] private RectTransform _rectTransform;
        
        private Vector3 _anchorTransform;
        private Camera _mainCamera;
        private Vector3 _tmpAnchorTransform;
        
        public  void Init(Vector3 anchorPosition, GameObject popupedObject)
        {
            // Held in a separate field until Show, so calling Init while the pop-up is open does
            // not move it.
            _tmpAnchorTransform = anchorPosition;
            PopupedObject = popupedObject;
        }

        public override void Show(Action<bool> closeCallback)
        {
            _anchorTransform = _tmpAnchorTransform;
            
            gameObject.SetActive(true);
            UpdatePosition();
            base.Show(closeCallback);
            // Subscribed only after the base Show, so the handler is active only while the pop-up
            // is shown.
            LeanTouch.OnFingerDown += ClosePopUpOnFingerDown;
        }

        public override void OnClosed()
        {
            ClosePopup();
        }

        private void OnDisable()
        {
            // Disabling also closes, so the touch handler does not outlive the visible pop-up.
            ClosePopup();
        }

        private void ClosePopUpOnFingerDown(LeanFinger finger)
        {
            Close();
        }

        private void UpdatePosition()
        {
            // Viewport coordinates run 0 to 1 like normalised anchors; a point at the screen
            // centre gives (0.5, 0.5), so both anchors pin the panel there.
            var translation = MainCamera.WorldToViewportPoint(_anchorTransform);;
            _rectTransform.anchorMax = translation;
            _rectTransform.anchorMin = translation;
        }

        private void ClosePopup()
        {
            LeanTouch.OnFingerDown -= ClosePopUpOnFingerDown;
            base.OnClosed();
        }
        
        private Camera MainCamera => _mainCamera ?? (_mainCamera = Camera.main);
    }
}
