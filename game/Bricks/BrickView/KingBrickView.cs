/*
 * View of the king brick. Its health bar is the scene's KingBrickHealthBar, found on first use,
 * which Start allows to open. Damage never swaps the king's model.
 */
namespace Welvalin.Bricks.BrickView
{
    using UnityEngine;

    public class KingBrickView : BrickView
    {
        public override BrickHealthBar HealthBar
        {
            get
            {
                return this._healthBar ? this._healthBar : this._healthBar = FindObjectOfType<KingBrickHealthBar>();
            }
        }

        protected override void Start()
        {
            base.Start();

            // The cast relies on HealthBar being a KingBrickHealthBar, whether assigned or found.
            var healthBar = (KingBrickHealthBar) this.HealthBar;
            healthBar.SetCanBeOpened();
        }

        protected override void ChangeMaterial(Brick brick)
        {
            this._normalState.SetActive(true);
        }
    }
}
