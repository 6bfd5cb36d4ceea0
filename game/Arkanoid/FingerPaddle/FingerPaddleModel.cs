/*
 * Moves the paddle sideways by tweening it toward a requested x, clamped between bounds that Start
 * computes once from the level's inner wall edges, inset by half the collider's width. A jump of
 * more than one unit tells the model view to tilt toward the direction of travel. When a ball
 * contacts the paddle, the view plays its hit animation as the contact starts, and the sound and
 * hit count follow when the ball leaves. A trigger tagged SuperHit raises the boss event. Both
 * bounds are zero until Start runs, so any MoveTo call before then clamps to 0.
 */
using FMODUnity;
using Welvalin.Shared.Library;
using UnityEngine;
using DG.Tweening;
using Welvalin.Arkanoid.FingerPaddle.Views;

namespace Welvalin.Arkanoid.FingerPaddle
{
    public class FingerPaddleModel : MonoBehaviour
    {
        [SerializeField] private Collider _collider;
        [SerializeField] private FingerPaddleModelView _normalModelView;
        [SerializeField, EventRef] private string _hitBallsound = "event:/Paddle/new_paddle_hit";

        public QAction OnBossHittedPaddle = new QAction();

        private Level _level;
        private float _leftBound;
        private float _rightBound;
        private Transform _transform;

        public bool CanMove => gameObject.activeSelf;
        public int BallHitsCount {get; private set;}

        public Level Level
        {
            get
            {
                // Finds the Level once and caches it; Unity's bool test on a destroyed object
                // fails, so the scene is searched again in that case.
                return _level ? _level : _level = FindObjectOfType<Level>();
            }
        }

        private float ColliderHorizontalSize => _collider.bounds.size.x;
        
        public void ShowCollider() => _collider.enabled = true;
        public void HideCollider() => _collider.enabled = false;

        public void Show()
        {
            gameObject.SetActive(true);
            MoveTo(0, false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void MoveTo(float x, bool isSlick = false)
        {
            var modelPosition = transform.position;

            var deltaX = Mathf.Abs(modelPosition.x - x);

            // Small finger adjustments don't tilt the paddle; from x=2 toward 0.5 the delta is 1.5
            // and 2 > 0.5, so it tilts Left.
            if (deltaX > 1) {
                _normalModelView.AnimateMovingTo(modelPosition.x > x ? MoveSide.Left : MoveSide.Right);
                
            }

            // A slick move waits 0.2 s, then takes 1 s with an OutBack overshoot; a normal move
            // starts at once and takes 0.2 s with OutQuad.
            if (!isSlick)
            {
                transform.DOKill();
            }
            transform
                .DOMoveX(Mathf.Clamp(x, _leftBound, _rightBound), isSlick ? 1 : 0.2f)
                .SetDelay(isSlick ? 0.2f : 0)
                .SetEase(isSlick ? Ease.OutBack : Ease.OutQuad);
        }

        private void Start()
        {
            // With the left wall's max x at -5 and a collider 1 wide, the left bound is -4.5, so
            // the paddle's edge stops flush with the wall.
            _leftBound = Level.LeftWallBounds.max.x + ColliderHorizontalSize / 2;
            _rightBound = Level.RightWallBounds.min.x - ColliderHorizontalSize / 2;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("SuperHit"))
            {
                OnBossHittedPaddle.Invoke();
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            if (other.gameObject.CompareTag("Ball"))
            {
                _normalModelView.AnimateBallHit();
            }
        }

        private void OnCollisionExit(Collision other)
        {
            if (other.gameObject.CompareTag("Ball"))
            {
                RuntimeManager.PlayOneShot(_hitBallsound);
                // Counting on exit records each contact once, when the ball leaves the paddle.
                BallHitsCount += 1;
            }
        }
    }
}
