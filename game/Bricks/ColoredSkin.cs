/*
 * Colours a brick's renderer by colour name. Unlit uses a fixed material. Every other name uses a
 * private copy of the coloured material, tinted with the normal colour from BrickColorSettings.
 */
namespace Welvalin.Bricks
{
    using Enums;
    using Welvalin.UI.Arkanoid.Bricks;
    using UnityEngine;

    public class ColoredSkin : MonoBehaviour
    {
        [SerializeField]
        private Material _unlitMaterial;
        [SerializeField]
        private Material _coloredMaterial;
        [SerializeField]
        private BrickColorSettings _brickColorSettings;
        [SerializeField]
        private Renderer _renderer;

        private Material _material;

        private Renderer Renderer
        {
            get
            {
                return this._renderer ? this._renderer : this._renderer = this.GetComponent<Renderer>();
            }
        }

        public void SetColor(BrickColorName brickColorName)
        {
            if (brickColorName == BrickColorName.Unlit)
            {
                this.Renderer.material = this._unlitMaterial;
            }
            else
            {
                // The copy is made once and reused on later calls, so recolouring does not keep
                // creating materials.
                if (this._material == null)
                {
                    this._material = new Material(this._coloredMaterial);
                }
                // Writes the shader's _Color property.
                this._material.SetColor("_Color", this._brickColorSettings.GetNormalColorByName(brickColorName));
                this.Renderer.material = this._material;
            }
        }

        private void OnDestroy()
        {
            // Destroys the copy made in SetColor, which this component owns.
            if (this._material != null)
            {
                Destroy(this._material);
            }
        }
    }
}
