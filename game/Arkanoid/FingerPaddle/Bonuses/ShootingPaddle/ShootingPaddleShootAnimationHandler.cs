/*
 * Gives a public Shoot entry point that raises OnShooted for whoever has subscribed to it.
 */
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Shared.Library;

namespace Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle
{
    public class ShootingPaddleShootAnimationHandler : BaseSceneObject
    {
        public QAction OnShooted = new QAction();

        public void Shoot()
        {
            OnShooted.Invoke();
        }
    }
}
