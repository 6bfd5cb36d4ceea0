/*
 * Adds modal behaviour on top of PanelBase: sound cues on open and close, and messages through the
 * MessagingSystem when showing starts, when opening ends and when closing ends. It also gives two
 * ways to cancel. A click on the panel's own background or the Escape key runs OnCancel, which
 * closes the panel as unsuccessful and then runs any OnCancelAction a subclass has set.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Welvalin.Shared.Scripts.Panels
{
	public class ModalPanel : PanelBase, IPointerClickHandler
	{
		private const string PanelOpen = "event:/UI/panel_open";
		private const string PanelClose = "event:/UI/panel_close";

		[SerializeField] private bool _closeOnBackgroundClick = true;
		[SerializeField] private ModalPanelType _modalPanelType;

		protected Action OnCancelAction { get; set; }

		public override PanelType PanelType
		{
			get { return PanelType.Modal; }
		}

		public bool CloseOnBackgroundClick
		{
			get { return _closeOnBackgroundClick; }
			set { _closeOnBackgroundClick = value; }
		}

		public ModalPanelType ModalPanelType
		{
			get { return _modalPanelType; }
		}

		public override void Show(Action<bool> closeCallback)
		{
			base.Show(closeCallback);

            FMODUnity.RuntimeManager.PlayOneShot(PanelOpen);

			MonoSingleton<MessagingSystem>.Instance
				.EnqueueMessage(new ModalPanelStartShowMessage(_modalPanelType));
		}

		public override void Close(bool isSuccessClose = true)
		{
            FMODUnity.RuntimeManager.PlayOneShot(PanelClose);

			base.Close(isSuccessClose);
		}

		public virtual void OnClose()
		{
            FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);

			// Passing false makes the close callback receive false, marking the close as not
			// successful.
			Close(false);
        }

		public void OnCancel()
		{
			OnClose();

			// Runs after the panel has already begun closing; a null action is skipped.
			if (OnCancelAction != null)
				OnCancelAction();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!_closeOnBackgroundClick)
				return;

			// Only a raycast hit on this GameObject itself counts, so clicks that land on child
			// elements do not cancel.
			if (eventData.pointerCurrentRaycast.gameObject != gameObject)
				return;

			OnCancel();
		}

		protected virtual void Update()
		{
			// Each active ModalPanel polls Escape in its own Update. This is separate from
			// PanelsManager's Escape handling, which only acts when no modal is current.
			if (Input.GetKeyDown(KeyCode.Escape))
				OnCancel();
		}

		public override void OnOpened()
		{
			base.OnOpened();

			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ModalPanelOpenedMessage(_modalPanelType));
		}

		public override void OnClosed()
		{
			base.OnClosed();

			// Checked for null because OnClosed may run when no MessagingSystem instance exists;
			// Show and OnOpened make no such check.
			if (MonoSingleton<MessagingSystem>.Instance != null)
				MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ModalPanelClosedMessage(_modalPanelType));
		}
	}
}
