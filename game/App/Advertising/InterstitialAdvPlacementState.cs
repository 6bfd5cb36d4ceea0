/*
 * Extends the placement state with a level gate, so interstitials run only when enabled, within
 * limits and past a given level.
 */
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.App.Advertising
{
    public class InterstitialAdvPlacementState : AdvPlacementState
    {
        public InterstitialAdvPlacementState(string watchKey, InterstitialAdvSettings advSettings) : base(watchKey, advSettings.IsEnabled, advSettings.AvailableCount, advSettings.RefreshPeriod, advSettings.Cooldown)
        {
            _availableFromLevel = advSettings.AvailableFromLevel;
        }

        public bool IsLevelRequirementMet()
        {
            // The comparison is strict: an AvailableFromLevel of 3 needs a last opened house id of
            // 4 or more.
            return MapManager.GetLastOpenedHouseId() > _availableFromLevel;
        }

        public bool CanBeShowed()
        {
            // The log line evaluates each check once, so IsVideoAdvLimitExceeded runs twice per
            // call, pruning the list both times.
            Debug.LogFormat($"CanBeShowed() IsFeatureEnabled = {IsFeatureEnabled}, IsVideoAdvLimitExceeded() = {IsVideoAdvLimitExceeded()}, IsLevelRequirementMet() = {IsLevelRequirementMet()}");
            return IsFeatureEnabled && !IsVideoAdvLimitExceeded() && IsLevelRequirementMet();
        }

        private readonly int _availableFromLevel;
    }
}
