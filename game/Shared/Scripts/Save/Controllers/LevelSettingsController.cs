/*
 * Loads level layouts from JSON text assets in Resources. The int overload picks the file for a
 * house and then sets the decoration from the house's episode. The string overload reads and
 * parses the asset.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    public static class LevelSettingsController
    {
        public static LevelData Load(int levelId)
        {
            var house = Game.MapManager.GetHouseById(levelId);
            // For example, level 7 with a boss on its current level becomes "7_b", and otherwise
            // "7_1". The string overload turns "7_b" into the path Data/Levels/Level7_b.
            string levelIdFile = string.Concat(levelId,house.HasBossOnCurrentLevel() ? "_b" : "_1");
            
            var levelData = Load(levelIdFile);

            // Episodes 1 to 4 map to Simple, Iron, Winter and Fire. Any other episode keeps the
            // DecorationType from the JSON.
            switch (house.Settings.EpisodeId)
            {
                case 1:
                    levelData.DecorationType = DecorationType.Simple;
                    break;
                case 2:
                    levelData.DecorationType = DecorationType.Iron;
                    break;
                case 3:
                    levelData.DecorationType = DecorationType.Winter;
                    break;
                case 4:
                    levelData.DecorationType = DecorationType.Fire;
                    break;
            }

            return levelData;
        }

        /// <summary>
        /// Returns a default LevelData when the asset is missing or empty, or when loading throws.
        /// Otherwise the JSON fields overwrite the defaults.
        /// </summary>
        public static LevelData Load(string levelId)
        {
            string json = string.Empty;
            LevelData levelData = new LevelData();
            
            try
            {
                TextAsset levelTextAsset = Resources.Load<TextAsset>($"Data/Levels/Level{levelId}");
                if (levelTextAsset == null || string.IsNullOrEmpty(levelTextAsset.text))
                {
                    return levelData;
                }

                json = levelTextAsset.text;
            }
            catch (System.Exception)
            {
            }
            if (!string.IsNullOrEmpty(json))
            {
                JsonUtility.FromJsonOverwrite(json, levelData);
            }
            
            return levelData;
        }
    }
}
