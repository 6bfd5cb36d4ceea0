/*
 * Visual state of a brick: which damage model is shown, and its protective wall marker. On enable
 * the view subscribes to the brick's appearance event, which colours and shows the marker for the
 * brick's wall category. UpdateView picks the damage look from the share of health that remains.
 * Subclasses override HealthBar, Start and ChangeMaterial.
 */
namespace Welvalin.Bricks.BrickView
{
    using UnityEngine;

    public class BrickView : MonoBehaviour
    {
        [SerializeField]
        protected GameObject _normalState;
        [SerializeField]
        private GameObject _destroy1State;
        [SerializeField]
        private GameObject _destroy2State;
        [SerializeField]
        private GameObject _protectiveWallMarker;
        [SerializeField]
        protected BrickHealthBar _healthBar;
        [SerializeField]
        private Brick _brick;

        protected Brick Brick
        {
            get
            {
                // Falls back to the first Brick up the hierarchy when none is assigned, and caches
                // it. The Unity object test also treats a destroyed brick as missing.
                return this._brick ? this._brick : this._brick = this.GetComponentInParent<Brick>();
            }
        }

        public virtual BrickHealthBar HealthBar
        {
            get { return this._healthBar; }
        }

        private GameObject Marker
        {
            get { return this._protectiveWallMarker; }
        }

        public void HideMarker()
        {
            if (this.Marker != null)
            {
                this.Marker.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the marker only for bricks whose config reports a protective wall.
        /// </summary>
        public void ShowMarker()
        {
            if (this.Marker != null && this.Brick.BrickConfig.HasProtectiveWall())
            {
                this.Marker.SetActive(true);
            }
        }

        protected virtual void OnEnable()
        {
            this.Brick.OnAppearance += this.BrickOnOnAppearance;
        }

        protected virtual void Start()
        {
            this._destroy1State.SetActive(false);
            this._destroy2State.SetActive(false);
            this._normalState.SetActive(true);
        }

        protected virtual void OnDisable()
        {
            this.Brick.OnAppearance -= this.BrickOnOnAppearance;
        }

        private void BrickOnOnAppearance()
        {
            this.InitMarker();
        }

        public void UpdateView(Brick brick)
        {
            this.ChangeMaterial(brick);
        }

        protected virtual void ChangeMaterial(Brick brick)
        {
            // Multiplying by 1f forces float division. Example: 2 of 3 health gives 0.667 and
            // keeps the normal look, while 1 of 3 gives 0.333 and shows damage.
            float healthPercent = brick.Health / (brick.BrickConfig.Health * 1f);
            if (healthPercent >= 0.66f)
            {
                this._destroy1State.SetActive(false);
                this._destroy2State.SetActive(false);
                this._normalState.SetActive(true);
            }
            else
            {
                // The normal model stays active while one of the two damage overlays is chosen
                // with even odds, so repeated hits can switch between them.
                this._normalState.SetActive(true);
                var randomValue = Random.value < 0.5f;

                this._destroy1State.SetActive(randomValue);
                this._destroy2State.SetActive(!randomValue);
            }
        }

        private void InitMarker()
        {
            var protectiveWallCategory = this.Brick.BrickConfig.ProtectiveWallCategory;

            // Bricks without a wall category, and views without a marker, leave the marker as it
            // is.
            if (protectiveWallCategory == ProtectiveWallCategory.None || this.Marker == null)
            {
                return;
            }

            var renderer = this._protectiveWallMarker.GetComponentInChildren<Renderer>();

            if (renderer == null)
            {
                return;
            }

            // Only these four categories load a material, from a Resources path named after the
            // category. Any other category keeps the current material but still shows the marker.
            switch (protectiveWallCategory)
            {
                case ProtectiveWallCategory.Purple:
                case ProtectiveWallCategory.Green:
                case ProtectiveWallCategory.Blue:
                case ProtectiveWallCategory.Orange:
                    renderer.sharedMaterial = Resources.Load<Material>($"Level/Materials/{this.Brick.BrickConfig.ProtectiveWallCategory}");
                    break;
            }

            this.Marker.SetActive(true);
        }
    }
}
