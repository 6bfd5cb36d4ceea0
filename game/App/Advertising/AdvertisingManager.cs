/*
 * Coordinates rewarded videos and interstitials on top of an ad platform. It keeps one
 * AdvPlacementState for every level, episode and interstitial placement, built from
 * MarketingSettings and loaded from PlayerPrefs. Video requests go through ShowVideo, which wraps
 * the caller's hooks to block touches and track _isAdvShowing. On success, each placement's
 * wrapper records the view and enqueues RewardedVideoWatchedMessage. Interstitials are driven by
 * messages: the reward taken after level completion, and the app resuming. They are gated by an ad
 * already showing, paying players, a 5-second spacing and each type's own state. OnLevelEnter
 * resets the per-level view counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.App.Advertising.Interfaces;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Welvalin.App.Advertising
{
    public class AdvertisingManager
    {
        /// <summary>
        /// Successful video views per level placement since the last OnLevelEnter, compared against
        /// MaxCountPerLevel.
        /// </summary>
        private readonly Dictionary<AdvTypeOnLevel, int> _advShowedOnLevel = new Dictionary<AdvTypeOnLevel, int>();
        private readonly Dictionary<AdvTypeOnLevel, AdvPlacementState> _levelAdvState = new Dictionary<AdvTypeOnLevel, AdvPlacementState>();
        private readonly Dictionary<EpisodeAdvPlacement, AdvPlacementState> _episodeAdvSettings = new Dictionary<EpisodeAdvPlacement, AdvPlacementState>();
        private readonly Dictionary<InterstitialType, InterstitialAdvPlacementState> _interstitialAdvSettings = new Dictionary<InterstitialType, InterstitialAdvPlacementState>();
        /// <summary>
        /// Set by the video BeforeShowAdv wrapper and by the interstitial hooks; while it is set,
        /// ShowInterstitial does nothing.
        /// </summary>
        private bool _isAdvShowing;

        /// <summary>
        /// Starts at 0, so the first interstitial always passes the spacing check.
        /// </summary>
        private double _lastTimeStampInterstitialShowed;

        public AdvertisingManager(MarketingSettings marketingSettings)
        {
            AdvPlayform = AdvPlatformFactory.Create();
            AdvPlayform.Init();
            // The first hook sets _isAdvShowing and the second clears it.
            AdvPlayform.InitIntersticialCallbacks(() => { _isAdvShowing = true; }, () => { _isAdvShowing = false; });
            ReinitMarketingSettings(marketingSettings);

            MessagingSystem.Instance.AddListener(MessageType.RewardTakenFromLevelComplete, OnRewardTakenFromLevelComplete);
            MessagingSystem.Instance.AddListener(MessageType.OnApplicationPause, OnApplicationPause);
        }

        public IAdvertisingPlatform AdvPlayform { get; private set; }

        /// <summary>
        /// Rebuilds all three maps with an entry for every enum value, so the direct indexer
        /// lookups elsewhere find a key. A placement without settings gets the defaults: enabled, 5
        /// views, a 1440-minute window and no cooldown. Keys are the enum name plus "AdvStat", e.g.
        /// SpellWall becomes "SpellWallAdvStat". The new states start empty until
        /// InitializeWatchStatistic loads the stored stamps.
        /// </summary>
        public void ReinitMarketingSettings(MarketingSettings marketingSettings)
        {
            _levelAdvState.Clear();
            foreach (var levelAdvPlacement in EnumUtils.GetValues<AdvTypeOnLevel>())
            {
                // The null-conditional call treats a missing settings list the same as a missing
                // entry.
                var advSettings = marketingSettings.LevelAdvSettings?.FirstOrDefault(x => x.LevelAdvPlacement == levelAdvPlacement);
                var advKey = levelAdvPlacement + "AdvStat";
                var advState = advSettings != null ? new AdvPlacementState(advKey, advSettings.IsEnabled, advSettings.AvailableCount, advSettings.RefreshPeriod, advSettings.Cooldown) : new AdvPlacementState(advKey);
                _levelAdvState.Add(levelAdvPlacement, advState);
            }

            _episodeAdvSettings.Clear();
            foreach (var episodeAdvPlacement in EnumUtils.GetValues<EpisodeAdvPlacement>())
            {
                var advSettings = marketingSettings.EpisodeAdvSettings?.FirstOrDefault(x => x.EpisodeAdvPlacement == episodeAdvPlacement);
                var advKey = episodeAdvPlacement + "AdvStat";
                var advState = advSettings != null ? new AdvPlacementState(advKey, advSettings.IsEnabled, advSettings.AvailableCount, advSettings.RefreshPeriod, advSettings.Cooldown) : new AdvPlacementState(advKey);
                _episodeAdvSettings.Add(episodeAdvPlacement, advState);
            }

            _interstitialAdvSettings.Clear();
            foreach (var interstitial in EnumUtils.GetValues<InterstitialType>())
            {
                var advSettings = marketingSettings.InterstitialAdvSettings?.FirstOrDefault(x => x.InterstitialType == interstitial);
                var advKey = interstitial + "AdvStat";
                // Interstitial states take the looked-up settings directly, with no default
                // branch.
                var advState = new InterstitialAdvPlacementState(advKey, advSettings);
                _interstitialAdvSettings.Add(interstitial, advState);
            }

            InitializeWatchStatistic();
        }

        /// <summary>
        /// If the platform is not ready, it asks the platform to reload, calls only OnFailed and
        /// returns. Otherwise it replaces BeforeShowAdv and AfterShowAdv on the caller's object
        /// with wrappers that still call the originals, then starts the ad.
        /// </summary>
        private void ShowVideo(AdvCallbacks advCallbacks, Action<AdvCallbacks> startAdvAction)
        {
            if (!AdvPlayform.IsReady())
            {
                AdvPlayform.ReloadAdv();
                advCallbacks.OnFailed?.Invoke();
                return;
            }

            var beforeShowAdv = advCallbacks.BeforeShowAdv;
            advCallbacks.BeforeShowAdv = () =>
            {
                _isAdvShowing = true;
                // Touches are blocked before the caller's hook runs, with MaxTouchBlockingTime as
                // the limit.
                PanelsManager.Instance.SetTouchBlockerEnabled(true, MaxTouchBlockingTime, false);
                beforeShowAdv?.Invoke();
            };

            var afterShowAdv = advCallbacks.AfterShowAdv;
            advCallbacks.AfterShowAdv = () =>
            {
                PanelsManager.Instance.SetTouchBlockerEnabled(false, 5, true);
                afterShowAdv?.Invoke();
                // The flag is cleared only after the caller's after-hook has run.
                _isAdvShowing = false;
            };

            startAdvAction(advCallbacks);
        }

        private void StartAdv(AdvTypeOnLevel advPlacement, AdvCallbacks advCallbacks)
        {
            AdvPlayform.Show(advPlacement, advCallbacks.BeforeShowAdv, advCallbacks.AfterShowAdv, advCallbacks.OnSuccessShowed, advCallbacks.OnFailed);
        }

        private void StartAdv(EpisodeAdvPlacement advPlacementType, AdvCallbacks advCallbacks)
        {
            AdvPlayform.Show(advPlacementType, advCallbacks.BeforeShowAdv, advCallbacks.AfterShowAdv, advCallbacks.OnSuccessShowed, advCallbacks.OnFailed);
        }

        /// <summary>
        /// On success, the per-level count and the placement statistic are recorded before the
        /// caller's hook runs, so the hook already sees the updated limits.
        /// </summary>
        public void ShowVideoOnLevel(AdvCallbacks advCallbacks, AdvTypeOnLevel advPlacement)
        {
            var onSuccessShowed = advCallbacks.OnSuccessShowed;
            advCallbacks.OnSuccessShowed = () =>
            {
                MarkVideoAdvOnLevelAsViewed(advPlacement);
                var localAdvState = _levelAdvState[advPlacement];
                localAdvState.IncrementWatchStatistic();

                onSuccessShowed?.Invoke();

                MessagingSystem.Instance.EnqueueMessage(new RewardedVideoWatchedMessage());
            };

            ShowVideo(advCallbacks, advCallbacksParam => { StartAdv(advPlacement, advCallbacksParam); });
        }

        /// <summary>
        /// Unlike the level path, the caller's success hook runs before the statistic is
        /// incremented.
        /// </summary>
        public void ShowVideoOnEpisode(AdvCallbacks advCallbacks, EpisodeAdvPlacement episodeAdvPlacementType)
        {
            var onSuccessShowed = advCallbacks.OnSuccessShowed;
            advCallbacks.OnSuccessShowed = () =>
            {
                onSuccessShowed?.Invoke();

                var localAdvState = _episodeAdvSettings[episodeAdvPlacementType];
                localAdvState.IncrementWatchStatistic();

                MessagingSystem.Instance.EnqueueMessage(new RewardedVideoWatchedMessage());
            };

            ShowVideo(advCallbacks, advCallbacksParam => { StartAdv(episodeAdvPlacementType, advCallbacksParam); });
        }

        /// <summary>
        /// Fills every placement's statistic so that all count limits report as exceeded.
        /// </summary>
        public void SetWatchStatisticToMaxLimit()
        {
            foreach (var kvp in _levelAdvState)
            {
                kvp.Value.SetWatchStatisticToMaxLimit();
            }

            foreach (var kvp in _episodeAdvSettings)
            {
                kvp.Value.SetWatchStatisticToMaxLimit();
            }

            foreach (var kvp in _interstitialAdvSettings)
            {
                kvp.Value.SetWatchStatisticToMaxLimit();
            }
        }

        public void OnLevelEnter()
        {
            _advShowedOnLevel.Clear();
        }

        /// <summary>
        /// Reads the settings from MapManager rather than the ones given to
        /// ReinitMarketingSettings. With no entry for the placement, it returns whether a view
        /// already happened on this level. Otherwise it returns false once the level count reaches
        /// MaxCountPerLevel or the placement limit is exceeded. Example: MaxCountPerLevel 2 with
        /// two views on this level gives false.
        /// </summary>
        public bool CanViewVideoAdvOnLevel(AdvTypeOnLevel advTypeOnLevel)
        {
            var advSettings = MapManager.SettingsController.MarketingSettings.LevelAdvSettings.FirstOrDefault(x => x.LevelAdvPlacement == advTypeOnLevel);
            var advShowed = _advShowedOnLevel.ContainsKey(advTypeOnLevel);

            if (advSettings == null)
            {
                return advShowed;
            }

            var advCountLimitExceeded = advShowed && _advShowedOnLevel[advTypeOnLevel] >= advSettings.MaxCountPerLevel;

            return !(advCountLimitExceeded || IsVideoAdvLimitExceededOnLevel(advTypeOnLevel));
        }

        public bool CanViewVideoAdvOnLevel(SpellCategory spellCategory)
        {
            // Categories other than the four mapped spells throw ArgumentOutOfRangeException.
            var advType = GetAdvTypeBySpellCategory(spellCategory);
            return CanViewVideoAdvOnLevel(advType);
        }

        private void MarkVideoAdvOnLevelAsViewed(AdvTypeOnLevel advTypeOnLevel)
        {
            if (_advShowedOnLevel.ContainsKey(advTypeOnLevel))
            {
                _advShowedOnLevel[advTypeOnLevel] += 1;
            }
            else
            {
                _advShowedOnLevel[advTypeOnLevel] = 1;
            }
        }

        /// <summary>
        /// A placement without a state counts as exceeded.
        /// </summary>
        public bool IsVideoAdvLimitExceededOnLevel(AdvTypeOnLevel advPlacement)
        {
            var isVideoAdvLimitExceeded = _levelAdvState.TryGetValue(advPlacement, out var state);
            if (!isVideoAdvLimitExceeded || state == null)
            {
                return true;
            }

            return state.IsVideoAdvLimitExceeded();
        }

        public bool IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement placementType)
        {
            var isVideoAdvLimitExceeded = _episodeAdvSettings.TryGetValue(placementType, out var state);
            if (!isVideoAdvLimitExceeded || state == null)
            {
                return true;
            }

            return state.IsVideoAdvLimitExceeded();
        }

        /// <summary>
        /// Unlike the limit checks, a placement without a state counts as enabled.
        /// </summary>
        public bool IsPlacementEnabledOnEpisode(EpisodeAdvPlacement episodeAdvPlacement)
        {
            var isFeatureEnabled = _episodeAdvSettings.TryGetValue(episodeAdvPlacement, out var state);
            if (!isFeatureEnabled || state == null)
            {
                return true;
            }

            return state.IsFeatureEnabled;
        }

        public bool IsInterstitialEnabled(InterstitialType advType)
        {
            return _interstitialAdvSettings[advType].IsFeatureEnabled;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the placement has no entry in the map.
        /// </summary>
        public int GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel advType)
        {
            return _levelAdvState[advType].GetTimeToNextFreeAdv();
        }

        public int GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement placementType)
        {
            return _episodeAdvSettings[placementType].GetTimeToNextFreeAdv();
        }

        public static AdvTypeOnLevel GetAdvTypeBySpellCategory(SpellCategory spellCategory)
        {
            switch (spellCategory)
            {
                case SpellCategory.Bombing: return AdvTypeOnLevel.SpellBombing;
                case SpellCategory.Wall: return AdvTypeOnLevel.SpellWall;
                case SpellCategory.SlowTime: return AdvTypeOnLevel.SpellSlowTime;
                case SpellCategory.Earthshake: return AdvTypeOnLevel.SpellEarthshake;

                default: throw new ArgumentOutOfRangeException(nameof(spellCategory), spellCategory, null);
            }
        }

        private void InitializeWatchStatistic()
        {
            foreach (var kvp in _levelAdvState)
            {
                kvp.Value.InitializeWatchStatistic();
            }

            foreach (var kvp in _episodeAdvSettings)
            {
                kvp.Value.InitializeWatchStatistic();
            }

            foreach (var kvp in _interstitialAdvSettings)
            {
                kvp.Value.InitializeWatchStatistic();
            }
        }

        public void ClearWatchStatistic()
        {
            foreach (var kvp in _levelAdvState)
            {
                kvp.Value.ClearWatchStatistic();
            }

            foreach (var kvp in _episodeAdvSettings)
            {
                kvp.Value.ClearWatchStatistic();
            }

            foreach (var kvp in _interstitialAdvSettings)
            {
                kvp.Value.ClearWatchStatistic();
            }
        }

        private bool OnRewardTakenFromLevelComplete(IMessage message)
        {
            ShowInterstitial(InterstitialType.LevelCompleted);
            return false;
        }

        /// <summary>
        /// The gates run in this order: an ad showing, a paying player, spacing, then the type's
        /// own CanBeShowed. The timestamp is updated before CanBeShowed, so a type that declines
        /// still restarts the 5-second spacing. Example: last shown at 997 and now 1000 gives 3
        /// &lt; 5, so it is declined.
        /// </summary>
        private void ShowInterstitial(InterstitialType type)
        {
            Debug.Log("[AdvManager]::ShowInterstitial() _isAdvShowing = " + _isAdvShowing);
            if (_isAdvShowing)
            {
                return;
            }

            if (Player.IsPaying)
            {
                return;
            }


            var now = Game.CurrentUnixTimestamp();
            if (now - _lastTimeStampInterstitialShowed < MinSecondsFromLastInterstitial)
            {
                Debug.Log("[AdvManager]::ShowInterstitial() too often. Declined.");
                return;
            }

            _lastTimeStampInterstitialShowed = Game.CurrentUnixTimestamp();

            var interstitialSettings = _interstitialAdvSettings[type];
            if (!interstitialSettings.CanBeShowed())
            {
                return;
            }

            // The view is counted only when the platform calls this hook.
            AdvPlayform.ShowIntersitial(type, () => { interstitialSettings.IncrementWatchStatistic(); });
        }

        private bool OnApplicationPause(IMessage message)
        {
            // The cast relies on this listener being registered only for the OnApplicationPause
            // message type.
            var applicationPauseMessage = (OnApplicationPauseMessage)message;
            Debug.Log(AdvLogPrefix + $"AdvertisingManager: OnApplicationPause {applicationPauseMessage.IsPaused}, _isAdvShowing = {_isAdvShowing}");

            // Only a resume while no ad is marked as showing requests the GameWaked interstitial.
            if (!applicationPauseMessage.IsPaused && !_isAdvShowing)
            {
                ShowInterstitial(InterstitialType.GameWaked);
            }

            return false;
        }

        public const string AdvLogPrefix = "[Advertising]: ";
        /// <summary>
        /// Seconds, compared against the difference of two Unix timestamps.
        /// </summary>
        private const int MinSecondsFromLastInterstitial = 5;
        private const int MaxTouchBlockingTime = 40;
    }
}
