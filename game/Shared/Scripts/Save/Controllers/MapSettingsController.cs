/*
 * Loads map-wide settings from the Data/Settings/Map text asset in Resources when constructed,
 * overwriting the public fields from its JSON. ValidateSettings then fills any value a house
 * leaves unset with the matching default from that house's episode settings. After that, the rest
 * of the game can read each house's energy cost, clean price and per-level values directly.
 */
using Welvalin.App.Advertising;
using Welvalin.Map.CookingSlots.Json;
using Welvalin.Map.Houses.Json;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.Scripts.Controllers;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    [System.Serializable]
    public class MapSettingsController
    {
        /// <summary>
        /// This is the last fallback, used when both a house level and its episode default give 0
        /// balls.
        /// </summary>
        private const int DefaultBallsCountAtLevel = 3;

        public InteractionObjectSettings InteractionObjectSettings;
        public EnergyRecoverySettings EnergyRecoverySettings;
        public MarketingSettings MarketingSettings;
        public HouseData[] HouseSettings;
        public EpisodeData[] EpisodeSettings;

        private const string FilePath = "Data/Settings/Map";

        public MapSettingsController()
        {
            Load();
        }

        /// <summary>
        /// Episode ids are 1-based, so with four episode entries, ids 1 to 4 pass and 0 or 5 fail.
        /// </summary>
        public bool IsEpisodeSettingsExists(int episodeId)
        {
            return episodeId > 0 && EpisodeSettings.Length >= episodeId;
        }

        void Load()
        {
            string json = string.Empty;

            try
            {
                TextAsset saveTextAsset = Resources.Load<TextAsset>(FilePath);
                // A missing or empty asset returns early. That also skips ValidateSettings and
                // leaves the fields at their defaults.
                if (saveTextAsset == null || string.IsNullOrEmpty(saveTextAsset.text))
                {
                    return;
                }

                json = saveTextAsset.text;
            }
            catch (System.Exception)
            {
            }

            if (!string.IsNullOrEmpty(json))
            {
                // FromJsonOverwrite fills this object's own serialized fields in place, so the
                // constructed instance itself holds the settings.
                JsonUtility.FromJsonOverwrite(json, this);
            }
            ValidateSettings();
        }

        void ValidateSettings()
        {
            if (HouseSettings == null)
            {
                return;
            }

            foreach (var houseData in HouseSettings)
            {
                // EpisodeId is 1-based, so a house in episode 2 reads EpisodeSettings[1]. An id
                // outside the array is logged, and that house is left unfilled.
                int episodeIdx = houseData.EpisodeId - 1;
                if (episodeIdx < 0 || episodeIdx >= EpisodeSettings.Length)
                {
                    Debug.LogError("Bad episode index " + episodeIdx);
                    continue;
                }

                var episodeSettings = EpisodeSettings[episodeIdx];
                if (episodeSettings == null)
                {
                    continue;
                }

                // EnergyCost counts as unset when it is null or not initialized. It is replaced
                // only if the episode has a value.
                if (houseData.EnergyCost == null || !houseData.EnergyCost.Initialized())
                {
                    if (episodeSettings.HouseSettings.EnergyCost != null)
                    {
                        houseData.EnergyCost = episodeSettings.HouseSettings.EnergyCost;
                    }
                }

                if (houseData.CleanPrice == null)
                {
                    if (episodeSettings.HouseSettings.CleanPrice != null)
                    {
                        houseData.CleanPrice = episodeSettings.HouseSettings.CleanPrice;
                    }
                }

                // Each house level takes its defaults from the episode level at the same index.
                // For example, the house's third level reads the episode's Levels[2].
                for (int levelIdx = 0; levelIdx < houseData.Levels.Length; levelIdx++)
                {
                    var levelSettings = houseData.Levels[levelIdx];
                    if (levelSettings.Stars == null || levelSettings.Stars.Length == 0)
                    {
                        levelSettings.Stars = episodeSettings.HouseSettings.Levels[levelIdx].Stars;
                    }

                    if (levelSettings.Resources == null || !levelSettings.Resources.IsInitialized())
                    {
                        levelSettings.Resources = episodeSettings.HouseSettings.Levels[levelIdx].Resources;
                    }

                    if (levelSettings.ResourceRates == null || levelSettings.ResourceRates.Length == 0)
                    {
                        levelSettings.ResourceRates = episodeSettings.HouseSettings.Levels[levelIdx].ResourceRates;
                    }

                    if (levelSettings.UpgradePrice == null || levelSettings.UpgradePrice.Length == 0)
                    {
                        levelSettings.UpgradePrice = episodeSettings.HouseSettings.Levels[levelIdx].UpgradePrice;
                    }

                    // Zero balls means unset. The episode level's count is used instead, and if
                    // that is also 0, the default of 3 applies.
                    if (levelSettings.BallsCount == 0)
                    {
                        levelSettings.BallsCount = (episodeSettings.HouseSettings.Levels[levelIdx]).BallsCount;
                        if (levelSettings.BallsCount == 0)
                        {
                            levelSettings.BallsCount = DefaultBallsCountAtLevel;
                        }
                    }
                }
            }
        }
    }
}
