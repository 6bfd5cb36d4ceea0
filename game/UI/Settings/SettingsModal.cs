/*
 * Settings modal whose Init fills in the version label and binds the close, achievements,
 * leaderboard and language buttons. Listeners are cleared before each one is added, so Init can
 * run every time the modal opens without stacking handlers. The language button's container
 * appears only when the configured iOS bundle id differs from the id it is compared against.
 * Otherwise the container is hidden and the button gets no new listener.
 */
using FMODUnity;
using Welvalin.App.Achievments;
using Welvalin.App.LeaderBoard;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.Languages;
using Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Welvalin.UI.Settings
{
    public class SettingsModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private TextMeshProUGUI _versionText;
        
        [SerializeField] 
        private Button _achievments;
        
        [SerializeField]
        private Button _leaderboard;

        [SerializeField]
        private Button _languageButton;

        [SerializeField]
        private GameObject _languageButtonContainer;
        
        public void Init()
        { 
            // Shows the bundle version followed by the build number in parentheses.
            _versionText.text = $"{GameVersion.BundleVersion} ({GameVersion.BuildNumber})";

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
                                             {
                                                 RuntimeManager.PlayOneShot(ButtonClickEvent);
                                                 Close();
                                             });

            _achievments.onClick.RemoveAllListeners();
            _achievments.onClick.AddListener(OpenAchievments);
            
            _leaderboard.onClick.RemoveAllListeners();
            // The leaderboard and achievements buttons open UIs provided by their managers'
            // singletons and play no click sound here.
            _leaderboard.onClick.AddListener(()=>
            {
                LeaderBoardManager.Instance.ShowLeaderBordUi();
            });


            _languageButtonContainer.SetActive(IsLanguageButtonAvailable());
            if (IsLanguageButtonAvailable())
            {
                _languageButton.onClick.RemoveAllListeners();
                _languageButton.onClick.AddListener(OnLanguageButtonClick);
            }
        }

        private bool IsLanguageButtonAvailable() =>
            Config.IosBundleId != "com.dorsalio.welvalin";
        
        private void OpenAchievments()
        {
            AchievmentsManager.Instance.ShowAchievmentsUi();
        }
        
        private void OnLanguageButtonClick()
        {
            // Settings is closed before the languages modal is shown. Nothing here reopens it when
            // the languages modal closes.
            Close();
            
            var languagesModal = (LanguagesModal)PanelsManager.Instance.GetPanel(ModalPanelType.LanguagesModal);
            PanelsManager.Instance.ShowPanel(languagesModal);
        }
    }
}
