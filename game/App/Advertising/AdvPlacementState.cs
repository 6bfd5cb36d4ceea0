/*
 * Keeps per-placement ad view counts as Unix-second timestamps in a rolling time window and stores
 * them as a JSON array in PlayerPrefs under the watch key. A placement is over its limit while a
 * cooldown since the newest view is running, or while the window already holds the allowed number
 * of views. InitializeWatchStatistic loads the stored stamps, and each increment prunes old stamps
 * and saves again.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.App.Advertising
{
    public class AdvPlacementState
    {
        public AdvPlacementState(string watchKey, bool isFeatureEnabled = true, int availableVideosCount = DefaultVideosCount, int availableWatchPeriodInMinutes = DefaultWatchPeriodInMinutes, int cooldown = DefaultCooldown)
        {
            _playerPrefsAdvWatchStatKey = watchKey;
            IsFeatureEnabled = isFeatureEnabled;
            _availableVideosCount = availableVideosCount;
            // A zero period falls back to the 1440-minute default; a zero window would drop every
            // stored stamp and the view-count limit would never apply.
            _availableWatchPeriodInMinutes = availableWatchPeriodInMinutes == 0
                                                 ? DefaultWatchPeriodInMinutes
                                                 : availableWatchPeriodInMinutes;
            _cooldown = cooldown;
        }

        public bool IsFeatureEnabled { get; private set; }


        /// <summary>
        /// Adds _availableVideosCount stamps at the current time and saves each one. The count
        /// limit then holds until the window passes, and the cooldown starts from now.
        /// </summary>
        public void SetWatchStatisticToMaxLimit()
        {
            _watchStatistic.Clear();
            for (var i = 0; i < _availableVideosCount; i++)
            {
                IncrementWatchStatistic();
            }
        }

        private void UpdateWatchStatisticList()
        {
            // Minutes are converted to seconds. With the default 1440, only stamps newer than now
            // minus 86400 are kept.
            var watchPeriodStart = Game.CurrentUnixTimestamp() - _availableWatchPeriodInMinutes * 60;
            _watchStatistic = _watchStatistic.FindAll(x => x > watchPeriodStart);
        }

        public void ClearWatchStatistic()
        {
            // Clears both the stored key and the in-memory list, so nothing comes back on the next
            // load.
            PlayerPrefs.DeleteKey(_playerPrefsAdvWatchStatKey);
            _watchStatistic.Clear();
        }

        public void IncrementWatchStatistic()
        {
            _watchStatistic.Add(Game.CurrentUnixTimestamp());
            SaveWatchStatistic();
        }

        private void SaveWatchStatistic()
        {
            // Pruning first keeps the stored array down to in-window stamps.
            UpdateWatchStatisticList();
            var json = new JSONObject(JSONObject.Type.ARRAY);
            _watchStatistic.ForEach(x => json.Add(x));
            PlayerPrefs.SetString(_playerPrefsAdvWatchStatKey, json.ToString());
        }

        public void InitializeWatchStatistic()
        {
            if (!PlayerPrefs.HasKey(_playerPrefsAdvWatchStatKey))
            {
                return;
            }

            // A missing key or a non-array value leaves the list as it was; stored values are
            // appended to the current list.
            var json = new JSONObject(PlayerPrefs.GetString(_playerPrefsAdvWatchStatKey));
            if (!json.IsArray)
            {
                return;
            }

            json.list.ForEach(x => _watchStatistic.Add((int)x.i));
            UpdateWatchStatisticList();
        }

        /// <summary>
        /// Returns the remaining cooldown if one is running. Otherwise it returns the seconds until
        /// the oldest stored stamp leaves the window, clamped to 0, without checking the count.
        /// </summary>
        public int GetTimeToNextFreeAdv()
        {
            var cooldownLeft = GetCooldownTimeLeft();
            if (cooldownLeft > 0)
            {
                return cooldownLeft;
            }

            if (_watchStatistic.Count == 0)
            {
                return 0;
            }

            // Example: with a 1440-minute period and the oldest view 1000 s ago, it returns 86400
            // - 1000 = 85400.
            int lastAdvTime = _watchStatistic.Min();
            return Mathf.Max(0, _availableWatchPeriodInMinutes * 60 - (Game.CurrentUnixTimestamp() - lastAdvTime));
        }

        /// <summary>
        /// A running cooldown counts as exceeded even when the window still has free views.
        /// </summary>
        public bool IsVideoAdvLimitExceeded()
        {
            if (GetCooldownTimeLeft() > 0)
            {
                return true;
            }

            UpdateWatchStatisticList();
            return _watchStatistic.Count >= _availableVideosCount;
        }

        private int GetCooldownTimeLeft()
        {
            if (_watchStatistic.Count == 0)
            {
                return 0;
            }

            // The cooldown runs from the newest stamp. With a 2-minute cooldown and the last view
            // 30 s ago, it returns 120 - 30 = 90.
            int lastAdvTime = _watchStatistic.Max();
            var result = Mathf.Max(0, _cooldown * 60 - (Game.CurrentUnixTimestamp() - lastAdvTime));
            return result;
        }

        /// <summary>
        /// Unix timestamps in seconds, one per counted view.
        /// </summary>
        private List<int> _watchStatistic = new List<int>();
        private readonly int _availableWatchPeriodInMinutes;
        private readonly int _availableVideosCount;
        private readonly string _playerPrefsAdvWatchStatKey;
        private readonly int _cooldown;
        const int DefaultWatchPeriodInMinutes = 1440; //24 hours
        const int DefaultVideosCount = 5;
        const int DefaultCooldown = 0;
    }
}
