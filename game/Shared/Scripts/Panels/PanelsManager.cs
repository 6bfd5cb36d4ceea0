/*
 * Queues panel requests and shows them one at a time from Update, holding back while a modal panel
 * is current or a dialog is open. ShowPanel wraps each caller's callback so that, when a panel
 * closes, the current modal reference or the pop-up's entry in the active list is cleared first;
 * that clearing lets the next queued panel through. A new request for a pop-up that is already
 * opening, open or closing is reconciled by comparing openers. The class also runs a touch blocker
 * with a timed auto-hide, tracks a single overscreen, and opens the exit modal on Escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welvalin.App;
using Welvalin.Assets.Scripts.UI;
using Welvalin.Dialogs;
using Welvalin.Managers;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI;
using Welvalin.Shared.Utils;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;

namespace Shared.Scripts.Panels
{
	public class PanelsManager : MonoSingleton<PanelsManager>
	{
		private class PanelToShow
		{
			public PanelBase Panel;
			public Action<bool> Callback;
		}

		private const float MaxDisableTimeByDefault = 5f;

		[SerializeField] private ModalPanel[] _modalPanels;
		[SerializeField] private PopUpPanel[] _popUpPanels;
		[SerializeField] private TouchBlocker _touchBlocker;

		private readonly LinkedList<PanelToShow> _queue = new LinkedList<PanelToShow>();
		private readonly SortedList<PopUpPanelType, PopUpPanel> _activePopUpPanels = new SortedList<PopUpPanelType, PopUpPanel>();
		private ModalPanel _curentModalPanel;
		private MonoBehaviour _overscreen;
		/// <summary>
		/// Incremented on every SetTouchBlockerEnabled call, so a delayed auto-hide can tell
		/// whether a newer call has happened since.
		/// </summary>
		private int _touchBlockerVersion;

		protected override void Awake()
		{
			// A second instance takes over the panel arrays of the existing one and clears its own
			// queue and pop-up list before base.Awake runs.
			if(Instance != null && Instance != this)
			{
				_modalPanels = Instance._modalPanels;
				_popUpPanels = Instance._popUpPanels;

				_queue.Clear();
				_activePopUpPanels.Clear();
			}

			base.Awake();
		}

		public ModalPanel GetPanel(ModalPanelType modalPanelType)
		{
			return _modalPanels == null ? null :
				_modalPanels.FirstOrDefault(p => p.ModalPanelType == modalPanelType);
		}

		public PopUpPanel GetPanel(PopUpPanelType popUpPanelType)
		{
			return _popUpPanels.FirstOrDefault(p => p.PopUpPanelType == popUpPanelType);
		}

		public void ShowPanel(ModalPanel panel, Action<bool> callback = null, bool rejectIfInputDisabled = true)
		{
			ShowPanel(panel as PanelBase, callback, rejectIfInputDisabled);
		}

		public void ShowPanel(PopUpPanel panel, Action<bool> callback = null, bool rejectIfInputDisabled = true)
		{
			ShowPanel(panel as PanelBase, callback, rejectIfInputDisabled);
		}

		public DummyPopUpPanel ShowPopup(string text, Vector3 pos, GameObject go)
		{
			var dummyPopup = (DummyPopUpPanel)GetPanel(PopUpPanelType.DummyPopUpPanel);

			dummyPopup.Init(text, pos, go, DummyPopupPanelStyle.Big);
			ShowPanel(dummyPopup);

			return dummyPopup;
		}

		private void ShowPanel(PanelBase panel, Action<bool> closeCallback = null, bool rejectIfInputDisabled = true)
		{
			// Requests made while touch input is disabled are dropped, not queued, unless
			// rejectIfInputDisabled is false; a null panel is also ignored.
			if (TouchInputSwitcher.IsDisabled() && rejectIfInputDisabled)
				return;

			if (panel != null)
				_queue.AddLast(new PanelToShow
				{
					Panel = panel,					
					Callback = result =>
					{
						// Clearing _curentModalPanel here is what lets Update resume showing
						// queued panels after a modal closes.
						if (panel.PanelType == PanelType.Modal)
							_curentModalPanel = null;
						else if (panel.PanelType == PanelType.PopUp)
						{
							var popUpPanel = (PopUpPanel)panel;
							_activePopUpPanels.Remove(popUpPanel.PopUpPanelType);
						}

						if(closeCallback != null)
						    closeCallback(result);
					}
				});
		}

		private bool IsModalOpened()
		{
			return _curentModalPanel != null || _overscreen != null;
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && !IsModalOpened() && !SceneManager.IsInArcanoid)
				ExitModal.Show();

			// Only the head of the queue is considered, so at most one panel is shown per frame.
			if (!_queue.Any() || _curentModalPanel != null || MonoSingleton<DialogsController>.Instance.HasOpenDialogs())
				return;

			var panelToShow = _queue.First();

			if (panelToShow.Panel.PanelType == PanelType.PopUp)
			{
				var popUp = (PopUpPanel)panelToShow.Panel;

				switch (popUp.PanelState)
				{
					case PanelState.Closing:
						// For a pop-up that is still closing, a repeat request from the same
						// opener is dropped, while a request from another opener stays queued and
						// is retried each frame until the close ends.
						if (popUp.HasSameOpener())
							_queue.Remove(panelToShow);

						return;

					case PanelState.Opened:
						// The same opener on an open pop-up acts as a toggle: the request is
						// dropped and the pop-up closes. For another opener, OnClosed ends the
						// pop-up at once, and the request is shown on a later frame once the state
						// is Closed.
						if (popUp.HasSameOpener())
						{
							_queue.Remove(panelToShow);
						    popUp.Close();
						}
						else
							popUp.OnClosed();

						return;

					case PanelState.Opening:
						// OnClosed cuts the opening short. For the same opener the entry stays
						// queued and is shown again on the next frame; for another opener it is
						// shown in this same frame.
						if (popUp.HasSameOpener())
						{
							popUp.OnClosed();
							return;
						}

						popUp.OnClosed();
						break;
				}
			}

			_queue.Remove(panelToShow);

			panelToShow.Panel.Show(panelToShow.Callback);

			switch (panelToShow.Panel.PanelType)
			{
				case PanelType.Modal:
					_curentModalPanel = (ModalPanel)panelToShow.Panel;
					break;

				case PanelType.PopUp:
					var popUpPanel = (PopUpPanel)panelToShow.Panel;

					// Keyed by pop-up type, so showing a second pop-up of the same type replaces
					// the stored one.
					if (_activePopUpPanels.ContainsKey(popUpPanel.PopUpPanelType))
						_activePopUpPanels[popUpPanel.PopUpPanelType] = popUpPanel;
					else
						_activePopUpPanels.Add(popUpPanel.PopUpPanelType, popUpPanel);
					
					break;
			}
		}

        public void SetTouchBlockerEnabled(bool isEnabled, float maxBlockTime = MaxDisableTimeByDefault, bool transparent = true)
        {
            // For example, an enable call takes version 1 and a second call takes version 2 before
            // the delay ends. The first delayed hide then sees 2 and does nothing, and only the
            // second hides the blocker. A disable call also bumps the version, which cancels any
            // pending hide.
            var version = ++_touchBlockerVersion;
            _touchBlocker.Show(isEnabled, transparent ? 0.64f : 1f);

            if (isEnabled)
            {
                CoroutineManager.RunWithDelay(() => { if (_touchBlocker != null && version == _touchBlockerVersion) _touchBlocker.Show(false, 0.64f); }, maxBlockTime);
            }
        }

		public void OnOverscreenOpen(MonoBehaviour overscreen)
		{
			// Only one overscreen is tracked; a second one is logged as an error but still
			// replaces the first.
			if (_overscreen != null)
				Debug.LogError("Two overscreens is not allow");

			_overscreen = overscreen;
		}

		public void OnOverscreenClose(MonoBehaviour overscreen)
		{
			if (_overscreen == null || _overscreen != overscreen)
				Debug.LogError("Wrong overscreen to close");

			_overscreen = null;
		}

		/// <summary>
		/// Closes the current modal, drops every queued request and hides the overscreen; pop-ups
		/// that are already active are left as they are.
		/// </summary>
		public void ForceCloseAll()
		{
			if (_curentModalPanel != null)
			{
				_curentModalPanel.Close();
				_curentModalPanel = null;
			}

			_queue.Clear();

			if (_overscreen != null)
			{
				_overscreen.gameObject.SetActive(false);
				_overscreen = null;
			}
		}
	}
}
