/*
 * Holds one map house's progress, restored from HouseSaveData or started fresh, and derives from
 * its HouseData the energy cost, ball count, resources, upgrade price and star fill for its
 * current level. RecalculateStatus sets the status from this house, the house whose id is one
 * lower, and the working interaction objects. IsOpened, IsCurrent, IsAllowedToPlay and IsBlocked
 * read that stored value. CompleteLevel, Clean and Upgrade change Level and cleaning but not
 * Status, so RecalculateStatus has to run again before the status checks reflect them.
 */
using System;
using System.Collections.Generic;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Json;
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.Houses.Models
{
    /// <summary>
    ///     Модель дома на карте. Level 0 - кирпичи; первая победа ставит Level 1 и уборку (Cleaning);
    ///     Clean открывает дом, дальше Upgrade до Settings.Levels.Length.
    /// </summary>
    public class HouseModel
    {
        public HouseData Settings;
        /// <summary>
        /// Starts as Closed and changes only in RecalculateStatus.
        /// </summary>
        public HouseStatus Status;

        public int Level;
        public int Points;
        public int TimesLaunched;
        public int TimesCompleted;
        public int TimesLost;
        /// <summary>
        /// Counts wins since the last upgrade (the first win excluded) and indexes the level's
        /// ResourceRates.
        /// </summary>
        public int TimesCompletedOnLevel;
        public int AdvWatchedCount;
        public InteractionObjectConsumable Consumable;

        private bool _isCleaning;

        /// <summary>
        /// Start as empty lambdas so they can be invoked without a null check.
        /// </summary>
        public Action<InteractionObjectConsumable> OnConsumableChanged = c => { };
        public Action<int> OnLevelUpgraded = l => { };

        public HouseModel(HouseData settings, HouseSaveData saveData)
        {
            Settings = settings;
            Status = HouseStatus.Closed;
            Consumable = InteractionObjectConsumable.None;

            // Without save data the house is new: level 0, every counter 0, not cleaning.
            if (saveData == null)
                return;

            Level = saveData.Level;
            Points = saveData.Points;
            _isCleaning = saveData.IsCleaning;
            TimesLaunched = saveData.TimesLaunched;
            TimesCompleted = saveData.TimesCompleted;
            TimesLost = saveData.TimesLost;
            TimesCompletedOnLevel = saveData.TimesCompletedOnLevel;
            AdvWatchedCount = saveData.AdvWatchedCount;
            Consumable = saveData.Consumable;
        }

        public HouseSaveData CreateSaveData()
        {
            return new HouseSaveData(this);
        }

        public bool IsEmptyHouse()
        {
            return Level == 0 && Points == 0 && TimesLaunched == 0 && TimesLost == 0 && !_isCleaning
                   && Consumable == InteractionObjectConsumable.None;
        }

        private HouseLevelSettings CurrentLevelSettings
        {
            // Levels 0 and 1 both read Levels[0], and a level past the end reads the last entry:
            // with 3 entries, Level 5 reads Levels[2].
            get { return Settings.Levels[Mathf.Clamp(Level - 1, 0, Settings.Levels.Length - 1)]; }
        }

        /// <summary>
        ///     Closed пока предыдущий дом не пройден, BlockedByCleaning пока он убирается,
        ///     BlockedByInteractionObject пока здание-блокер не работает.
        /// </summary>
        public void RecalculateStatus(Dictionary<int, HouseModel> houses, List<InteractionBaseObject> interactionObjects)
        {
            // Cleaning outranks everything, and any reached level outranks the neighbour checks;
            // only level-0 houses look at the previous id.
            if (_isCleaning)
            {
                Status = HouseStatus.Cleaning;
                return;
            }

            if (Level > 0)
            {
                Status = HouseStatus.Opened;
                return;
            }

            HouseModel previousHouse;
            houses.TryGetValue(Settings.Id - 1, out previousHouse);

            // A missing previous house, as for the lowest id, skips both neighbour checks and goes
            // on to the blocker test.
            if (previousHouse != null && previousHouse.Level == 0)
            {
                Status = HouseStatus.Closed;
            }
            else if (previousHouse != null && previousHouse.IsCleaning())
            {
                Status = HouseStatus.BlockedByCleaning;
            }
            else if (Settings.HasInteractionObjectBlocker() &&
                     !interactionObjects.Exists(o => o.Settings.Alias == Settings.BlockerAlias && o.IsWorking()))
            {
                Status = HouseStatus.BlockedByInteractionObject;
            }
            else
            {
                Status = HouseStatus.Current;
            }
        }

        public bool IsOpened()
        {
            return Status == HouseStatus.Opened;
        }

        public bool IsCurrent()
        {
            return Status == HouseStatus.Current;
        }

        public bool IsCleaning()
        {
            return _isCleaning;
        }

        public bool IsAllowedToPlay()
        {
            return Status == HouseStatus.Current || Status == HouseStatus.Opened;
        }

        public bool IsBlocked()
        {
            return !IsAllowedToPlay();
        }

        public bool HasBossOnCurrentLevel()
        {
            // A boss appears only before the first win, since that win raises Level to 1.
            return Settings.HasBoss && Level == 0;
        }

        public bool HasConsumable()
        {
            return Consumable != InteractionObjectConsumable.None;
        }

        public bool HasFreeBalls()
        {
            return Settings.FreeWall > 0;
        }

        public bool IsWonOnlyOnce()
        {
            return TimesCompleted == 1;
        }

        public bool CanWatchAdvForDoubleReward()
        {
            // One ad per win: after 2 wins and 1 ad this is true, after 2 wins and 2 ads it is
            // false.
            return AdvWatchedCount < TimesCompleted;
        }

        public void IncrementAdvWatchedCount()
        {
            AdvWatchedCount++;
        }

        public int GetEnergyCost()
        {
            // A consumable's cost replaces both the first-run and the repeat price.
            if (HasConsumable())
                return Settings.EnergyCost.Consumable;

            return TimesCompleted == 0 ? Settings.EnergyCost.First : Settings.EnergyCost.Repeat;
        }

        public int GetBallsCount()
        {
            return CurrentLevelSettings.BallsCount;
        }

        /// <summary>
        ///     Доля ресурсов уровня: падает с каждой победой на текущем уровне дома (ResourceRates), апгрейд её сбрасывает.
        /// </summary>
        public float GetLevelResourcesRate()
        {
            var rates = CurrentLevelSettings.ResourceRates;
            if (rates == null || rates.Length == 0)
                return 1f;

            // The win count is clamped to the last rate: with rates 1, 0.5, 0.25 and 5 wins on
            // this level, the rate stays 0.25.
            return rates[Mathf.Clamp(TimesCompletedOnLevel, 0, rates.Length - 1)];
        }

        public LevelResources GetLevelResources()
        {
            var resources = CurrentLevelSettings.Resources;
            // Copies the level's four resource amounts into a new object and scales that copy by
            // the rate.
            var result = new LevelResources(resources.Elixir, resources.Wood, resources.Crystal, resources.Coin);
            result.Modify(GetLevelResourcesRate());
            return result;
        }

        public PriceItem[] GetUpgradePrice()
        {
            return CurrentLevelSettings.UpgradePrice;
        }

        public bool CanBeUpgraded()
        {
            return Level > 0 && !_isCleaning;
        }

        public bool HasAvailableUpgrade()
        {
            // A house at its last level cannot upgrade: with 3 levels, Level 3 fails the first
            // test.
            return Level < Settings.Levels.Length && GetUpgradePrice() != null && GetUpgradePrice().Length > 0;
        }

        public void Upgrade()
        {
            // Calls that can't upgrade return silently, without raising OnLevelUpgraded.
            if (!CanBeUpgraded() || !HasAvailableUpgrade())
                return;

            Level++;
            // Restarts ResourceRates at index 0 for the new level.
            TimesCompletedOnLevel = 0;
            OnLevelUpgraded(Level);
        }

        /// <summary>
        ///     Доли заполнения звёзд: звезда i заполняется очками между Stars[i-1] и Stars[i].
        /// </summary>
        public float[] StarFillAmountByPoints(int points)
        {
            var stars = CurrentLevelSettings.Stars;
            var result = new float[stars.Length];
            var previous = 0;
            for (var i = 0; i < stars.Length; i++)
            {
                // With Stars 100, 250, 500 and 175 points, the fills are 1, 0.5 and 0. Mathf.Max
                // keeps the divisor at least 1 when two thresholds are equal or out of order.
                result[i] = Mathf.Clamp01((float) (points - previous) / Mathf.Max(1, stars[i] - previous));
                previous = stars[i];
            }

            return result;
        }

        public float[] StarFillAmount()
        {
            return StarFillAmountByPoints(Points);
        }

        public void SetConsumable(InteractionObjectConsumable consumable)
        {
            Consumable = consumable;
            OnConsumableChanged(consumable);
        }

        public void OnLevelEnter()
        {
            TimesLaunched++;
        }

        public void OnLevelLost()
        {
            TimesLost++;
        }

        public void CompleteLevel(int points)
        {
            Points += points;
            TimesCompleted++;

            // The first win opens the house at level 1 in the cleaning state and isn't counted in
            // TimesCompletedOnLevel; later wins are counted.
            if (Level == 0)
            {
                Level = 1;
                _isCleaning = true;
                return;
            }

            TimesCompletedOnLevel++;
        }

        public void Clean()
        {
            // Also lifts a level-0 house to 1, so once status is recalculated a cleaned house
            // always comes out Opened.
            if (Level == 0)
                Level = 1;

            _isCleaning = false;
        }
    }
}
