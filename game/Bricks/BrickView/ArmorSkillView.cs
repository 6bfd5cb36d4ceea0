/*
 * Shows the armor particle effect of a brick only while it has armor. The effect is hidden on
 * enable, shown when the brick appears with a positive ArmorValue in its config, and hidden again
 * when the brick starts being destroyed. Subscriptions are made in OnEnable and removed in
 * OnDisable, so the brick reference must be set in both.
 */
namespace Welvalin.Bricks.BrickView
{
    using UnityEngine;

    public class ArmorSkillView : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _radiusParticleSystem;

        [SerializeField]
        private Transform _particlesContainer;

        [SerializeField]
        private Brick _brick;

        private void OnEnable()
        {
            this._particlesContainer.gameObject.SetActive(false);
            this._brick.OnAppearance += this.BrickOnAppearance;
            this._brick.OnDestroing += this.BrickOnDestroy;
        }

        private void OnDisable()
        {
            this._brick.OnAppearance -= this.BrickOnAppearance;
            this._brick.OnDestroing -= this.BrickOnDestroy;
        }

        private void BrickOnAppearance()
        {
            this._particlesContainer.gameObject.SetActive(this._brick.BrickConfig.ArmorValue > 0);
        }

        private void BrickOnDestroy()
        {
            this._particlesContainer.gameObject.SetActive(false);
        }
    }
}
