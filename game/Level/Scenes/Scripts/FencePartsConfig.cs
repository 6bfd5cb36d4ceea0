/*
 * Each serialized fence configuration pairs a hole layout, whose value equals its hole count, with
 * the game objects and colliders listed as visible for that layout.
 */
namespace Welvalin.Level.Scenes.Scripts
{
    using UnityEngine;

    public enum FencePartsPosition
    {
        AllPartsOpened = 0,
        OneHole = 1,
        TwoHoles = 2,
        ThreeHoles = 3
    }

    [System.Serializable]
    public struct FencePartsConfig
    {
        public FencePartsPosition FencePartsPosition;
        public GameObject[] VisibleGameObjects;
        public Collider[] VisibleColliders;
    }
}
