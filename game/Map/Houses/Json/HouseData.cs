/*
 * Serializable settings for episodes and houses: level tiers, cleaning price, energy cost, blocker
 * and the win rule.
 */
using System;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.Houses.Json
{
    [Serializable]
    public class EpisodeData
    {
        public EpisodeHouseSettings HouseSettings;
    }

    [Serializable]
    public class EpisodeHouseSettings
    {
        public HouseLevelSettings[] Levels;
        public PriceItem[] CleanPrice;
        public EnergyCostSettings EnergyCost;
    }

    [Serializable]
    public class HouseData
    {
        public int Id;
        public int EpisodeId;
        public HouseLevelSettings[] Levels;

        public bool HasBoss;
        public InteractionObjectAlias BlockerAlias;
        public int FreeWall;
        public EnergyCostSettings EnergyCost;

        public PriceItem[] CleanPrice;

        public int BricksPercentToWin;

        public bool HasInteractionObjectBlocker()
        {
            // None means the house has no interaction-object blocker.
            return BlockerAlias != InteractionObjectAlias.None;
        }

        /// <summary>
        /// Number of bricks to destroy to win: 200 bricks at 35 percent gives 70. The result is
        /// clamped to at least 1 and at most the total.
        /// </summary>
        public int GetBricksToKillCount(int totalBricksCount)
        {
            return Mathf.Clamp((int) (totalBricksCount * GetBricksPercentToWinNormalized()), 1, totalBricksCount);
        }

        private float GetBricksPercentToWinNormalized()
        {
            var count = BricksPercentToWin;
            // A percentage outside 1 to 100, including an unset 0, is treated as 100, so every
            // brick must be destroyed.
            if (count <= 0 || count > 100)
            {
                count = 100;
            }

            return (float) count / 100;
        }
    }

    [Serializable]
    public class HouseLevelSettings
    {
        public int[] Stars;
        public LevelResources Resources;
        public float[] ResourceRates;
        public PriceItem[] UpgradePrice;
        public int BallsCount;
    }
}
