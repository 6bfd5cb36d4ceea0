/*
 * Edit-mode helper that keeps wall materials in step with their WallConfig category. Each editor
 * frame outside play mode, it rebuilds the list of WallConfig components under Root/Walls. It then
 * redraws each wall that has not been drawn yet, or whose category differs from the one last
 * drawn. The last drawn category is stored per instance ID, so every wall is drawn once after the
 * component loads.
 */
namespace Welvalin.Bricks.EditorScripts
{
    using Welvalin.Shared.Scripts.Save.Configs;
    using System.Collections.Generic;
    using BrickView;
    using UnityEngine;

    [ExecuteInEditMode]
    public class ProtectiveWallController : MonoBehaviour
    {
        private List<WallConfig> _walls = new List<WallConfig>();
        /// <summary>
        /// Maps a wall's instance ID to the category last applied to it.
        /// </summary>
        private Dictionary<int, ProtectiveWallCategory> _currentCategory = new Dictionary<int, ProtectiveWallCategory>();

        private void Update()
        {
            if (!Application.isEditor || Application.isPlaying)
            {
                return;
            }

            this.Refresh();

            foreach (var wall in this._walls)
            {
                if (this._currentCategory.ContainsKey(wall.GetInstanceID()))
                {
                    if (wall.ProtectiveWallCategory != this._currentCategory[wall.GetInstanceID()])
                    {
                        this.RedrawWall(wall);
                    }
                } else
                {
                    this.RedrawWall(wall);
                }
            }
        }

        private void Refresh()
        {
            this._walls.RemoveAll(item => true);

            // Root/Walls must exist in the scene; otherwise Find returns null.
            var parent = GameObject.Find("Root/Walls");

            var wallArray = parent.GetComponentsInChildren<WallConfig>();

            foreach (var wall in wallArray)
            {
                this._walls.Add(wall);
            }
        }

        private void RedrawWall(WallConfig wall)
        {
            // Recording the category first means the wall is redrawn again only when it next
            // changes.
            this._currentCategory[wall.GetInstanceID()] = wall.ProtectiveWallCategory;

            foreach (var wallRenderer in wall.GetComponentsInChildren<WallView>())
            {
                wallRenderer.ChangeMaterial(wall.ProtectiveWallCategory);
            }
        }
    }
}
