/*
 * Ad chest with no unlock condition whose rewards switch once the player passes a milestone house.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class AdvChestObject : BaseChestObject
    {
        private AdvChestData _settings;
        
        public AdvChestObject(ChestSaveData chestSaveData, AdvChestData chestSettings) 
            : base(ChestBonusType.Adv, chestSaveData.TimeLastOpened)
        {
            this._settings = chestSettings;
        }

        /// <summary>
        /// The comparison is strict: with MilestoneLevelId 5, house 5 still gets the
        /// before-milestone rewards and house 6 gets the after-milestone ones.
        /// </summary>
        public override PriceItem[] GetRewardItems()
        {
            var lastOpenedHouse = Game.MapManager.GetLastOpenedHouseId();
            if (lastOpenedHouse > _settings.MilestoneLevelId)
                return _settings.RewardAfterMilestone;
            return _settings.RewardBeforMilestone;
        }

        public override bool IsAvalilable()
        {
            return true;
        }
        
        /// <summary>
        /// Example: a 30 minute cooldown is 1800 seconds. Opened 600 seconds ago, it returns 1200.
        /// A clock set back clamps to the full 1800, and a timestamp of zero or less counts as
        /// ready.
        /// </summary>
        public override int SecondsToChestReady()
        {
            if (_settings == null)
            {
                Debug.LogError("Adv chest settings is null");
                return 0;
            }
            
            var baseTime = _settings.MinsToOpenNextChest * 60;
            
            if (TimeLastOpened <= 0)
                return 0;
            
            var timeElapsed = Game.CurrentUnixTimestamp() - TimeLastOpened;
            return Mathf.Clamp(baseTime - timeElapsed, 0, baseTime);
        }
    }
}
