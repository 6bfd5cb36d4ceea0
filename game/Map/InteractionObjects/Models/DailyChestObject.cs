/*
 * Daily chest whose reward step climbs while the player finishes few levels and drops to the first
 * step otherwise. Availability depends on an opener house from the map. CurrentRewardId starts
 * from save data and advances on each collection.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class DailyChestObject : BaseChestObject
    {
        private readonly MapManager _mapManager;
        public DailyChestData Settings;

        public DailyChestObject(MapManager mapManager, ChestSaveData chestSaveData, DailyChestData chestSettings) 
            : base(ChestBonusType.Daily, chestSaveData.TimeLastOpened)
        {
            _mapManager = mapManager;
            Settings = chestSettings;
            CurrentRewardId = chestSaveData.CurrentRewardId;
        }

        /// <summary>
        /// The next step is computed before base collection. GetRewardItems, called inside
        /// base.CollectReward, also generates that same step, so the granted rewards match the id
        /// stored afterwards.
        /// </summary>
        public override void CollectReward()
        {
            var rewardStep = GenerateRewardStep();
            base.CollectReward();
            CurrentRewardId = rewardStep;
        }

        public override PriceItem[] GetRewardItems()
        {
            // While ready, this shows the step that collecting would grant. During the cooldown it
            // shows the stored step, which is the one last collected.
            var rewardStep = EnoughTimeSinceLastOpening() ? GenerateRewardStep() : CurrentRewardId;
            
            return Settings.RewardSteps[rewardStep].Reward;
        }

        /// <summary>
        /// Example: last house 5 maps to Count 3. With 2 finished levels and CurrentRewardId 1 the
        /// step becomes 2, clamped to the last index. Without an entry for the house, or with more
        /// than 3 finished levels, it becomes 0.
        /// </summary>
        private int GenerateRewardStep()
        {
            int lastOpenedHouse = _mapManager.GetLastOpenedHouseId();
            
            var level2Count =
                Settings.LevelToGameCount.FirstOrDefault(x => x.Level == lastOpenedHouse);
            
            if (level2Count == null)
                return 0;

            int newVal = 0;
            var mapData = Game.SaveManager.MapSaveController.MapData;
            
            if (mapData.LevelFinishedCount <= level2Count.Count && CurrentRewardId >= 0)
                newVal = CurrentRewardId + 1;

            return Mathf.Clamp(newVal, 0, Settings.RewardSteps.Length - 1);
        }

        /// <summary>
        /// Missing references log an error and report unavailable. An opener house id that finds no
        /// house counts as available; otherwise the house needs a positive level and must be
        /// opened.
        /// </summary>
        public override bool IsAvalilable()
        {
            if (_mapManager == null || Settings == null)
            {
                Debug.LogErrorFormat("MapManager is null: {0}, Settings is null: {1}", _mapManager == null, Settings == null);
                return false;
            }

            var ownedHouse = _mapManager.GetHouseById(Settings.OpenerHouseId);   
            return ownedHouse == null || (ownedHouse.Level > 0 && ownedHouse.IsOpened());
        }
        
        /// <summary>
        /// Same cooldown arithmetic as the ad chest: remaining seconds are clamped to between zero
        /// and the full cooldown, and a zero timestamp means ready.
        /// </summary>
        public override int SecondsToChestReady()
        {
            if (Settings == null)
            {
                Debug.LogError("Daily chest settings is null");
                return 0;
            }
            
            var baseTime = Settings.MinsToOpenNextChest * 60;
            
            if (TimeLastOpened <= 0)
                return 0;
            
            var timeElapsed = Game.CurrentUnixTimestamp() - TimeLastOpened;
            return Mathf.Clamp(baseTime - timeElapsed, 0, baseTime);
        }
    }
}
