/*
 * Brick view that also shows an idle heal effect when the brick's config gives a positive heal
 * amount.
 */
namespace Welvalin.Bricks.BrickView
{
    using UnityEngine;

    public class SimpleBrick2View : BrickView
    {
        [SerializeField]
        private Transform _idleHealEffect;

        protected override void Start()
        {
            base.Start();

            this._idleHealEffect.gameObject.SetActive(this.Brick.BrickConfig.HealAmount > 0);
        }
    }
}
