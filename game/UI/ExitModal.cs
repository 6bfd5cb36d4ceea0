/*
 * Asks the player to confirm quitting. Show does nothing while touch input is disabled or when the
 * panel cannot be found. The close and cancel buttons both dismiss the modal with a click sound,
 * and the OK button quits the application.
 */
namespace Welvalin.UI
{
	using App;
	using Shared.Scripts.Enums;
	using Shared.Scripts.Panels;
	using Shared.Utils;
	using UnityEngine;
	using UnityEngine.UI;
	using RuntimeManager = FMODUnity.RuntimeManager;

	public class ExitModal : ModalPanel
	{
		[SerializeField] private Button _okButton;
		[SerializeField] private Button _cancelButton;
		[SerializeField] private Button _closeButton;
    
		public static void Show()
		{
			if (TouchInputSwitcher.IsDisabled())
				return;

			var modal = (ExitModal) MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.ExitModal);
			if (modal == null)
				return;

			modal.Init();
			MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);
		}
    
		public void Init()
		{
			// The panel instance is reused, so listeners are removed before new ones are added;
			// otherwise repeated opens would stack handlers.
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() =>
			{
				RuntimeManager.PlayOneShot(ButtonClickEvent);
				Close(true);
			});

			_cancelButton.onClick.RemoveAllListeners();
			_cancelButton.onClick.AddListener(() =>
			{
				RuntimeManager.PlayOneShot(ButtonClickEvent);
				Close(true);
			});
        
			_okButton.onClick.RemoveAllListeners();
			_okButton.onClick.AddListener(() =>
			{
				RuntimeManager.PlayOneShot(ButtonClickEvent);
				// Application.Quit is ignored in the Unity editor.
				Application.Quit();
			});
		}
	}
}
