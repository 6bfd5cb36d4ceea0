/*
 * Shows the end-of-level modal for a won or lost Arkanoid level. Init must run first: it picks the
 * win or lose panel, computes the star fill before and after the level, starts the FMOD music
 * event and places a ball or king prefab in its container. On a win it also stores the positive
 * collected resources as the player's next reward. OnOpened then animates the star bar and, after
 * the combo rotate clip, adds the combo points, while the reward grid, rewarded-ad doubling,
 * native share and replay preview buttons are wired during Init. Closing reloads the current
 * episode, and OnDisable destroys the placed prefab and stops and releases the music event.
 */
using System;
using System.Collections;
using System.Linq;
using Welvalin.App.NativeSharing;
using Welvalin.App.NativeSharing.Messages;
using Welvalin.Arkanoid.Replay;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.StartsProgressBar;
using Welvalin.Music;
using Welvalin.Arkanoid;
using Welvalin.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using FMOD.Studio;
using FMODUnity;
using UnityEngine.Assertions;

namespace Welvalin.EndLevelPanel
{
    public class EndLevelPanel : ModalPanel
    {
        /// <summary>
        /// FMOD parameter name set on the win music event: 1 when any star's fill changes,
        /// otherwise 0.
        /// </summary>
        private const string OnNewPoints = "OnNewPoints";
        /// <summary>
        /// Animator trigger hash, computed once and fired on the combo badge after its rotate clip.
        /// </summary>
        private static readonly int AddScoresTrigger = Animator.StringToHash("AddScores");
        /// <summary>
        /// Format for the combo multiplier label. {0} gets MaxLevel + 1, so MaxLevel 2 shows a
        /// half-size raised x followed by 3.
        /// </summary>
        private const string ComboLevelTemplate = "<voffset=0.2em><size=50%>x</size></voffset>{0}";
        /// <summary>
        /// The length of this clip sets how long PlayAddScoreFromCombo waits before adding the
        /// combo points.
        /// </summary>
        private const string ComboLevelRotateClipName = "ComboToScores_Rotate";

        [SerializeField] private GameObject _winPanel;
        [SerializeField] private TextMeshProUGUI _levelNumberWinText;
        [SerializeField] private StarsProgressBar _progressBar;
        [SerializeField] private Transform _ballContainer;
        [SerializeField] private Button _shareWinVideoButton;
        [SerializeField] private RewardTemplateController _rewardTemplateController;
        [SerializeField] private AdvButtonSimple _advButton;
        [SerializeField] private Button _takeRewardButton;
        [SerializeField] private TextMeshProUGUI _comboLevel;
        [SerializeField] private Animator _comboLevelAnimator;
        [SerializeField] private Button _nativeShareButton;

        [SerializeField] private GameObject _losePanel;
        [SerializeField] private Transform _kingContainer;
        [SerializeField] private Button _shareLooseVideoButton;

        [SerializeField] private Button _exitButton;

        /// <summary>
        /// FMOD event paths can be reassigned in the inspector; the string is only the default.
        /// </summary>
        [SerializeField] [EventRef]
        private string _winEvent = "event:/UI/End_level_panel/win_panel";

        [SerializeField] [EventRef]
        private string _failEvent = "event:/UI/End_level_panel/king_laught";

        [SerializeField] [EventRef]
        private string _medalScaleEvent = "event:/UI/End_level_panel/combo_badge_bubble";

        [SerializeField] [EventRef]
        private string _ballFallingStartEvent = "event:/Balls/simpleball_action3";

        [SerializeField] public float DelayOnWin = 1f;

        private GameObject _ballAnimation;
        private GameObject _brickKing;

        Arkanoid.Level _level;

        /// <summary>
        /// Found once with FindObjectOfType and cached. Unity's object truth test treats a
        /// destroyed Level as missing, so a new search runs in that case.
        /// </summary>
        private Arkanoid.Level Level
        {
            get
            {
                return _level
                    ? _level
                    : _level = FindObjectOfType<Arkanoid.Level>();
            }
        }

        Arkanoid.Replay.ReplayController _replayController;

        /// <summary>
        /// Same lazy lookup and caching as Level, for the scene's ReplayController.
        /// </summary>
        private ReplayController ReplayController =>
            _replayController
                ? _replayController
                : _replayController = FindObjectOfType<ReplayController>();

        /// <summary>
        /// The prefab instance placed for the current outcome (ball on a win, king on a loss);
        /// OnDisable destroys it.
        /// </summary>
        GameObject _curentAnimatedItem;
        int _points = 0;

        /// <summary>
        /// Per-star fill amounts before and after this level's points. They are compared element by
        /// element, so both come from StarFillAmountByPoints and are read as the same length.
        /// </summary>
        float[] _oldPoints;
        float[] _newPoints;

        /// <summary>
        /// Win or fail music instance created in Init; OnDisable stops and releases it.
        /// </summary>
        EventInstance _musicEv;

        /// <summary>
        /// Must run before OnOpened, which reads _newPoints. Each button's listeners are cleared
        /// before one is added, so calling it again does not stack handlers.
        /// </summary>
        public void Init(bool isWin)
        {
            _points = Level.TotalPoints;
            // Points before this level are the house total minus this level's total. Example: a
            // house total of 1200 and a level total of 300 give 900. A negative result is clamped
            // to 0.
            int oldPoints = Level.HouseModel.Points - _points;

            if (oldPoints < 0)
            {
                oldPoints = 0;
            }

            // In the editor scene the bar always starts empty.
            if (Game.SceneManager.IsEditorSceneLoaded())
            {
                oldPoints = 0;
            }

            _oldPoints = Level.HouseModel.StarFillAmountByPoints(oldPoints);
            _newPoints = Level.HouseModel.StarFillAmountByPoints(Level.HouseModel.Points);

            // The combo badge shows only on a win with the combo manager enabled.
            _comboLevelAnimator.gameObject.SetActive(isWin && Level.ComboManager.IsEnabled);

            _progressBar.gameObject.SetActive(isWin);
            if (isWin)
            {
                // The bar starts at the old fill; OnOpened animates it to the new fill.
                _progressBar.SetCurrentValue(_oldPoints);
            }

            _winPanel.SetActive(isWin);
            _losePanel.SetActive(!isWin);

            _exitButton.onClick.RemoveAllListeners();
            _exitButton.onClick.AddListener(OnCloseButtonClick);

            _levelNumberWinText.text = Game.SceneManager.CurrentLevelId.ToString();

            ManageReplayPreviewButton(isWin);
            
            if (isWin)
            {
                // True when any star's fill moved by more than 0.01, e.g. from 0.50 to 0.75; tiny
                // float differences do not count.
                bool pointsIsAnimated = false;

                for (int i = 0; i < _oldPoints.Length; i++)
                {
                    if (Math.Abs(_oldPoints[i] - _newPoints[i]) > 0.01f)
                    {
                        pointsIsAnimated = true;
                        break;
                    }
                }

                _musicEv = RuntimeManager.CreateInstance(_winEvent);
                // This flag drives the music parameter, so the win cue can differ when the bar
                // will move.
                _musicEv.setParameterValue(OnNewPoints, pointsIsAnimated ? 1 : 0);
                _musicEv.start();

                _comboLevel.text = string.Format(ComboLevelTemplate, Level.ComboManager.MaxLevel + 1);
                // The ball is reparented under the container and its local transform is reset, so
                // it sits at the container's origin at unit scale whatever its prefab values are.
                _ballAnimation = Level.PrefabFactory.GetEndLevelPanelSimpleBall();

                _curentAnimatedItem = _ballAnimation.gameObject;
                var ballTransform = _ballAnimation.transform;
                ballTransform.SetParent(_ballContainer);
                ballTransform.localScale = Vector3.one;
                ballTransform.localPosition = Vector3.zero;
                ballTransform.localRotation = Quaternion.Euler(Vector3.zero);

                RuntimeManager.PlayOneShot(_ballFallingStartEvent);

                _takeRewardButton.onClick.RemoveAllListeners();
                _takeRewardButton.onClick.AddListener(OnTakeRewardButtonClick);

                // A reward is stored only if at least one resource is above zero; otherwise the
                // grid is not initialised and no next reward is set.
                if (Level.CollectedResources != null)
                {
                    if (Level.CollectedResources.Values.Any(v => v > 0))
                    {
                        _rewardTemplateController.Init(Level.CollectedResources, Level.Consumable);

                        Shared.Scripts.Save.JsonStructures.Player.RewardToTake reward = new Shared.Scripts.Save.JsonStructures.Player.RewardToTake();
                        System.Collections.Generic.List<Shared.Scripts.Save.JsonStructures.Player.Reward> rewards =
                            new System.Collections.Generic.List<Shared.Scripts.Save.JsonStructures.Player.Reward>();

                        // Only positive amounts become reward entries. For example, {Wood: 3,
                        // Coin: 0} yields one Wood entry with value 3.
                        foreach (var valuePair in Level.CollectedResources)
                        {
                            if (valuePair.Value > 0)
                            {
                                rewards.Add(new Shared.Scripts.Save.JsonStructures.Player.Reward
                                {
                                    Value = Level.CollectedResources[valuePair.Key], ResourceType = valuePair.Key
                                });
                            }
                        }

                        reward.LevelId = Game.SceneManager.CurrentLevelId;
                        reward.Rewards = rewards.ToArray();

                        // Stored as the player's pending reward; BoostReward later doubles it in
                        // place through GetNextReward.
                        Shared.Scripts.Game.Player.SetNextReward(reward);
                    }
                }

                InitNativeShareButton();
                InitAdvButton();
            }
            else
            {
                // Lose path: plays the lose music and the fail event, then places the king prefab
                // the same way as the ball.
                MonoSingleton<MusicController>.Instance.Lose();
                _musicEv = RuntimeManager.CreateInstance(_failEvent);
                _musicEv.start();
                _curentAnimatedItem = Level.PrefabFactory.GetEndLevelPanelKing();
                var itemTransform = _curentAnimatedItem.transform;
                itemTransform.SetParent(_kingContainer);
                itemTransform.localScale = Vector3.one;
                itemTransform.localPosition = Vector3.zero;
                itemTransform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }

        /// <summary>
        /// Sends the reward-taken message before Close, which loads the episode.
        /// </summary>
        private void OnTakeRewardButtonClick()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new RewardTakenFromLevelComplete());
            Close();
        }

        /// <summary>
        /// The share button is shown only when IsWonOnlyOnce is true. The click lambda reads
        /// Level.HouseModel at click time.
        /// </summary>
        private void InitNativeShareButton()
        {
            if (!Level.HouseModel.IsWonOnlyOnce())
            {
                _nativeShareButton.gameObject.SetActive(false);
            }
            else
            {
                _nativeShareButton.gameObject.SetActive(true);
                _nativeShareButton.onClick.RemoveAllListeners();
                _nativeShareButton.onClick.AddListener(() =>
                {
                    MonoSingleton<NativeSharingManager>.Instance.Share(
                        new LevelCompletedFirstTimeMessage(Level.HouseModel));
                });
            }
        }

        /// <summary>
        /// Shows the double-reward ad button only if the placement is enabled for the episode, the
        /// house model allows another watch and the first tutorial block is done.
        /// </summary>
        private void InitAdvButton()
        {
            bool showAdvButton = AdvertisingManager.IsPlacementEnabledOnEpisode(App.Advertising.EpisodeAdvPlacement.DoubleLevelReward)
                && Level.HouseModel.CanWatchAdvForDoubleReward()
                && MonoSingleton<TutorialController>.Instance.IsFirstTutorialBlockCompleted();
            
            _advButton.gameObject.SetActive(showAdvButton);
            if (!showAdvButton)
            {
                return;
            }
            
            // When the watch limit is reached and wait time remains, the button shows a countdown
            // from the time getter. It gets InitAdvButton as its callback, so the button is
            // rebuilt afterwards.
            if (AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(App.Advertising.EpisodeAdvPlacement.DoubleLevelReward)
                && AdvertisingManager.GetTimeToNextFreeAdvOnEpisode(App.Advertising.EpisodeAdvPlacement.DoubleLevelReward) > 0)
            {
                _advButton.InitLimitExceeded(() => AdvertisingManager.GetTimeToNextFreeAdvOnEpisode(App.Advertising.EpisodeAdvPlacement.DoubleLevelReward), InitAdvButton);
                return;
            }

            // The ball container is hidden while the ad plays and shown again after it. Success
            // doubles the reward; failure marks the button unavailable.
            var advCallbacks = new Welvalin.App.Advertising.AdvCallbacks
            {
                BeforeShowAdv = () => { _ballContainer.gameObject.SetActive(false); },
                AfterShowAdv = () => { _ballContainer.gameObject.SetActive(true); },
                OnSuccessShowed = BoostReward,
                OnFailed = () => { _advButton.InitNotAvailable(); }
            };

            _advButton.Init(() => AdvertisingManager.ShowVideoOnEpisode(advCallbacks, App.Advertising.EpisodeAdvPlacement.DoubleLevelReward), I2.Loc.ScriptLocalization.Main.modal_end_level_double_bonus);
        }

        /// <summary>
        /// Runs after an ad is watched. Doubles every collected resource in place (Wood 3 becomes
        /// 6), refreshes and replays the grid, doubles each stored reward entry and counts the
        /// watch on the house model.
        /// </summary>
        private void BoostReward()
        {
            if (_advButton != null)
            {
                _advButton.gameObject.SetActive(false);
            }

            foreach (var type in Level.CollectedResources.Keys.ToArray())
            {
                Level.CollectedResources[type] *= 2;
            }

            _rewardTemplateController.Init(Level.CollectedResources, Level.Consumable);
            _rewardTemplateController.PlayAnimation();

            Shared.Scripts.Save.JsonStructures.Player.RewardToTake reward = Shared.Scripts.Game.Player.GetNextReward();
            // Without a stored reward, nothing in the save data is doubled and the watch is not
            // counted.
            if (reward == null) return;
            for (int i = 0; i < reward.Rewards.Length; i++)
            {
                reward.Rewards[i].Value *= 2;
            }

            Level.HouseModel.IncrementAdvWatchedCount();
        }

        /// <summary>
        /// Plays the click sound, leaves the Arkanoid music, closes the modal, then loads the
        /// current episode; every close path ends in that scene load.
        /// </summary>
        public override void Close(bool isSuccessClose = true)
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            MonoSingleton<Music.MusicController>.Instance.ExitFromArkanoid();
            base.Close(isSuccessClose);
            Game.SceneManager.LoadEpisode(Game.SceneManager.CurrentEpisodeId);
        }

        private void OnCloseButtonClick()
        {
            Close();
            // The statistic call runs after Close has already started the episode load.
            MonoSingleton<DevToDevController>.Instance.SendNpe_FirstLoose();
        }

        /// <summary>
        /// Animates the star bar to the new fill with this level's points, plays the reward
        /// count-up, then starts the combo step.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            
            _progressBar.SetCollectedValue(_newPoints, Level.Points);

            _rewardTemplateController.PlayAnimation();

            StartCoroutine(PlayAddScoreFromCombo());
        }

        /// <summary>
        /// Waits one length of the rotate clip, then animates the combo part as TotalPoints minus
        /// Points on top of Points; Points 250 and TotalPoints 300 add 50. It then fires the badge
        /// trigger and plays the medal sound.
        /// </summary>
        private IEnumerator PlayAddScoreFromCombo()
        {
            yield return new WaitForSeconds(_comboLevelAnimator.ClipLength(ComboLevelRotateClipName));
            _progressBar.PlayComboPointsAnimation(Level.Points, Level.TotalPoints - Level.Points);
            _comboLevelAnimator.SetTrigger(AddScoresTrigger);
            RuntimeManager.PlayOneShot(_medalScaleEvent);
        }

        /// <summary>
        /// Destroys the placed prefab and restores FMOD if a replay preview was shown. Then, only
        /// if the music instance is valid, it stops it with fade-out while still playing and
        /// releases it.
        /// </summary>
        private void OnDisable()
        {
            if (_curentAnimatedItem != null) Destroy(_curentAnimatedItem);
            if (_isPreviewReplayButtonClicked)
            {
                FixFmodSound();
            }

            if (_musicEv.isValid())
            {
                FMOD.Studio.PLAYBACK_STATE state = new FMOD.Studio.PLAYBACK_STATE();
                _musicEv.getPlaybackState(out state);
                if (state == PLAYBACK_STATE.PLAYING)
                {
                    _musicEv.stop(STOP_MODE.ALLOWFADEOUT);
                }
                _musicEv.release();
            }
        }

        /// <summary>
        /// Pauses and then immediately resumes all FMOD events and the low-level mixer, in that
        /// order.
        /// </summary>
        private void FixFmodSound()
        {
            SimulateFmodOnApplicationPause(true);
            SimulateFmodOnApplicationPause(false);
        }

        /// <summary>
        /// true pauses all events and suspends the mixer; false resumes the events and the mixer.
        /// Nothing happens while the studio system is invalid.
        /// </summary>
        private void SimulateFmodOnApplicationPause(bool pauseStatus)
        {
            var studioSystem = RuntimeManager.StudioSystem;
            if (studioSystem.isValid())
            {
                if (RuntimeManager.StudioSystem.isValid())
                {
                    RuntimeManager.PauseAllEvents(pauseStatus);

                    if (pauseStatus)
                    {
                        var system = RuntimeManager.LowlevelSystem;
                        system.mixerSuspend();
                    }
                    else
                    {
                        RuntimeManager.LowlevelSystem.mixerResume();
                    }
                }
            }
        }

        /// <summary>
        /// Set only when a replay preview actually started; OnDisable reads it.
        /// </summary>
        private bool _isPreviewReplayButtonClicked = false;

        /// <summary>
        /// If ShowRecorded returns false, the button stays visible and the flag stays false.
        /// </summary>
        private void PlayReplayButtonClickHandler(Button button)
        {
            if (!ReplayController.ReplayManager.ShowRecorded())
            {
                return;
            }

            _isPreviewReplayButtonClicked = true;
            button.gameObject.SetActive(false);
        }

        /// <summary>
        /// If replay is unsupported or not recording, the share-video button for this outcome is
        /// hidden. Otherwise recording stops here and the button is shown and wired to preview the
        /// replay.
        /// </summary>
        private void ManageReplayPreviewButton(bool isWin)
        {
            if (!ReplayController.ReplayManager.IsSupported() || !ReplayController.ReplayManager.IsRecording())
            {
                if (isWin)
                {
                    _shareWinVideoButton.gameObject.SetActive(false);
                }
                else
                {
                    _shareLooseVideoButton.gameObject.SetActive(false);
                }
            }
            else
            {
                ReplayController.ReplayManager.StopRecording();
                
                if (isWin)
                {
                    _shareWinVideoButton.gameObject.SetActive(true);
                    _shareWinVideoButton.onClick.RemoveAllListeners();
                    _shareWinVideoButton.onClick.AddListener(() => PlayReplayButtonClickHandler(_shareWinVideoButton));
                }
                else
                {
                    _shareLooseVideoButton.gameObject.SetActive(true);
                    _shareLooseVideoButton.onClick.RemoveAllListeners();
                    _shareLooseVideoButton.onClick.AddListener(() =>
                        PlayReplayButtonClickHandler(_shareLooseVideoButton));
                }
            }
        }
    }
}
