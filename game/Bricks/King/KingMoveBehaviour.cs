/*
 * Walks the king brick through a queue of target points at a speed rolled between SpeedMin and
 * SpeedMax, and scales the animator's playback in proportion. Move enqueues the points and sets
 * the current target to the present position, so the next Update finds it reached and dequeues the
 * first point. The position only advances while layer 0 of the animator plays the clip named move,
 * so the walk follows the animation state. _isChanged marks when the left and right flags must be
 * pushed to the animator. When the queue runs dry, Stop resets the animator and raises OnEnd.
 */
using System.Collections.Generic;
using Welvalin.Bricks.Animations;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Save.Base;
using UnityEngine;

namespace Welvalin.Bricks.King
{
    public class KingMoveBehaviour : MonoBehaviour
    {
        
        #region Serialized Fields

        /// <summary>
        /// Reference speed at which the move animation plays at its normal rate.
        /// </summary>
        [SerializeField] private float _minDefaultSpeed = 6;

        [Header("Positions")] [SerializeField] private Vector3 _leftPosition;
        [SerializeField] private Vector3 _rightPosition;

        [SerializeField] private bool _isMove;
        [SerializeField] private bool _isPause;

        #endregion

        #region Fields

        private KingBrickAnimator _animator;
        private float _minSpeed;
        private float _maxSpeed;
        private float _speed;

        private float _animationSpeed = 1;

        private bool _isMoveLeft;
        private bool _isMoveRight;
        private bool _isChanged;
        private const string MoveClipName = "move";

        private Vector3 _targetToMove;

        /// <summary>
        /// Points still to visit. Move appends to this queue, so a call made mid-walk extends the
        /// current route.
        /// </summary>
        private readonly Queue<Vector3> _targetPositions = new Queue<Vector3>();

        #endregion

        #region Properties

        public Vector3 LeftPosition
        {
            get { return _leftPosition; }
            set { _leftPosition = value; }
        }

        public Vector3 RightPosition
        {
            get { return _rightPosition; }
            set { _rightPosition = value; }
        }


        public bool IsMove
        {
            get { return _isMove; }
            set { _isMove = value; }
        }

        /// <summary>
        /// Any assignment flags the direction for re-sending, so resuming restores the move flags
        /// that the pause branch cleared.
        /// </summary>
        public bool IsPause
        {
            private get { return _isPause; }
            set
            {
                _isPause = value;
                _isChanged = true;
            }
        }

        private Transform _transform;

        public QAction OnEnd = new QAction();

        private Transform Transform
        {
            get { return _transform ?? (_transform = transform); }
        }

        private Vector3 Position
        {
            get { return Transform.position; }
            set { Transform.position = value; }
        }

        private KingBrickAnimator KingBrickAnimator => _animator;

        public float SpeedMin
        {
            get { return _minSpeed; }
            set { _minSpeed = value; }
        }

        /// <summary>
        /// Setting the maximum also rerolls _speed with the current SpeedMin, so assign SpeedMin
        /// first.
        /// </summary>
        public float SpeedMax
        {
            get { return _maxSpeed; }
            set
            {
                _maxSpeed = value;
                _speed = Random.Range(SpeedMin, SpeedMax);
                // Example: a rolled speed of 9 with _minDefaultSpeed 6 gives an animation speed of
                // 1.5.
                _animationSpeed = _speed / _minDefaultSpeed;
            }
        }

        #endregion

        #region Initialisation

        public void Init(KingBrickAnimator kingBrickAnimator)
        {
            _animator = kingBrickAnimator;
        }

        #endregion

        #region Moves

        public void MoveToLeft()
        {
            Move(new[] {_leftPosition});
        }

        public void MoveToCenter()
        {
            var newCenterPosition = new Vector3((_rightPosition.x + _leftPosition.x) / 2f, _leftPosition.y, _leftPosition.z);
            Move(new[] {newCenterPosition});
        }

        public void MoveToRight()
        {
            Move(new[] {_rightPosition});
        }

        public void MoveBack(Vector3[] points)
        {
            Move(points);
        }

        private void Move(Vector3[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                _targetPositions.Enqueue(points[i]);
            }

            if (!_isMove)
            {
                _targetToMove = Position;
            }
            _isMove = true;
            _speed = Random.Range(SpeedMin, SpeedMax);
            _animationSpeed = _speed / _minDefaultSpeed;

            _isChanged = true;
        }

        /// <summary>
        /// Ends the walk at once: the animator returns to normal speed and both direction flags are
        /// cleared before OnEnd fires.
        /// </summary>
        public void Stop()
        {
            _isMove = false;
            KingBrickAnimator.Animator.speed = 1;
            KingBrickAnimator.IsMoveLeft = _isMoveLeft = false;
            KingBrickAnimator.IsMoveRight = _isMoveRight = false;
            OnEnd.Invoke();
        }

        #endregion

        private void Update()
        {
            if (!_isMove)
            {
                KingBrickAnimator.Animator.speed = 1;
                return;
            }

            // While paused, the direction flags are cleared on the animator only; the local copies
            // stay so they can be re-sent on resume.
            if (_isPause)
            {
                KingBrickAnimator.Animator.speed = 1;
                KingBrickAnimator.IsMoveLeft = false;
                KingBrickAnimator.IsMoveRight = false;
                return;
            }

            // Movement depends on the current clip, so during any other animation the king holds
            // still even with a target pending.
            if (KingBrickAnimator.Animator.GetCurrentAnimatorClipInfo(0).Length != 0 &&
                KingBrickAnimator.Animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == MoveClipName)
            {
                Position = Vector3.MoveTowards(Position, _targetToMove, _speed * Time.deltaTime);
                KingBrickAnimator.Animator.speed = _animationSpeed;
            }

            // MoveTowards lands exactly on the target, so this branch runs on the frame the target
            // is reached.
            if (Position == _targetToMove)
            {
                if (_targetPositions.Count > 0)
                {
                    _targetToMove = _targetPositions.Dequeue();
                    // A target at the same x counts as moving left.
                    _isMoveLeft = Position.x >= _targetToMove.x;
                    _isMoveRight = Position.x < _targetToMove.x;
                    _isChanged = true;
                }
                else
                {
                    Stop();
                    return;
                }
            }


            // Flags are written only when something changed, instead of resetting the animator
            // parameters every frame.
            if (_isChanged)
            {
                _isChanged = false;
                KingBrickAnimator.IsMoveLeft = _isMoveLeft;
                KingBrickAnimator.IsMoveRight = _isMoveRight;
            }
        }
    }
}
