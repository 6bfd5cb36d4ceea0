/*
 * Moves the king brick along one of several set paths in a single arced hop, once the animator
 * signals takeoff. IsHaveJumpPositions box-casts each path, keeps the clear ones and picks one at
 * random into _currentPath. Jump must follow it, since Jump reads that path's EndPosition. Jump
 * only records the start and the target; motion begins when the animator's OnsupperJumpAnimation
 * event reaches CanJump and stamps the start time. Update then slerps the position and, on
 * landing, shakes the level and raises OnEnd, but runs no jump frame while
 * KingMoveBehaviour.IsMove is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.King;
using Welvalin.Shared.Library;
using UnityEngine;
using Random = UnityEngine.Random;

public class KingJumpBehaviour : MonoBehaviour
{
    /// <summary>
    /// Points are swept for obstacles before a jump is allowed; EndPosition is where the king
    /// lands.
    /// </summary>
    [SerializeField] private Path[] _paths = new Path[0];
    [SerializeField] private BoxCollider _collider;
    [SerializeField] private AnimationCurve _curve;
    /// <summary>
    /// Jump progress, from 0 to 1, at which IsJump is cleared on the animator, ahead of the actual
    /// landing at 1.
    /// </summary>
    [Range(0, 1)] [SerializeField] private float _jumpDownOffset;

    public QAction OnEnd = new QAction();

    /// <summary>
    /// Scratch list, rebuilt on every IsHaveJumpPositions call.
    /// </summary>
    private readonly List<Path> _pathsToJump = new List<Path>();

    private KingBrick _kingBrick;

    private Transform _transform;
    private bool _isMove;
    private bool _isPause;
    private Vector3 _startJumpPosition;
    [SerializeField] private float _jumpSpeed;

    private Vector3 _targetJumpPosition;
    private Path _currentPath;

    private float _startTime;
    /// <summary>
    /// Holds the straight-line distance from start to target; Update divides it by _jumpSpeed to
    /// get the duration in seconds.
    /// </summary>
    private float _jumpTimeLength;
    private bool _isCanJump;

    #region Properties

    public Path[] Paths
    {
        get { return _paths; }
        set { _paths = value; }
    }

    public bool IsMove
    {
        get => _isMove;
        set => _isMove = value;
    }

    private Transform Transform
    {
        get { return _transform ?? (_transform = transform); }
    }

    private Vector3 Position
    {
        get { return Transform.position; }
        set { Transform.position = value; }
    }

    private KingBrick KingBrick => _kingBrick;

    private KingBrickAnimator KingBrickAnimator => KingBrick.KingBrickAnimator;

    private KingMoveBehaviour KingMoveBehaviour => KingBrick.KingMoveBehaviour;

    private Welvalin.Arkanoid.Level Level => KingBrick.Level;

    public BoxCollider BoxCollider => _collider;

    /// <summary>
    /// Null until IsHaveJumpPositions has picked a path.
    /// </summary>
    public Vector3[] LastPath => _currentPath == null ? null : _currentPath.Points;

    #endregion

    #region Initialisation

    /// <summary>
    /// Must run before IsHaveJumpPositions or Jump, because the collider, animator and level are
    /// all reached through the king brick.
    /// </summary>
    public void Init(KingBrick kingBrick)
    {
        _kingBrick = kingBrick;
        KingBrickAnimator.OnsupperJumpAnimation += CanJump;
    }

    #endregion


    /// <summary>
    /// Returns true and sets _currentPath when at least one path is free. The shuffle gives each
    /// free path a fresh random sort key and takes the first, so the choice is random. On false,
    /// _currentPath keeps its previous value.
    /// </summary>
    public bool IsHaveJumpPositions()
    {
        _pathsToJump.Clear();
        for (int i = 0; i < Paths.Length; i++)
        {
            if (IsPathAvailable(Paths[i].Points))
            {
                _pathsToJump.Add(Paths[i]);
            }
        }

        if (_pathsToJump.Any())
        {
            System.Random rnd = new System.Random();
            var paths = _pathsToJump.OrderBy(x => rnd.Next()).ToArray();
            _currentPath = paths[0];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does not move the king: it raises the animator's jump flag and waits for CanJump. It needs
    /// _currentPath, so call it only after IsHaveJumpPositions returned true.
    /// </summary>
    public void Jump()
    {
        KingBrickAnimator.IsJump = true;
        _isCanJump = false;
        IsMove = true;

        _startJumpPosition = Position;
        _targetJumpPosition = _currentPath.EndPosition;
        _jumpTimeLength = Vector3.Distance(_startJumpPosition, _targetJumpPosition);
    }

    /// <summary>
    /// Called by the animator event. The jump clock starts here rather than in Jump, so the arc
    /// begins with the takeoff frame.
    /// </summary>
    private void CanJump()
    {
        _isCanJump = true;
        _startTime = Time.time;
    }

    /// <summary>
    /// A path is blocked if any segment's cast hits something other than the king's own collider or
    /// a Wall-tagged object. Each cast uses a box the size of the king's collider on physics layer
    /// 9 only. It starts at the later point, raised to the collider's centre height, and sweeps
    /// back toward the earlier point over the segment length. A path with fewer than two points is
    /// never cast and counts as free.
    /// </summary>
    private bool IsPathAvailable(Vector3[] path)
    {
        bool result = true;
        var boxColliderSize = BoxCollider.size;
        for (int i = 0; i < path.Length - 1; i++)
        {
            float distance = Vector3.Distance(path[i + 1], path[i]);
            Vector3 dir = path[i] - path[i + 1];

            Vector3 pos = path[i + 1];
            pos.y += BoxCollider.center.y;
            var hits = Physics.BoxCastAll(pos, boxColliderSize / 2, dir, Quaternion.identity, distance, 1 << 9);
            for (int j = 0; j < hits.Length; j++)
            {
                if (hits[j].collider != KingBrick.Collider && !hits[j].transform.gameObject.CompareTag("Wall"))
                {
                    result = false;
                }
            }
        }

        return result;
    }

    private void Update()
    {
        if (KingMoveBehaviour.IsMove) return;

        if (!_isCanJump) return;
        // Slerping offsets taken from a centre one unit below the midpoint bends the straight line
        // into an arc; the centre is added back afterwards.
        Vector3 centerPos = (_startJumpPosition + _targetJumpPosition) * 0.5F;
        centerPos -= new Vector3(0, 1, 0);
        Vector3 startRelCenter = _startJumpPosition - centerPos;
        Vector3 endRelCenter = _targetJumpPosition - centerPos;
        // Example: a 6-unit jump with _jumpSpeed 3 lasts 2 seconds, so after 0.5 seconds
        // fracComplete is 0.25, before _curve reshapes it.
        float fracComplete = (Time.time - _startTime) / (_jumpTimeLength / _jumpSpeed);
        Position = Vector3.Slerp(startRelCenter, endRelCenter, _curve.Evaluate(fracComplete));
        Position += centerPos;
        if (fracComplete >= _jumpDownOffset)
            KingBrickAnimator.IsJump = false;
        // Snaps to the exact target, because the curve and frame timing need not end precisely
        // there.
        if (fracComplete >= 1)
        {
            Position = _targetJumpPosition;
            IsMove = false;
            _isCanJump = false;
            Level.ShakeController.PlayBossShake();
            OnEnd.Invoke();
        }
    }

    #region Nested type: Path

    [Serializable]
    public class Path
    {
        public Vector3[] Points = new Vector3[0];
        public Vector3 EndPosition;
        public bool IsShow = true;
        public Color Color = Color.blue;

        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("IsShow", IsShow);
            jsonObject.AddField("Color", Welvalin.Shared.Scripts.Helpers.JsonHelper.ToJson(Color));
            jsonObject.AddField("EndPosition", Welvalin.Shared.Scripts.Helpers.JsonHelper.ToJson(EndPosition));
            var jsonArr = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < Points.Length; i++)
            {
                jsonArr.Add(Welvalin.Shared.Scripts.Helpers.JsonHelper.ToJson(Points[i]));
            }

            jsonObject.AddField("Points", jsonArr);
            return jsonObject;
        }
    }

    #endregion
}
