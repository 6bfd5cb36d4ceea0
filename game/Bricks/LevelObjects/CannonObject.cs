/*
 * Cannon level object that fires a CannonCore and plays its hit animation each time it takes
 * damage from a ball or bullet. The core leaves from the holder transform along the holder's
 * negative right axis, so the holder's rotation sets the aim.
 */
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class CannonObject : LevelObject, IDamagableByBullet
    {
        #region Serialized Fields

        [SerializeField] private Transform _holderTransform;
        [SerializeField] private CannonCore _cannonCore;

        #endregion

        #region Fields

        private static readonly int HitAnimationName = Animator.StringToHash("Hit");
        private static readonly int RotateDirectionAnimationName = Animator.StringToHash("RotateDir");

        private const int RotateDirectionsCount = 8;

        #endregion

        public void CauseDamageByBullet(int damage)
        {
            CauseDamage(damage);
        }

        public override void CauseDamage(int damage)
        {
            Animator.SetTrigger(HitAnimationName);
            Shoot();
        }

        protected override void OnBallCollision(Ball ball)
        {
            CauseDamage(ball.Damage);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Picks a new random RotateDir value each time the cannon is enabled.
            Animator.SetInteger(RotateDirectionAnimationName, Random.Range(0, RotateDirectionsCount));
        }

        #region Shoot

        private void Shoot()
        {
            var cannonCore = Instantiate(_cannonCore).GetComponent<CannonCore>();
            // Each shot instantiates a new core; the core refers back to this cannon for its
            // level, speed and damage.
            cannonCore.Launch(_holderTransform.position, -_holderTransform.right, this);
        }

        #endregion
    }
}
