/*
 * Bomb that, when struck by a ball or bullet, plays its hit effects, leaves the level's object
 * list and counts down LevelObjectConfig.BombDelay seconds. The countdown in Update halts while
 * the level is paused. When it expires, a coroutine damages every brick and level object within
 * BombRadius, waits one second and destroys the bomb. Other bombs caught in the radius start their
 * own countdowns, so explosions chain.
 */
using System.Collections;
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class BombObject : LevelObject, IDamagableByBullet
    {
        #region Fields

        private static readonly int DieAnimationName = Animator.StringToHash("Die");
        private static readonly int HitAnimationName = Animator.StringToHash("Hit");

        private bool _startDamage;
        private float _damageDelay;

        [SerializeField]
        [FMODUnity.EventRef] private string _bombDestroySound = "event:/Bricks/bomb_destroy";

        #endregion

        public void CauseDamageByBullet(int damage)
        {
            CauseDamage(damage);
        }

        /// <summary>
        /// Every call restarts the countdown from the full delay, so repeated hits before it
        /// expires push the explosion back.
        /// </summary>
        public override void CauseDamage(int damage)
        {
            FMODUnity.RuntimeManager.PlayOneShot(_bombDestroySound);

            Animator.SetTrigger(HitAnimationName);
            RemoveLevelObject();

            _damageDelay = LevelObjectConfig.BombDelay;
            _startDamage = true;
        }

        protected override void OnBallCollision(Ball ball)
        {
            CauseDamage(ball.Damage);
        }

        private void Update()
        {
            if (!_startDamage || Level.Paused)
            {
                return;
            }

            _damageDelay -= Time.deltaTime;
            if (_damageDelay <= 0)
            {
                // Cleared before the coroutine starts, so each countdown fires the blast once.
                _startDamage = false;
                StartCoroutine(MakeDamageInRadiusWithDelay());
            }
        }

        #region Damage

        private IEnumerator MakeDamageInRadiusWithDelay()
        {
            Animator.SetTrigger(DieAnimationName);

            var bricks = Level.GetBricks();
            for (var i = 0; i < bricks.Length; i++)
            {
                if (!IsPositionInDamageRadius(bricks[i].Transform.position))
                    continue;

                bricks[i].CauseDamage(LevelObjectConfig.BombDamage, false);
            }

            var levelObjects = Level.GetLevelObjects();
            for (var i = 0; i < levelObjects.Length; i++)
            {
                if (!IsPositionInDamageRadius(levelObjects[i].Transform.position))
                    continue;

                levelObjects[i].CauseDamage(LevelObjectConfig.BombDamage);
            }

            // This one-second wait uses scaled time and does not check Level.Paused.
            yield return new WaitForSeconds(1);

            Destroy(gameObject);
        }

        private bool IsPositionInDamageRadius(Vector3 pos)
        {
            // The check is inclusive: with a radius of 2, a brick exactly 2 units away is hit.
            return (Vector3.Distance(transform.position, pos) <= LevelObjectConfig.BombRadius);
        }

        #endregion
    }
}
