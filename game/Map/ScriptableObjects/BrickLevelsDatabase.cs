/*
 * Serializable pairs that tie a brick type, a house animation type or a house level type to a
 * prefab Transform. Each mapping can therefore be edited in the Unity inspector wherever one of
 * these structs is a serialized field.
 */
namespace Welvalin.Map.ScriptableObjects
{
    using Welvalin.Map.Houses.Enums;
    using UnityEngine;

    [System.Serializable]
    public struct BrickLevelPrefab
    {
        public EpisodeLevelBrickType EpisodeLevelBrickType;
        public Transform Prefab;
    }

    [System.Serializable]
    public struct HouseAnimations
    {
        public HouseAnimationType HouseAnimationType;
        public Transform Prefab;
    }

    [System.Serializable]
    public struct HouseLevelPrefab
    {
        public HouseLevelPrefabType HouseLevelPrefabType;
        public Transform Prefab;
    }
}
