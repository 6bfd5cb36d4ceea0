/*
 * Shows a popup pinned to a world position, displaying the info block for one resource type. Init
 * only stores the resource type, the world anchor and the popped-up object. Show then copies the
 * anchor, turns on the matching info object, moves the rect to the anchor's screen spot and calls
 * the base Show, so Init must run before Show. When _closeOnFingerDown is set, any finger press
 * closes the popup, and that handler is removed again when the popup closes or is disabled.
 */
using System;
using Lean.Touch;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.UI.ResourceInfoPopup
{
    public class ResourcesInfoPopupPanel : PopUpPanel
    {
        [SerializeField]
        private bool _closeOnFingerDown = false;

        [SerializeField]
        private RectTransform _rectTransform;

        [SerializeField]
        private GameObject _elixirInfo;

        [SerializeField]
        private GameObject _woodInfo;

        [SerializeField]
        private GameObject _crystalInfo;

        [SerializeField]
        private GameObject _coinInfo;

        private Vector3 _anchorTransform;
        private Camera _mainCamera;
        private ResourceType _resourceType;

        /// <summary>
        /// Looks up Camera.main on first use and reuses the cached camera afterwards.
        /// </summary>
        private Camera MainCamera => _mainCamera ?? (_mainCamera = Camera.main);

        private Vector3 _tmpAnchorTransform;


        public void Init(ResourceType resourceType, Vector3 anchorPosition, GameObject popupedObject)
        {
            _tmpAnchorTransform = anchorPosition;
            _resourceType = resourceType;
            PopupedObject = popupedObject;
        }

        public override void Show(Action<bool> closeCallback)
        {
            _anchorTransform = _tmpAnchorTransform;
            EnableResourceInfo();
            UpdatePosition();
            base.Show(closeCallback);

            if (_closeOnFingerDown)
                LeanTouch.OnFingerDown += ClosePopUpOnFingerDown;
        }


        public override void OnClosed()
        {
            ClosePopup();
        }

        private void OnDisable()
        {
            ClosePopup();
        }

        private void ClosePopUpOnFingerDown(LeanFinger finger)
        {
            Close();
        }

        private void EnableResourceInfo()
        {
            _elixirInfo.gameObject.SetActive(_resourceType == ResourceType.Elixir);
            _woodInfo.gameObject.SetActive(_resourceType == ResourceType.Wood);
            _crystalInfo.gameObject.SetActive(_resourceType == ResourceType.Crystal);
            _coinInfo.gameObject.SetActive(_resourceType == ResourceType.Coin);
        }

        private void UpdatePosition()
        {
            // Viewport coordinates run from 0 to 1 across the screen, and putting both anchors on
            // that point pins the rect at that fraction of its parent; e.g. a viewport of (0.5,
            // 0.25) places it centred horizontally, a quarter of the way up.
            var viewport = MainCamera.WorldToViewportPoint(_anchorTransform);
            _rectTransform.anchorMax = viewport;
            _rectTransform.anchorMin = viewport;
        }

        private void ClosePopup()
        {
            // Removing a handler that is not attached leaves the event unchanged, so this runs
            // whether the popup closed by a finger press or some other way.
            if (_closeOnFingerDown)
                LeanTouch.OnFingerDown -= ClosePopUpOnFingerDown;
            
            base.OnClosed();
        }
    }
}
