/*
 * Disables the paddle for a while when the model reports a boss hit. It swaps the normal view for
 * the damaged one, hides the collider and counts a timer down in unpaused frames before restoring
 * all three. Another hit while the paddle is disabled only refills the timer, so the effect lasts
 * one full period after the last hit. Reset ends the effect at once.
 */
using Welvalin.Arkanoid.FingerPaddle.Views;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle
{
    public class BossHitBehaviour : MonoBehaviour
    {
        [SerializeField] private float _bossHitDisablePeriod = 2f;
        [SerializeField] private FingerPaddleModel _fingerPaddleModel;
        [SerializeField] private FingerPaddleModelView _normalModelView;
        [SerializeField] private DamagedModelView _damagedModelView;

        public bool IsPaddleDisabled => _isPaddleDisabled;

        private float _disableTime;
        private bool _isPaddleDisabled;

        public void Reset()
        {
            FinishBossHitEffect();
        }

        private void Start()
        {
            _fingerPaddleModel.OnBossHittedPaddle += OnBossHittedPaddle;
        }

        private void Update()
        {
            if (!_isPaddleDisabled || _fingerPaddleModel.Level.Paused)
                return;

            _disableTime -= Time.deltaTime;

            if (_disableTime <= 0)
                FinishBossHitEffect();
        }

        private void OnDisable()
        {
            _fingerPaddleModel.OnBossHittedPaddle -= OnBossHittedPaddle;
        }

        private void OnBossHittedPaddle()
        {
            // The timer is refilled before the early return. With a 2 s period, a second hit at
            // 1.5 s keeps the paddle disabled until 3.5 s.
            _disableTime = _bossHitDisablePeriod;

            if (_isPaddleDisabled)
                return;

            StartBossHitEffect();
        }

        private void StartBossHitEffect()
        {
            _isPaddleDisabled = true;

            _normalModelView.Hide();
            _damagedModelView.Show();

            _fingerPaddleModel.HideCollider();
        }

        private void FinishBossHitEffect()
        {
            _disableTime = 0;

            _isPaddleDisabled = false;

            _normalModelView.Show();
            _damagedModelView.Hide();

            _fingerPaddleModel.ShowCollider();
        }
    }
}
