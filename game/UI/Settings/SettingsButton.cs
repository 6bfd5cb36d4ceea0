/*
 * Opens the settings modal when its button is pressed: it plays the button sound, fetches the
 * panel from PanelsManager, runs its Init and shows it. The listener is attached on enable and
 * removed on disable, so it is attached once while the object is active.
 */
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Welvalin.UI.Settings
{
    public class SettingsButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        
        private void OnEnable()
        {
            _button.onClick.AddListener(OnButtonClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
            var panel = (SettingsModal)global::Shared.Scripts.Panels.PanelsManager.Instance.GetPanel(ModalPanelType.SettingsModal);
            panel.Init();
            global::Shared.Scripts.Panels.PanelsManager.Instance.ShowPanel(panel);
        }
    }
}
