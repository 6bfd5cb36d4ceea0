/*
 * Short destruction effect for a brick. Show tints the skin and the particles with the colour from
 * the brick's config, activates the object, and hides it again after one second.
 */
namespace Welvalin.Bricks.DestroyBrick
{
    using System.Collections;
    using Enums;
    using UI.Arkanoid.Bricks;
    using UnityEngine;

    public class DestroyBrick : MonoBehaviour
    {
        [SerializeField]
        private ColoredSkin _coloredSkin;
        [SerializeField]
        private ParticleSystem _boxToSpereParticles;
        [SerializeField]
        private Welvalin.UI.Arkanoid.Bricks.BrickColorSettings _brickColorSettings;

        public virtual void Show(Brick brick)
        {
            BrickColorName skinColor = brick.BrickConfig.BrickColor;
            this._coloredSkin.SetColor(skinColor);
            var particlesMain = this._boxToSpereParticles.main;
            particlesMain.startColor = new ParticleSystem.MinMaxGradient(this._brickColorSettings.GetDestroyColorByName(skinColor));
            this.gameObject.SetActive(true);
            // The coroutine runs on this object, so it must start after the object is activated;
            // deactivating the object earlier stops it.
            this.StartCoroutine(this.WaitAndHide(1f));
        }

        private IEnumerator WaitAndHide(float waitForSeconds)
        {
            yield return new WaitForSeconds(waitForSeconds);
            this.gameObject.SetActive(false);
        }
    }
}
