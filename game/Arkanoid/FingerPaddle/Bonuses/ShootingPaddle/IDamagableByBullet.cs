/*
 * Anything a paddle bullet can hit takes an integer damage amount through this method.
 */
namespace Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle
{
    public interface IDamagableByBullet
    {
        void CauseDamageByBullet(int damage);
    }
}
