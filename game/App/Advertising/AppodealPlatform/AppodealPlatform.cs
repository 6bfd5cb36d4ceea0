/*
 * Wraps the Appodeal SDK for rewarded videos behind IAdvertisingPlatform and handles the SDK's
 * rewarded and interstitial callbacks. A Show call maps a level or episode placement enum to an
 * Appodeal placement tag, runs the before-show action and pauses FMOD audio. If a video is loaded,
 * it shows the ad and keeps the after, fail and success actions in fields. If not, it resumes
 * audio and runs the after and fail actions at once. The kept actions are one-shot: each is set to
 * null once it has run. Interstitial handlers freeze Time.timeScale and audio while an
 * interstitial is on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Welvalin.App.Advertising.Interfaces;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Welvalin.Managers;
using Welvalin.Services.DevToDevStatistic;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;

namespace Welvalin.App.Advertising.AppodealPlatform
{
    public class AppodealPlatform : IAdvertisingPlatform, IRewardedVideoAdListener, IInterstitialAdListener
    {
        /// <summary>
        /// Per-request actions stored by the private Show and consumed by OnFinished, OnFail and
        /// onRewardedVideoClosed. A new Show overwrites any actions still pending from an earlier
        /// request.
        /// </summary>
        private Action _onAfterShowAdv;
        private Action _onFailedShowAdv;
        private Action _successCallback;

        /// <summary>
        /// Set by InitIntersticialCallbacks and invoked directly by onInterstitialShown and
        /// onInterstitialClosed. InitIntersticialCallbacks therefore has to run before the first
        /// interstitial callback arrives.
        /// </summary>
        private Action _onStartIntersticial;
        private Action _onFinishIntersticial;

        /// <summary>
        /// DefaultPlacementTag is the tag Show falls back to when a placement enum has no entry in
        /// the tables below.
        /// </summary>
        private const string DefaultPlacementTag = "REWARDED_VIDEO";
        private const string DefaultInterstitialTag = "INTERSTITIAL_VIDEO";
        /// <summary>
        /// Enum-to-tag tables, filled once in the constructor and only read afterwards in this
        /// class.
        /// </summary>
        private readonly Dictionary<EpisodeAdvPlacement, string> _tagsByEpisodeAdvType;
        private readonly Dictionary<AdvTypeOnLevel, string> _tagsByLevelAdvType;
        private readonly Dictionary<InterstitialType, string> _tagsByInterstitialAdvType;
        private Action _onInterstitialClosed;
        /// <summary>
        /// Tag of the most recent rewarded Show, reported when a video finishes. Each later Show
        /// overwrites it.
        /// </summary>
        private string _lastRewardedPlacementTag;

        public AppodealPlatform()
        {
            // An enum value absent from any of these tables makes Show use DefaultPlacementTag
            // instead.
            _tagsByEpisodeAdvType = new Dictionary<EpisodeAdvPlacement, string>
            {{EpisodeAdvPlacement.NotEnoughEnergy, "ENERGY_REWARD"},
                {EpisodeAdvPlacement.Marketplace, "RESOURCES_REWARD"},
                {EpisodeAdvPlacement.SkipLevel, "LEVEL_SKIP_REWARD"},
                {EpisodeAdvPlacement.AdvChest, "CHEST_REWARD"},
                {EpisodeAdvPlacement.DoubleChestReward, "DOUBLE_CHEST_REWARD"},
                {EpisodeAdvPlacement.DoubleLevelReward, "DOUBLE_BONUS_REWARD"},
                {EpisodeAdvPlacement.Quest, "ADS_QUEST_REWARD"},
                {EpisodeAdvPlacement.QuestDoubleReward, "QUEST_DOUBLE_REWARD"}
            };

            _tagsByLevelAdvType = new Dictionary<AdvTypeOnLevel, string>
            {{AdvTypeOnLevel.ExtraStep, "REVIVAL_REWARD"},
                {AdvTypeOnLevel.SpellEarthshake, "EQUIPMENT_SHAKE_REWARD"},
                {AdvTypeOnLevel.SpellSlowTime, "EQUIPMENT_JELLYCLOUD_REWARD"},
                {AdvTypeOnLevel.SpellWall, "EQUIPMENT_FENCE_REWARD"},
                {AdvTypeOnLevel.SpellBombing, "EQUIPMENT_BIGBOOB_REWARD"},
                {AdvTypeOnLevel.FireBuff, "EQUIPMENT_FIREBUFF_REWARD"}
            };

            _tagsByInterstitialAdvType = new Dictionary<InterstitialType, string>
            {{InterstitialType.LevelCompleted, "LEVEL_COMPLETES"},
                {InterstitialType.GameWaked, "GAME_WAKE"}
            };
        }

        public void Init()
        {
            var appodealId = "YOUR_APPODEAL_APP_KEY";

            // SDK debug logging is switched on only in develop mode.
            if (Config.IsDevelopMode)
            {
                Appodeal.setLogLevel(Appodeal.LogLevel.Debug);
            }

            Appodeal.disableLocationPermissionCheck();
            Appodeal.disableWriteExternalStoragePermissionCheck();

            // Only the rewarded-video ad type is initialized. This object is registered right
            // after as the rewarded listener, so the rewarded callbacks below reach it.
            Appodeal.initialize(appodealId, Appodeal.REWARDED_VIDEO);
            Appodeal.setRewardedVideoCallbacks(this);
            Debug.Log("[Advertising]: Appodeal Start initialization");
        }

        public bool IsReady()
        {
            // Show uses this to choose between displaying the ad and the immediate failure path.
            return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
        }

        #region RewardedCalbacks
        public void onRewardedVideoLoaded(bool precache)
        {
            Debug.Log($"[Advertising]: Appodeal rewarded video loaded");
        }

        public void onRewardedVideoFailedToLoad()
        {
            Debug.Log("[Advertising]: Appodeal rewarded video loading failed");
        }

        public void onRewardedVideoShown()
        {
            Debug.Log("[Advertising]: Appodeal rewarded video shown");
        }

        public void onRewardedVideoFinished(double amount, string name)
        {
            Debug.Log("[Advertising]: Appodeal onRewardedVideoFinished.");
            // The second argument is true for rewarded views, while onInterstitialShown reports
            // false with an empty tag.
            MonoSingleton<DevToDevController>.Instance.Send_AdvWatched(_lastRewardedPlacementTag, true);
        }

        public void onRewardedVideoClosed(bool finished)
        {
            Debug.Log($"[Advertising]: Appodeal onRewardedVideoClosed. Result: {finished}");

            // On the next frame, the success action runs only if the video was watched to the end.
            // It runs before OnFinished resumes audio and runs the after-show action. A video
            // closed early skips success but still gets the after-show action.
            CoroutineManager.RunNextFrame(() =>
            {
                if (finished && _successCallback != null)
                {
                    _successCallback();
                    _successCallback = null;
                }

                OnFinished();
            });
        }
        #endregion

        #region IntersticialCallbacks
        public void onInterstitialLoaded(bool isPrecache)
        {
            Debug.Log($"[Advertising]: Appodeal interstitial video loaded");
        }

        public void onInterstitialFailedToLoad()
        {
            Debug.Log("[Advertising]: Appodeal interstitial video loading failed");
        }

        public void onInterstitialShown()
        {
            Debug.Log("OnInterstitialShowed");
            // Scaled time, FMOD events and the mixer are all stopped here. onInterstitialClosed
            // restores all three.
            Time.timeScale = 0;
            FMODUnity.RuntimeManager.PauseAllEvents(true);
            FMODUnity.RuntimeManager.LowlevelSystem.mixerSuspend();
            _onStartIntersticial();
            MonoSingleton<DevToDevController>.Instance.Send_AdvWatched(String.Empty, false);
        }

        public void onInterstitialClosed()
        {
            Debug.Log("OnInterstitialClosed");

            // The one-shot close action runs before time and audio are restored.
            if (_onInterstitialClosed != null)
            {
                _onInterstitialClosed();
                _onInterstitialClosed = null;
            }

            Time.timeScale = 1f;
            FMODUnity.RuntimeManager.PauseAllEvents(false);
            FMODUnity.RuntimeManager.LowlevelSystem.mixerResume();
            _onFinishIntersticial();
        }

        public void onInterstitialClicked()
        {

        }

        #endregion

        /// <summary>
        /// TryGetValue leaves the tag null on a missing key, which selects the default. For
        /// example, ExtraStep gives "REVIVAL_REWARD", and an unmapped value gives "REWARDED_VIDEO".
        /// </summary>
        public void Show(AdvTypeOnLevel advPlacementType, Action onBeforeShowAdv, Action onAfterShowAdv, Action successCallback, Action failedCallback = null)
        {
            _tagsByLevelAdvType.TryGetValue(advPlacementType, out var placemetnTag);

            if (placemetnTag == null)
            {
                placemetnTag = DefaultPlacementTag;
            }

            Show(placemetnTag, onBeforeShowAdv, onAfterShowAdv, successCallback, failedCallback);
        }

        /// <summary>
        /// Episode placements follow the same lookup and fallback as the level overload.
        /// </summary>
        public void Show(EpisodeAdvPlacement advPlacementType, Action onBeforeShowAdv, Action onAfterShowAdv, Action successCallback, Action failedCallback = null)
        {
            _tagsByEpisodeAdvType.TryGetValue(advPlacementType, out var placemetnTag);

            if (placemetnTag == null)
            {
                placemetnTag = DefaultPlacementTag;
            }

            Show(placemetnTag, onBeforeShowAdv, onAfterShowAdv, successCallback, failedCallback);
        }

        /// <summary>
        /// The before-show action and the audio pause happen in both branches. Only the ready
        /// branch keeps successCallback, so a reward can only follow a displayed ad.
        /// </summary>
        private void Show(string placementTag, Action onBeforeShowAdv, Action onAfterShowAdv, Action successCallback, Action failedCallback = null)
        {
            _lastRewardedPlacementTag = placementTag;
            onBeforeShowAdv();
            FMODUnity.RuntimeManager.PauseAllEvents(true);
            FMODUnity.RuntimeManager.LowlevelSystem.mixerSuspend();

            if (IsReady())
            {
                Debug.Log($"[Advertising]: Addpodeal: showRewardAd with tag {placementTag}");
                Appodeal.show(Appodeal.REWARDED_VIDEO, placementTag);
                _onAfterShowAdv = onAfterShowAdv;
                _onFailedShowAdv = failedCallback;
                _successCallback = successCallback;
            }
            else
            {
                // No video is loaded: Cancel resumes audio and runs the after-show action, and
                // then the fail action runs. The after-show action comes first.
                _onAfterShowAdv = onAfterShowAdv;
                _onFailedShowAdv = failedCallback;
                Cancel();
				ReloadAdv();
                OnFail();
            }
        }

        /// <summary>
        /// Runs the fail action once, if there is one, then clears it.
        /// </summary>
        private void OnFail()
        {
            if (_onFailedShowAdv != null)
            {
                _onFailedShowAdv();
                _onFailedShowAdv = null;
            }
        }

        /// <summary>
        /// Undoes the audio pause made in Show and runs the after-show action at most once. It is
        /// reached through Cancel and onRewardedVideoClosed.
        /// </summary>
        private void OnFinished()
        {
            FMODUnity.RuntimeManager.PauseAllEvents(false);
            FMODUnity.RuntimeManager.LowlevelSystem.mixerResume();

            if (_onAfterShowAdv != null)
            {
                _onAfterShowAdv();
                _onAfterShowAdv = null;
            }
        }

        /// <summary>
        /// Leaves the success and fail actions stored. Only the after-show action is consumed.
        /// </summary>
        public void Cancel()
        {
            OnFinished();
        }

        public void ReloadAdv()
        {
            
        }

        #region Intersitial
        public bool ShowIntersitial(InterstitialType interstitialType, Action onAdClosed)
        {
            return false;
        }

        /// <summary>
        /// Replaces any earlier pair. onStart runs after the interstitial pause, and onFinish runs
        /// after the resume.
        /// </summary>
        public void InitIntersticialCallbacks(Action onStart, Action onFinish)
        {
            _onStartIntersticial = onStart;
            _onFinishIntersticial = onFinish;
        }
        #endregion

        public void ShowDebugAd()
        {

        }

        public void ShowDebugInterstitial()
        {

        }
    }
}
