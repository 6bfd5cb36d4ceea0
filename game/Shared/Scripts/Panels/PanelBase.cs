/*
 * Drives a panel through the Opening, Opened, Closing and Closed states using Animator triggers.
 * Show activates the object and fires the Open trigger, and Close fires the Close trigger.
 * OnOpened and OnClosed finish each transition, and OnClosed hands the stored success flag to the
 * callback given to Show before deactivating the object. When the Animator is not initialized, the
 * finishing method is called at once; otherwise nothing here calls it, so it must be invoked from
 * outside once the animation ends.
 */
using System;
using System.Collections;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Panels
{
	[RequireComponent(typeof (Animator))]
	public class PanelBase : MonoBehaviour
	{
        public const string BuyEvent = "event:/UI/buy";
        public const string ButtonClickEvent = "event:/UI/button_press";
        public const string ButtonNotAvailableEvent = "event:/UI/button_not_available";

		private const string OpenTrigger = "Open";
		private const string CloseTrigger = "Close";

		/// <summary>
		/// Set by Close and read later by OnClosed, which may run well after Close returns.
		/// </summary>
		private bool _isSuccessClose;

		private Animator _animator;

		/// <summary>
		/// Starts as a no-op and is replaced on each Show.
		/// </summary>
		public Action<bool> CloseCallback = isSuccess => { };

		protected Animator Animator
		{
			get { return _animator ?? (_animator = GetComponent<Animator>()); }
		}

		public virtual PanelType PanelType
		{
			get { return PanelType.Base; }
		}

		public bool IsOpened
		{
			get { return PanelState == PanelState.Opened; }
		}

		public bool IsOpening
		{
			get { return PanelState == PanelState.Opening; }
		}

		public bool IsClosing
		{
			get { return PanelState == PanelState.Closing; }
		}

		public bool IsClosed
		{
			get { return PanelState == PanelState.Closed; }
		}

		public PanelState PanelState { get; private set; }

		public virtual void Show(Action<bool> closeCallback)
		{
			PanelState = PanelState.Opening;

			// The object is activated before StartCoroutine because Unity cannot start a coroutine
			// on an inactive GameObject.
			gameObject.SetActive(true);

			StartCoroutine(WaitForAnimatorInitializationAndShow(closeCallback));
		}

		public virtual void Close(bool isSuccessClose = true)
		{
			PanelState = PanelState.Closing;

			StartCoroutine(WaitForAnimatorInitializationAndClose(isSuccessClose));
		}

		public virtual void OnOpened()
		{
			// An OnOpened that arrives after Close has moved the state to Closing is ignored, so
			// the panel cannot jump back to Opened.
			if (PanelState != PanelState.Opening)
				return;

			PanelState = PanelState.Opened;
		}

		public virtual void OnClosed()
		{
			// The callback runs while the object is still active and before the state is set to
			// Closed.
			CloseCallback(_isSuccessClose);
			gameObject.SetActive(false);

			PanelState = PanelState.Closed;
		}

		/// <summary>
		/// Everything before the yield runs synchronously inside StartCoroutine, so the callback
		/// and the trigger are set before Show returns.
		/// </summary>
		protected virtual IEnumerator WaitForAnimatorInitializationAndShow(Action<bool> closeCallback)
		{
			CloseCallback = closeCallback;

			if (Animator.isInitialized)
			{
				// Both triggers are reset first, so a trigger left pending from an earlier open or
				// close cannot fire after this one.
				Animator.ResetTrigger(OpenTrigger);
				Animator.ResetTrigger(CloseTrigger);
				Animator.SetTrigger(OpenTrigger);
			}
			else OnOpened();

			yield return true;
		}

		private IEnumerator WaitForAnimatorInitializationAndClose(bool isSuccessClose = true)
		{
			_isSuccessClose = isSuccessClose;

			if (Animator.isInitialized)
			{
				Animator.ResetTrigger(OpenTrigger);
				Animator.ResetTrigger(CloseTrigger);
				Animator.SetTrigger(CloseTrigger);
			}
			else OnClosed();

			yield return true;
		}
	}
}
