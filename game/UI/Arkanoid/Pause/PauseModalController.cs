/*
 * Controls the in-level pause button and opens the pause modal. The button is shown or hidden as
 * the level phase changes. Its visibility also acts as a gate: CanOpenPausePanel requires it to be
 * active, and ShowPausePanel hides it while the modal is open. The modal opens from the button,
 * from the Escape or Home key, or when the app loses focus or is paused; every path except the
 * button checks CanOpenPausePanel first. Closing the modal unpauses the level and shows the button
 * again.
 */
using System.Linq;
using Welvalin.Arkanoid;
using Welvalin.Dialogs;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Pause
{
    using Level = Welvalin.Arkanoid.Level;

    public class PauseModalController : MonoBehaviour
    {
        [SerializeField]
        private Button _pauseButton;
        [SerializeField]
        private PauseModal _pauseModal;

        private Level _level;

        /// <summary>
        /// Once set, ShowPauseButton stops showing the button; nothing here clears it.
        /// </summary>
        private bool _pauseButtonHiddenByTutorial;

        private const string ButtonClickEvent = "event:/UI/button_press";

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        public void HidePauseButtonByTutorial()
        {
            _pauseButtonHiddenByTutorial = true;
            HidePauseButton();
        }

        public void ShowPauseButton()
        {
            if (_pauseButtonHiddenByTutorial)
            {
                return;
            }
            _pauseButton.gameObject.SetActive(true);
        }

        public void HidePauseButton()
        {
            _pauseButton.gameObject.SetActive(false);
        }

        private void Awake()
        {
            HidePauseButton();
            HidePauseModal();

            _pauseButton.onClick.RemoveAllListeners();
            _pauseButton.onClick.AddListener(PauseButtonClickHandler);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }

        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            switch (levelPhase)
            {
                case LevelPhase.Intro:
                case LevelPhase.BallDied:
                case LevelPhase.Loose:
                case LevelPhase.Win:
                    HidePauseButton();
                    break;
                case LevelPhase.SelectBall:
                case LevelPhase.Game:
                    ShowPauseButton();
                    break;
            }
        }

        private void PauseButtonClickHandler()
        {
            FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
            ShowPausePanel();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && CanOpenPausePanel())
            {
                ShowPausePanel();
            }
        }
        
        private bool CanOpenPausePanel()
        {
            var ballStopedGame = Level.Balls.Any(ball => ball.Paused);
            
            // Refuses while the level or any ball is paused, while the button is hidden (which
            // includes while the modal is open) or while a dialog is open, so repeated focus,
            // pause or key events do not reopen the panel.
            return !Level.Paused && ballStopedGame == false &&
                   _pauseButton.gameObject.activeInHierarchy &&
                   !MonoSingleton<DialogsController>.Instance.HasOpenDialogs();
        }
        
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && CanOpenPausePanel())
            {
                ShowPausePanel();
            }
        }
        
        void Update()
        {
            // Home uses GetKey, so it fires on every frame it is held; the hidden button stops
            // this from reopening the panel.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
            {
                if (CanOpenPausePanel())
                {
                    ShowPausePanel();
                }
            }
        }
        
        public void ShowPausePanel()
        {
            // Does not call CanOpenPausePanel itself; the Update, focus and pause paths check
            // before calling it.
            Level.Pause();
            HidePauseButton();

            var modal = (PauseModal) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.PauseModal);
            modal.Init();

            // The close callback ignores its bool and always unpauses; ShowPauseButton still
            // honours the tutorial flag.
            MonoSingleton<PanelsManager>.Instance.ShowPanel(modal, b =>
            {
                Level.Unpause();
                ShowPauseButton();
            });
        }

        private void HidePauseModal()
        {
            _pauseModal.gameObject.SetActive(false);
        }
    }
}
