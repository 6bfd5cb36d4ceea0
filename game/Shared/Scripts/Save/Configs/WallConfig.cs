/*
 * Holds the saveable state of one protective wall: its category, which Populate sets from saved
 * WallData, and its sections, which are the GameObject's direct children.
 */
using System;
using Welvalin.Bricks;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Shared.Scripts.Save.Base;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [Serializable]
    public class WallConfig : BaseSaveableObject
    {
        public ProtectiveWallCategory ProtectiveWallCategory;

        public GameObject[] Sections
        {
            get
            {
                // Builds a fresh array on every read, in child order, so changes to the hierarchy
                // show up immediately.
                GameObject[] gameObjects = new GameObject[transform.childCount];
                for (int i = 0; i < transform.childCount; i++)
                {
                    gameObjects[i] = transform.GetChild(i).gameObject;
                }
                
                return gameObjects;
            }
        }

        public void Populate(WallData data)
        {
            ProtectiveWallCategory = ProtectiveWall.StringToCategory(data.Category);
        }
    }
}
