/*
 * Ad chest settings: cooldown in minutes and two reward sets chosen by comparing against a
 * milestone house id.
 */
using System;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class AdvChestData
    {
        public int MinsToOpenNextChest;
        public PriceItem[] RewardBeforMilestone;
        public PriceItem[] RewardAfterMilestone;
        public int MilestoneLevelId;
    }
}
