/*
 * Language picker opened from the settings modal. On Start, every LanguageFlagButton under the
 * content root is wired to one handler. Picking a flag sets the I2 localization language, saves
 * the code to PlayerPrefs and reloads the game through the splash screen. Closing the picker
 * reopens the settings modal.
 */
using I2.Loc;
using Welvalin.Assets.Scripts.UI.Languages;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.SplashScreen;
using Welvalin.UI.Settings;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Languages
{
    public class LanguagesModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private GameObject _contentRoot;

        public const string LanguageKey = "Language";
        
        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close();
            });

            var languages = LocalizationManager.GetAllLanguagesCode();
            var buttons = _contentRoot.transform.GetComponentsInChildren<LanguageFlagButton>();

            // A flag whose code is missing from the localization's language list is only logged;
            // it stays wired and clickable.
            foreach (var flagButton in buttons)
            {
                flagButton.Initialize(OnLanguageButtonClick);

                if (!languages.Exists(element => element == flagButton.LanguageCode))
                {
                    Debug.LogError("Absence of language: " + flagButton.LanguageCode);
                }
            }
        }

        private void OnLanguageButtonClick(LanguageFlagButton languageButton)
        {
            LocalizationManager.CurrentLanguageCode = languageButton.LanguageCode;
            // The reload is requested before the code is saved under LanguageKey, so the saved
            // preference is written after this call returns.
            MonoSingleton<Welvalin.SplashScreen.SplashScreen>.Instance.ReloadGame();
            
            PlayerPrefs.SetString(LanguageKey, languageButton.LanguageCode);
        }

        public override void Close(bool isSuccessClose = true)
        {
            // Settings is shown again before this modal closes, returning the player to the screen
            // the picker was opened from.
            var settings = (SettingsModal)MonoSingleton<PanelsManager>.Instance.GetPanel(Welvalin.Shared.Scripts.Enums.ModalPanelType.SettingsModal);
            MonoSingleton<PanelsManager>.Instance.ShowPanel(settings);
            base.Close(isSuccessClose); 
        }
    }
}
