/*
 * Specializes PanelBase for pop-ups, with its own open and close sounds, a PopUpPanelType key, and
 * a record of the object that opened it. PanelsManager uses HasSameOpener to tell a repeat request
 * from the same object apart from a request by a new one.
 */
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;
using FMODUnity;

namespace Welvalin.Shared.Scripts.Panels
{
	public class PopUpPanel : PanelBase
	{
		private string _panelOpen = "event:/UI/popup_open";
		private string _panelClose = "event:/UI/popup_close";

		[SerializeField] private PopUpPanelType _popUpPanelType;

		private GameObject _popupOpener;

		public override PanelType PanelType
		{
			get { return PanelType.PopUp; }
		}

		public PopUpPanelType PopUpPanelType
		{
            get { return _popUpPanelType; }
		}

		public GameObject PopupedObject
		{
			get { return _popupOpener; }
			// Each assignment moves the current opener into PreviousPopupedObject, so
			// HasSameOpener compares the last two assignments and is true when the same object is
			// assigned twice in a row.
			set
			{
				PreviousPopupedObject = PopupedObject;
				_popupOpener = value;
		    }
		}

		public override void Show(System.Action<bool> closeCallback)
		{
			base.Show(closeCallback);

            RuntimeManager.PlayOneShot(_panelOpen);
		}

		public override void Close(bool isSuccessClose = true)
		{
			RuntimeManager.PlayOneShot(_panelClose);

			base.Close(isSuccessClose);
		}

		public bool HasSameOpener()
		{
			return PopupedObject == PreviousPopupedObject;
		}

		private GameObject PreviousPopupedObject { get; set; }
	}
}
