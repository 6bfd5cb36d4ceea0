/*
 * Pause dialog panel. Init wires its three buttons so that each one plays the click sound. Going
 * to the map first cancels the replay recording and then leaves the level, and the close and
 * resume buttons call Close with false and true respectively.
 */
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.Replay;
using Welvalin.Music;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Pause
{
    using Level = Welvalin.Arkanoid.Level;

    public class PauseModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Button _goToMapButton;
        [SerializeField]
        private Button _resumeButton;

        private Level _level;
        private ReplayController _replayController;

        /// <summary>
        /// Found on first use and cached, so the scene search runs only once per instance.
        /// </summary>
        private Level Level => _level ?? (_level = FindObjectOfType<Level>());
        private ReplayController ReplayController => _replayController ?? (_replayController = FindObjectOfType<ReplayController>());

        public void Init()
        {
            // Clearing before adding lets Init run on every pause without stacking duplicate
            // handlers.
            _goToMapButton.onClick.RemoveAllListeners();
            _goToMapButton.onClick.AddListener(() => { MusicController.PlayButtonClickedSound();

                ReplayController.ReplayManager.CancelRecording();

                Level.GoToMap();
            });

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                MusicController.PlayButtonClickedSound();
                Close(false);
            });

            _resumeButton.onClick.RemoveAllListeners();
            _resumeButton.onClick.AddListener(() =>
            {
                MusicController.PlayButtonClickedSound();
                Close(true);
            });
        }
    }
}
