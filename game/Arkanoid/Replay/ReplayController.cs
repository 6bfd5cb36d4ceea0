/*
 * Controls the replay button and the recording label around a sibling ReplayManager. On enable it
 * hides both, and only when the manager reports support does it wire the button and subscribe to
 * recording events and level phase changes. The button appears during SelectBall while nothing is
 * recording, and clicking it starts a recording. A started recording swaps the button for the
 * label, and a stop or an error hides both. After a click, app backgrounding pauses an active game
 * and resumes it when the app returns.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Arkanoid.Replay
{
    public class ReplayController : MonoBehaviour
    {
        public ReplayManager ReplayManager { get; private set; }
        
        [SerializeField]
        private Button _replayButton;

        [SerializeField]
        private Transform _recordingLabel;
        
        private Level _level;
        /// <summary>
        /// Looks up the Level once on first access and reuses the cached reference afterwards.
        /// </summary>
        private Level Level => _level ?? (_level = FindObjectOfType<Level>());
        
        private bool _gameWasPaused;
        private bool _replayButtonWasClicked;

        private void OnEnable()
        {
            // Fetched on every enable, so a ReplayManager must sit on the same GameObject.
            ReplayManager = GetComponent<ReplayManager>();

            HideReplayButtonAndLabel();

            if (!ReplayManager.IsSupported())
            {
                return;
            }
            
            _replayButton.onClick.RemoveAllListeners();
            _replayButton.onClick.AddListener(ReplayButtonClickHandler);

            ReplayManager.OnRecordingStarted += ReplayManagerOnOnRecordingStarted;
            ReplayManager.OnRecordingStopped += ReplayManagerOnOnRecordingStopped;
            ReplayManager.OnRecordingError += ReplayManagerOnOnRecordingError;
            
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }
        
        private void OnDisable()
        {
            // Mirrors the support check in OnEnable, so only the handlers that were added get
            // removed.
            if (!ReplayManager.IsSupported())
            {
                return;
            }
            
            ReplayManager.OnRecordingStarted -= ReplayManagerOnOnRecordingStarted;
            ReplayManager.OnRecordingStopped -= ReplayManagerOnOnRecordingStopped;
            ReplayManager.OnRecordingError -= ReplayManagerOnOnRecordingError;
            
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }

        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            // Only SelectBall with no recording running shows the button; any other phase hides
            // it.
            bool replayButtonShouldBeShown = levelPhase == LevelPhase.SelectBall && ReplayManager.IsRecording() == false;
            _replayButton.gameObject.SetActive(replayButtonShouldBeShown);
        }

        private void ReplayManagerOnOnRecordingError(string s)
        {
            Debug.Log("ReplayKit recording error: " + s);
            // Errors are logged and then handled exactly like a stopped recording.
            ReplayManagerOnOnRecordingStopped();
        }

        private void ReplayManagerOnOnRecordingStarted()
        {
            _replayButton.gameObject.SetActive(false);
            _recordingLabel.gameObject.SetActive(true);
        }
        
        private void ReplayManagerOnOnRecordingStopped()
        {
            HideReplayButtonAndLabel();
        }
        
        private void HideReplayButtonAndLabel()
        {
            _replayButton.gameObject.SetActive(false);
            _recordingLabel.gameObject.SetActive(false);
        }
        
        private void ReplayButtonClickHandler()
        {
            // Never reset, so pause handling stays active for the rest of this component's life
            // once the button has been pressed.
            _replayButtonWasClicked = true;
                 
            _replayButton.gameObject.SetActive(false);
            
            if (!ReplayManager.IsRecording())
            {
                ReplayManager.StartRecording();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!_replayButtonWasClicked)
            {
                return;
            }
            
            if (pauseStatus)
            {
                // Skips pausing outside the Game phase and when the level is already paused, so a
                // pause the player chose is not later undone here.
                if (Level.LevelPhase != LevelPhase.Game || Level.Paused)
                {
                    return;
                }

                Level.Pause();
                
                _gameWasPaused = true;
            }
            else
            {
                // Resumes only a pause this component made itself.
                if (_gameWasPaused)
                {
                    Level.Unpause();
                }
            }
        }
    }
}
