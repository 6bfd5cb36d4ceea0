/*
 * Farm object that produces resources over time once Working. Output is derived from the seconds
 * since LastFarmTime, capped by Capacity per collection and by MaxResourcesCount over the farm's
 * lifetime. Collecting credits the player, adds to FarmedCount, restarts the clock and fires
 * OnCollectingResources. Status and both counters are restored by alias from save data.
 */
using System;
using System.Linq;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class FarmObject : InteractionBaseObject
    {
        /// <summary>
        /// Starts as an empty action, so it can be invoked without a null check.
        /// </summary>
        public Action OnCollectingResources = () => {};
        public int FarmedCount;
        public int LastFarmTime;
        
        /// <summary>
        /// Threshold used by IsMinimumGenerated; at least one unit must be ready.
        /// </summary>
        public const int MinAmountOfGeneratedResourcesToShowIcon = 1;

        public FarmObject()
        {
            FarmedCount = 0;
            LastFarmTime = 0;
            Status = InteractionObjectStatus.Disabled;
        }
        
        /// <summary>
        /// The cast requires FarmData. A null save list or a missing alias leaves counters at zero
        /// and the status Disabled.
        /// </summary>
        public FarmObject(InteractionObjectBaseData farmSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (FarmData) farmSettings;

            if (interactionObjectsSaveData.Farms == null)
                return;
            
            var farmSaveData = interactionObjectsSaveData.Farms.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (farmSaveData == null)
                return;

            FarmedCount = farmSaveData.FarmedCount;
            LastFarmTime = farmSaveData.LastFarmTime;
            Status = farmSaveData.Status;
        } 

        public override bool ShouldRecalculateLevelStatusesAfterBuilding => false;

        public FarmData GetSettings()
        {
            return(FarmData) Settings;
        }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new FarmSaveData(this);
        }

        public override void SetDamaged()
        {
            if (Status != InteractionObjectStatus.Disabled)
                return;
            
            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged(Status);
        }

        public override void SetWorking()
        {
            if (Status != InteractionObjectStatus.Damaged)
                return;

            Status = InteractionObjectStatus.Working;
            // Becoming Working starts the production clock; before that, LastFarmTime is zero and
            // nothing is generated.
            LastFarmTime = Game.CurrentUnixTimestamp();
            OnStatusChanged(Status);
            base.SetWorking();
        }

        public bool IsMinimumGenerated()
        {
            return GetGeneratedResourcesCount() >= MinAmountOfGeneratedResourcesToShowIcon;
        }

        public bool IsFull()
        {
            return GetGeneratedResourcesCount() >= GetSettings().Capacity;
        }

        /// <summary>
        /// Example: 2 per minute and 300 seconds passed gives 10, Capacity 8 clamps it to 8, and
        /// with MaxResourcesCount 20 and FarmedCount 15 it becomes 5. An unset clock, a future
        /// timestamp or a reached lifetime cap returns 0.
        /// </summary>
        public int GetGeneratedResourcesCount()
        {
            var currentTime = Game.CurrentUnixTimestamp();
            var settings = GetSettings();
            
            if (LastFarmTime == 0 || LastFarmTime > currentTime || AllResourcesCollected())
                return 0;
            
            var timePassed = currentTime - LastFarmTime;
            var count = Mathf.FloorToInt(Mathf.Clamp(timePassed * settings.ResourcesPerMinute / 60f, 0f, settings.Capacity));
            
            if (count + FarmedCount > settings.MaxResourcesCount)
                count = settings.MaxResourcesCount - FarmedCount;
            
            return count;
        }

        /// <summary>
        /// The count is floored, so partial progress toward the next unit is dropped when
        /// LastFarmTime resets here.
        /// </summary>
        public void CollectGeneratedResources()
        {
            var resourcesToCollect = GetGeneratedResourcesCount();
            
            Game.Player.AddResources(GetSettings().ResourceType, resourcesToCollect);
            
            FarmedCount += resourcesToCollect;
            LastFarmTime = Game.CurrentUnixTimestamp();

            OnCollectingResources();
        }

        /// <summary>
        /// The lifetime cap is reached once FarmedCount is at or above MaxResourcesCount.
        /// </summary>
        public bool AllResourcesCollected()
        {
            return GetSettings().MaxResourcesCount <= FarmedCount;
        }

        /// <summary>
        /// Converts the per-minute rate to an hourly figure, so 2 per minute gives 120.
        /// </summary>
        public int GetPerHour()
        {
            return (int) Mathf.Ceil(GetSettings().ResourcesPerMinute * 60);
        }
    }
}
