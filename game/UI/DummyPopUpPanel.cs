/*
 * Shows text in one of several styled containers pinned to a world position. Init only stores the
 * text, anchor, object and style. Show picks the container that matches the style, copies the
 * anchor in and places the container. After that, Update keeps the container on the anchor while
 * the pop-up is opening or open. Closing through the animator or on disable removes the optional
 * finger-down handler and then runs the base close logic.
 */
namespace Welvalin.UI
{
	using System.Collections;
	using System.Linq;
	using Lean.Touch;
	using Shared.Scripts.Enums;
	using Shared.Scripts.Panels;
	using TMPro;
	using UnityEngine;

	public class DummyPopUpPanel : PopUpPanel
	{
		[SerializeField] private bool _closeOnFingerDown;
		[SerializeField] private DummyPopupPanelContainer[] _containers;

		private const string AnimatorPopupStyleInteger = "PopupStyle";
		private Vector3 _anchorTransform;
		private Camera _mainCamera;
		private DummyPopupPanelStyle _panelStyle;
		private string _text;
		private DummyPopupPanelContainer _currentContainer;
		private Vector3 _tmpAnchorTransform;

		private Camera MainCamera => _mainCamera ?? (_mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>());

		public void Init(string text, Vector3 anchorPosition, GameObject popupedObject, DummyPopupPanelStyle popupPanelStyle = DummyPopupPanelStyle.Big)
		{
			_text = text;
			_tmpAnchorTransform = anchorPosition;
			PopupedObject = popupedObject;
			_panelStyle = popupPanelStyle;
		}

		public override void Show(System.Action<bool> closeCallback)
		{
			// FirstOrDefault returns a default struct with null references when no container
			// matches, so each style passed to Init needs a matching container.
			_currentContainer = _containers.FirstOrDefault(x => x.Style == _panelStyle);
			// The anchor is copied here rather than in Init, so calling Init while the pop-up is
			// open does not move it until the next Show.
			_anchorTransform = _tmpAnchorTransform;
			_currentContainer.Text.text = _text;

			UpdatePosition();
		
			base.Show(closeCallback);
		
			if (_closeOnFingerDown)
			{
				// The handler is subscribed only when the flag is set, and ClosePopup unsubscribes
				// it under the same flag.
				LeanTouch.OnFingerDown += ClosePopUpOnFingerDown;
			}
		}

		public override void OnClosed()
		{
			// Sets the style parameter back to zero before the close logic runs.
			Animator.SetInteger(AnimatorPopupStyleInteger, 0);
			ClosePopup();
		}

		private void OnDisable()
		{
			ClosePopup();
		}

		protected override IEnumerator WaitForAnimatorInitializationAndShow(System.Action<bool> closeCallback)
		{
			CloseCallback = closeCallback;

			if (Animator.isInitialized)
			{
				// The style enum's value becomes the animator's integer parameter, which selects
				// the animation for that style.
				Animator.SetInteger(AnimatorPopupStyleInteger, (int) _panelStyle);
			}
			else
			{
				// It will close popup without display if animator didn't have set controller in inspector.
				OnOpened();
			}

			yield return true;
		}

		private void Update()
		{
			if (!IsOpened && !IsOpening)
				return;

			UpdatePosition();
		}

		private void ClosePopUpOnFingerDown(LeanFinger finger)
		{
			Close(true);
		}

		private void UpdatePosition()
		{
			// Viewport coordinates run from 0 to 1 across the screen. Using the point as both
			// anchor min and max pins the container to the projected position; for example, a
			// point at the screen centre gives (0.5, 0.5).
			var newAnchor = MainCamera.WorldToViewportPoint(_anchorTransform);
			_currentContainer.RectTransform.anchorMax = newAnchor;
			_currentContainer.RectTransform.anchorMin = newAnchor;
		}

		private void ClosePopup()
		{
			if (_closeOnFingerDown)
			{
				LeanTouch.OnFingerDown -= ClosePopUpOnFingerDown;		
			}
		
			base.OnClosed();
		}

		[System.Serializable]
		public struct DummyPopupPanelContainer
		{
			public DummyPopupPanelStyle Style;
			public RectTransform RectTransform;
			public TextMeshProUGUI Text;
		}
	}
}
