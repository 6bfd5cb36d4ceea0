/*
 * Sets the material of a wall segment from its wall's protective category. On Start it reads the
 * WallConfig from the parent hierarchy and applies any category other than None. ChangeMaterial
 * can also be called directly, as the edit-mode wall controller does.
 */
namespace Welvalin.Bricks.BrickView
{
    using UnityEngine;
    using Shared.Scripts.Save.Configs;

    public class WallView : MonoBehaviour
    {
        private Renderer _renderer;
        private WallConfig _wallConfig;
        private WallSection _wallSection;

        private Renderer Renderer
        {
            get
            {
                return this._renderer ? this._renderer : this._renderer = this.GetComponent<Renderer>();
            }
        }

        private WallConfig WallConfig
        {
            get
            {
                return this._wallConfig ? this._wallConfig : this._wallConfig = this.GetComponentInParent<WallConfig>();
            }
        }

        private void Start()
        {
            if (this.WallConfig.ProtectiveWallCategory != ProtectiveWallCategory.None)
            {
                this.ChangeMaterial(this.WallConfig.ProtectiveWallCategory);
            }
        }

        /// <summary>Меняет рендер</summary>
        public void ChangeMaterial(ProtectiveWallCategory category)
        {
            // The path combines the category with the game object's name, so each segment's name
            // must match a material asset under Resources.
            var materialLink = $"Level/Walls/Materials/Wall_{category}(part{this.gameObject.name})_v1";
            var material = Resources.Load<Material>(materialLink);
            // Every material slot of the renderer receives the same loaded material.
            var materials = new Material[this.Renderer.sharedMaterials.Length];

            for (int i = 0; i < this.Renderer.sharedMaterials.Length; i++)
            {
                materials[i] = material;
            }

            this.Renderer.materials = materials;
        }
    }
}
