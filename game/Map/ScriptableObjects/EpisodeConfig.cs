/*
 * Holds an episode's map prefabs and status icons as a ScriptableObject asset, and finds the house
 * prefab for a given level.
 */
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.InteractionObjects.UI;
using UnityEngine;

namespace Welvalin.Map.ScriptableObjects
{
    [CreateAssetMenu(fileName = "EpisodeConfig", menuName = "Map/EpisodeConfiguration", order = 1)]
    public class EpisodeConfig : ScriptableObject
    {
        public BrickLevelPrefab[] BrickLevelPrefabs;
        
        public HouseLevelPrefab[] HouseLevelPrefabs;

        public HouseAnimations[] HouseAnimationPrefabs;
        
        public RepairInfoIcon RepairInfoIcon;
        public GeneratedResourcesIcon GeneratedResourcesIcon;
        public MarketPlaceExchangeTimeIcon MarketPlaceExchangeTimeIcon;

        /// <summary>
        /// Returns the first entry whose type matches the level in array order. Level 2 matches the
        /// first Level2 entry. Levels other than 1, 2 and 3, or a level with no matching entry,
        /// return null.
        /// </summary>
        public Transform GetPrefabForHouseLevel(int level)
        {
            for (int i = 0; i < HouseLevelPrefabs.Length; i++)
            {
                if (HouseLevelPrefabs[i].HouseLevelPrefabType == HouseLevelPrefabType.Level1 && level == 1
                    || HouseLevelPrefabs[i].HouseLevelPrefabType == HouseLevelPrefabType.Level2 && level == 2
                    || HouseLevelPrefabs[i].HouseLevelPrefabType == HouseLevelPrefabType.Level3 && level == 3)
                {
                    return HouseLevelPrefabs[i].Prefab;
                }
            }

            return null;
        }
    }
}
