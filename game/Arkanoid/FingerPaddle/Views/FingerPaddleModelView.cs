/*
 * Tilts the paddle model a few degrees toward its side of movement and turns it level again once
 * no move has arrived for _animateDuration seconds. Each frame it also passes the controller's
 * finger-pressed state to the animator's moving flag, and it fires the hit trigger when asked.
 */
using UnityEngine;
using DG.Tweening;

namespace Welvalin.Arkanoid.FingerPaddle.Views
{
    public class FingerPaddleModelView : MonoBehaviour, IFingerPaddleView
    {
        [SerializeField] private FingerPaddleController _fingerPaddleController;
        [SerializeField] private float _animateDuration = 0.25f;
        [SerializeField] private Animator _animator;

        private readonly int _hitTrigger = Animator.StringToHash("Hit");
        private MoveSide _currentMoveSide;
        private float _currentTimer;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void AnimateMovingTo(MoveSide side)
        {
            // A call toward a side restarts the countdown, so a steady
            // run of moves keeps it tilted.
            if (side != MoveSide.None)
            {
                _currentTimer = _animateDuration;
            }

            // Returning here means a rotation tween starts only when the side changes.
            if (side == _currentMoveSide)
            {
                return;
            }

            switch (side)
            {
                case MoveSide.None:
                    transform.DOLocalRotate(Vector3.zero, 0.25f);
                    break;
                case MoveSide.Left:
                    transform.DOLocalRotate(_leftAngles, 0.25f);
                    break;
                case MoveSide.Right:
                    transform.DOLocalRotate(_rightAngles, 0.25f);
                    break;
            }

            _currentMoveSide = side;
        }

        public void AnimateBallHit()
        {
            _animator.SetTrigger(_hitTrigger);
        }

        private readonly int _isMovingBool = Animator.StringToHash("IsMoving");
        
        /// <summary>
        /// Left tilts by -7 degrees and right by +7 degrees about z.
        /// </summary>
        private readonly Vector3 _leftAngles = new Vector3(0,0,-7);
        private readonly Vector3 _rightAngles = new Vector3(0,0,7);

        private void Update()
        {
            if (gameObject.activeSelf)
            {
                _animator.SetBool(_isMovingBool, _fingerPaddleController.IsFingerPressed);
            }

            // A level model has nothing to count down.
            if (_currentMoveSide == MoveSide.None) return;

            _currentTimer -= Time.deltaTime;

            if (_currentTimer <= 0)
            {
                // With a duration of 0.25, after 0.25 s without moves the timer reaches zero and
                // the model tweens level; setting the side to None stops the countdown.
                AnimateMovingTo(MoveSide.None);
            }
        }
    }
}
