/*
 * Shows a particle container while the ball's speed startup rate is positive and hides it
 * otherwise. It follows the ball's rate-change and death events from OnEnable until the rate drops
 * to zero or below, the ball dies, or the component is disabled.
 */
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Balls
{
    [RequireComponent(typeof(Ball))]
    public class StartForceTrail : MonoBehaviour
    {
        [SerializeField] private Transform _startForceParticlesContainer;
        [SerializeField] private Ball _ball;

        private void OnEnable()
        {
            _ball.OnDied += OnDied;
            _ball.OnSpeedStartupRateChange += BallOnOnSpeedStartupRateChange;

            // Syncs with the ball's current rate, so a trail enabled during startup appears at
            // once.
            if (_ball.CurrentSpeedStartupRate > 0)
            {
                On();
            }
            else
            {
                Off();
            }
        }

        private void BallOnOnSpeedStartupRateChange(float f)
        {
            if (f > 0)
            {
                On();
            }
            else
            {
                Off();
                // Events are dropped once the startup boost ends, so the trail stays off until the
                // component is enabled again.
                DetachEvents();
            }
        }

        private void OnDisable()
        {
            DetachEvents();
        }

        private void OnDied(Ball ball)
        {
            Off();
            DetachEvents();
        }

        private void On()
        {
            _startForceParticlesContainer.gameObject.SetActive(true);
        }

        private void Off()
        {
            _startForceParticlesContainer.gameObject.SetActive(false);
        }

        private void DetachEvents()
        {
            _ball.OnSpeedStartupRateChange -= BallOnOnSpeedStartupRateChange;
            _ball.OnDied -= OnDied;
        }
    }
}
