/*
 * Wagon that slides backward by WagonDistance along its negative forward axis when a ball or any
 * damage hits it, provided it is not already moving and its front is clear. The endpoint is
 * clamped inside the level walls. The slide is a DOTween move over WagonMoveTime, and the Moving
 * animator flag stays true while it runs. If WagonFront reports a collision mid-slide, the tween
 * is killed and the wagon stops where it is.
 */
using DG.Tweening;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class WagonObject : LevelObject
    {
        #region Serialized Fields

        [SerializeField] private BoxCollider _boxCollider;
        [SerializeField] private WagonFront _wagonFront;

        #endregion

        #region Fields

        private const string HitAnimationName = "Hit";
        private const string MovingAnimationName = "Moving";

        private bool _isMoving;
        private Tweener _tweener;

        private Bounds _colliderBounds;

        #endregion

        public override void CauseDamage(int damage)
        {
            WagonHited();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Bounds are captured once on enable, and only their size is used, to inset the clamp
            // limits.
            _colliderBounds = _boxCollider.bounds;

            _wagonFront.OnCollisionChanged += WagonFrontOnOnCollisionChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _wagonFront.OnCollisionChanged -= WagonFrontOnOnCollisionChanged;
        }

        private void WagonFrontOnOnCollisionChanged(bool isCollided)
        {
            if (isCollided && _isMoving)
            {
                if (_tweener != null)
                {
                    _tweener.Kill();
                }

                StopMoving();
            }
        }

        protected override void OnBallCollision(Ball ball)
        {
            WagonHited();
        }

        #region Move

        private void StopMoving()
        {
            _isMoving = false;
            Animator.SetBool(MovingAnimationName, _isMoving);
        }

        private void WagonHited()
        {
            // Hits while sliding are ignored entirely, without even the hit animation.
            if (_isMoving)
            {
                return;
            }

            Animator.SetTrigger(HitAnimationName);
            // A blocked front still plays the hit animation but stops the move.
            if (_wagonFront.IsStayCollided)
            {
                return;
            }

            Move();
        }

        private void Move()
        {
            var endpoint = CalculateMoveEndpoint();
            var moveDistance = Vector3.Distance(transform.position, endpoint);

            // Skips slides shorter than 0.1 units, for example when the wagon already sits at a
            // clamp limit.
            if (moveDistance < 0.1f)
            {
                return;
            }

            _isMoving = true;
            Animator.SetBool(MovingAnimationName, _isMoving);
            _tweener = transform.DOMove(endpoint, LevelObjectConfig.WagonMoveTime, false)
                .OnComplete(StopMoving);
        }

        private Vector3 CalculateMoveEndpoint()
        {
            // Each limit is inset from its wall by the wagon's size divided by 1.5. Example: a
            // collider 1.5 wide and a left wall whose max x is -5 give a left bound of -4.
            var leftBound = Level.LeftWallBounds.max.x + _colliderBounds.size.x / 1.5f;
            var rightBound = Level.RightWallBounds.min.x - _colliderBounds.size.x / 1.5f;
            var topBound = Level.TopWallBounds.min.z - _colliderBounds.size.z / 1.5f;
            var bottomBound = Level.BottomWallBounds.max.z + _colliderBounds.size.z / 1.5f;

            var endpoint = transform.position + -transform.forward * LevelObjectConfig.WagonDistance;
            endpoint = new Vector3(Mathf.Clamp(endpoint.x, leftBound, rightBound), endpoint.y,
                Mathf.Clamp(endpoint.z, bottomBound, topBound));

            return endpoint;
        }

        #endregion
    }
}
