/*
 * Moves a brick back and forth along a configured path with DOTween. On Start the brick becomes
 * movable only when its object has one particular tag, and forward and reversed waypoint arrays
 * are built. A looping path tween starts when the brick appears, or when ball selection begins if
 * no tween exists yet. Touching another brick or a wall flips the tween and the wanted direction.
 * When a loop step ends and the wanted direction differs from the one the tween was built with,
 * the tween is rebuilt on the other array. Pause and unpause events pause and resume every tween
 * on the brick's transform.
 */
using DG.Tweening;
using Welvalin.Bricks.Animations;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class MovableBrick : MonoBehaviour
	{
		private enum TweenDirection
		{
			Forward,
			Backward
		}

		private TweenDirection _direction;
		private TweenDirection _playingDirection;

		private Vector3[] _forwardPlayWaypoints = new Vector3[0];
		private Vector3[] _backwardPlayWaypoints = new Vector3[0];

		[SerializeField]
		private SimpletonBrick _brick;

		private SimpletonBrick Brick
		{
			get { return _brick; }
		}

		private bool _movable;

		/// <summary>
		/// Setting this pushes the state to the animator, which must be a MovableBrickAnimator or
		/// the cast throws. It then pauses or resumes the recorded tweens.
		/// </summary>
		private bool Movable
		{
			get => _movable;
			set
			{
				_movable = value;
				((MovableBrickAnimator)Brick.BrickAnimator).SetMovingState(_movable);
				if (!Movable)
				{
					StopTweening();
				}
				else
				{
					StartTweening();
				}
			}
		}

		private Tween _tween;
		/// <summary>
		/// Cleared after a flip and set again on the tween's next update, so further contacts
		/// before that update are ignored.
		/// </summary>
		private bool _canChangeDirection;

		protected void Start()
		{
			// Only a brick with this tag moves. For any other brick, StartTween returns at once
			// and the contact handlers do nothing.
			Movable = Brick.gameObject.CompareTag("SimpletonBrickUnit4");

			if (Movable) _direction = TweenDirection.Forward;
			
			_canChangeDirection = true;
			
			if (Movable) InitWaypoints();

			Brick.OnAppearance += () =>
			{
				if (_tween != null) _tween.Kill();

				StartTween();
			};

			// A hit that leaves health at zero or below kills the tween, so the brick stops
			// moving.
			Brick.OnDamaged += brick =>
			{
				if (brick.Health > 0)
					return;

				if (_tween != null) _tween.Kill();
			};

			Brick.OnPause += StopTweening;
			Brick.OnUnpause += StartTweening;

			Brick.Level.OnLevelPhaseChanged += phase =>
			{
				if (phase != LevelPhase.SelectBall) return;

				if (_tween == null)
				{
					StartTween();
				}
			};
		}

		protected void OnTriggerEnter(Collider other)
		{
			if (!Movable) return;
			if (!_canChangeDirection) return;
			// Trigger contacts also flip on bomb bricks, which the collision handler below does
			// not check.
			if (!other.CompareTag("Brick") &&
				!other.CompareTag("ProtectiveWall") &&
				!other.CompareTag("BombBrick"))
				return;

			_tween.Flip();
			_direction = _direction == TweenDirection.Forward ? TweenDirection.Backward : TweenDirection.Forward;
			_canChangeDirection = false;
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (!Movable) return;
			if (!_canChangeDirection) return;
			if (!collision.gameObject.CompareTag("Brick") && !collision.gameObject.CompareTag("ProtectiveWall"))
				return;

			_tween.Flip();
			_direction = _direction == TweenDirection.Forward ? TweenDirection.Backward : TweenDirection.Forward;
			_canChangeDirection = false;
		}

		private void InitWaypoints()
		{
			// With no path points, both arrays hold only the current position.
			if (Brick.BrickConfig.Path.Points.Length == 0)
			{
				_forwardPlayWaypoints = new[]
				{
					new Vector3(Brick.Transform.position.x, Brick.Transform.position.y, Brick.Transform.position.z)
				};

				_backwardPlayWaypoints = new[]
				{
					new Vector3(Brick.Transform.position.x, Brick.Transform.position.y, Brick.Transform.position.z)
				};
			}
			else
			{
				_forwardPlayWaypoints = Brick.BrickConfig.Path.Points;
				_backwardPlayWaypoints = new Vector3[Brick.BrickConfig.Path.Points.Length];
				_forwardPlayWaypoints.CopyTo(_backwardPlayWaypoints, 0);
				// The backward array is the forward points reversed, e.g. A, B, C gives C, B, A.
				System.Array.Reverse(_backwardPlayWaypoints);
			}
		}

		private void StartTween()
		{
			if (!Movable) return;

			var moveTime = Brick.BrickConfig.MoveTime;

			// A positive speed overrides the fixed time, e.g. a path length of 12 at speed 4 gives
			// a move time of 3 seconds.
			if (Brick.BrickConfig.MoveSpeed > 0)
			{
				moveTime = GetMovePathLength() / Brick.BrickConfig.MoveSpeed;
			}

			// SetLoops(-1) loops forever, and SetOptions(true) closes the path back to its start,
			// which is why GetMovePathLength adds a return leg.
			_tween = Brick.Transform.DOPath(_direction == TweenDirection.Forward
					? _forwardPlayWaypoints
					: _backwardPlayWaypoints,
				moveTime).SetLoops(-1).SetOptions(true).SetEase(Ease.Linear).OnUpdate(OnTweenUpdate)
				.OnStepComplete(OnTweenCompleteStep);
			// Records which array this tween uses, so OnTweenCompleteStep can tell whether a flip
			// changed the wanted direction.
			_playingDirection = _direction;
		}

		private float GetMovePathLength()
		{
			// Sums the closed loop: current position to the first point, then point to point, then
			// the last point back to the current position. E.g. from (0,0,0) through (3,0,0) and
			// (3,4,0): 3 + 4 + 5 = 12.
			if (Brick.BrickConfig.Path.Points.Length <= 0)
				return 0;

			var path = Vector3.Distance(Brick.Position, Brick.BrickConfig.Path.Points[0]);

			for (int i = 1; i < Brick.BrickConfig.Path.Points.Length; i++)
			{
				path += Vector3.Distance(Brick.BrickConfig.Path.Points[i - 1], Brick.BrickConfig.Path.Points[i]);
			}

			path += Vector3.Distance(Brick.BrickConfig.Path.Points[Brick.BrickConfig.Path.Points.Length - 1], Brick.Position);

			return path;
		}

		private void OnTweenUpdate()
		{
			_canChangeDirection = true;
		}

		private void OnTweenCompleteStep()
		{
			// If the wanted direction still matches the built one, the loop goes on. Otherwise the
			// tween is rebuilt so the next loop runs the other way.
			if (_playingDirection == _direction) return;

			_tween.Kill();
			StartTween();
		}

		private System.Collections.Generic.List<Tween> _pausedTweens = new System.Collections.Generic.List<Tween>();

		private void StartTweening()
		{
			// Toggles the pause of each tween that the last StopTweening recorded.
			if (_pausedTweens == null) return;

			foreach (var _tween in _pausedTweens)
			{
				_tween.TogglePause();
			}
		}

		private void StopTweening()
		{
			if (!DOTween.IsTweening(Brick.Transform)) return;

			// Records every tween on the transform, not only _tween, so that StartTweening can
			// resume them all.
			_pausedTweens = DOTween.TweensByTarget(Brick.Transform);

			if (_pausedTweens == null) return;

			foreach (var _tween in _pausedTweens)
			{
				_tween.Pause();
			}
		}
	}
}
