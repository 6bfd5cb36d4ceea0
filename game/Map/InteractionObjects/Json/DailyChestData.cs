/*
 * Daily chest settings: opener house, cooldown minutes, per-level game-count thresholds and the
 * reward step table indexed by reward id.
 */
using System;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;
using UnityEngine.Serialization;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class DailyChestData
    {
        public int OpenerHouseId;
        public int MinsToOpenNextChest;
        /// <summary>
        /// DailyChestObject matches Level against the last opened house id and compares Count with
        /// the finished-level count.
        /// </summary>
        public LevelToGameCount[] LevelToGameCount; 
        public ChestRewardLevel[] RewardSteps;
    }

    [Serializable]
    public class LevelToGameCount
    {
        public int Level;
        public int Count;
    }
}
