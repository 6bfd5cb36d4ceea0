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
                var material = new Material(this._coloredMaterial);
                material.SetColor("_Color", this._brickColorSettings.GetNormalColorByName(brickColorName));
                this.Renderer.material = material;
            }
        }
    }
}
