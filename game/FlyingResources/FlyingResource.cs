/*
 * Animates a reward icon along one or two cubic Bézier legs, driven frame by frame from Update. A
 * caller first calls an Init overload to set the sprite, the completion callback and the flight
 * parameters, then a Move overload to start. Move fixes the start point, and RecalculateTarget
 * picks random control points and the leg duration. Update runs one shared timer through the first
 * leg, an optional pause and the last leg. On arrival it plays the FMOD sound and runs Splash,
 * which fires the callback and then OnMoveEnd.
 */
using System;
using FMODUnity;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Welvalin.FlyingResources
{
    public class FlyingResource : MonoBehaviour
    {
        [SerializeField] private Image _image;

        /// <summary>
        /// _isDelay is checked before _isMove in Update, so a pause freezes the icon even while
        /// _isMove is still true.
        /// </summary>
        private bool _isMove;
        private bool _isDelay;
        /// <summary>
        /// When true, the current leg runs at linear speed and ends early within the _smooth
        /// window. When false, the leg is eased by _speedCurve and must run to its full duration.
        /// </summary>
        private bool _isFirstMove;

        private float _min1;
        private float _max1;
        private float _min2;
        private float _max2;
        private float _delayTime;
        private float _firstTime;
        private float _secondTime;
        private AnimationCurve _speedCurve;
        private float _smooth;

        /// <summary>
        /// _time and _targetTime are reused for the first leg, the pause and the last leg; each
        /// phase change resets _time to 0.
        /// </summary>
        private float _targetTime;
        private float _time;
        private Vector3 _startPosition;

        private Vector3 _p1Position;
        private Vector3 _p2Position;
        private Vector3 _target;
        private Vector3 _targetPosition1;
        private Vector3 _targetPosition2;

        private Transform _transform;
        private RectTransform _rectTransform;
        public QAction<FlyingResource> OnMoveEnd = new QAction<FlyingResource>();
        private Action _callback = () => { };

        public string SoundEvent { private get; set; }
        
        /// <summary>
        /// Lazily caches the component on first access so later frames skip the lookup.
        /// </summary>
        public Transform Transform => _transform ?? (_transform = transform);
        public RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());
        private Vector3 Position { get => Transform.position; set => Transform.position = value; }

        /// <summary>
        /// Setter only; it toggles the whole GameObject, so Update stops running while the icon is
        /// inactive.
        /// </summary>
        public bool IsActive
        {
            set => gameObject.SetActive(value);
        }

        public void Init(ResourceType resourceCategory, Action callback, FlyingResourcesManager.ResourceSpownParametersContainer parameters)
        {
            _callback = callback;
            _image.sprite = SpriteManager.Instance.LoadSprite(resourceCategory);

            _min1 = parameters.Min1;
            _max1 = parameters.Max1;
            _min2 = parameters.Min2;
            _max2 = parameters.Max2;
            _delayTime = parameters.DelayTime;
            _firstTime = parameters.FirstTime;
            _secondTime = parameters.SecondTime;
            _speedCurve = parameters.SpeedCurve;
            _smooth = parameters.Smooth;

            // Clears any rotation left on the icon.
            RectTransform.localEulerAngles = Vector3.zero;
            _time = 0;
            _isDelay = false;
            _isFirstMove = false;
            _isMove = false;
        }

        public void Init(SpellCategory spellCategory, Action callback, FlyingResourcesManager.ResourceSpownParametersContainer parameters)
        {
            _callback = callback;
            _image.sprite = SpriteManager.Instance.LoadSprite(spellCategory);

            _min1 = parameters.Min1;
            _max1 = parameters.Max1;
            _min2 = parameters.Min2;
            _max2 = parameters.Max2;
            _delayTime = parameters.DelayTime;
            _firstTime = parameters.FirstTime;
            _secondTime = parameters.SecondTime;
            _speedCurve = parameters.SpeedCurve;
            _smooth = parameters.Smooth;

            RectTransform.localEulerAngles = Vector3.zero;
        }

        public void Move(Vector3 target1, Vector3 target2)
        {
            _isFirstMove = true;
            _startPosition = Position;
            _targetPosition1 = target1;
            // Target z is forced to the start z, so the whole path stays in the icon's plane.
            _targetPosition1.z = _startPosition.z;
            _targetPosition2 = target2;
            _targetPosition2.z = _startPosition.z;
            RecalculateTarget(_targetPosition1, true);
        }

        /// <summary>
        /// Makes a single leg: it uses the first-leg random range and _firstTime, but because
        /// _isFirstMove is false it is eased by _speedCurve and ends exactly at the target.
        /// </summary>
        public void Move(Vector3 target)
        {
            _isFirstMove = false;
            _startPosition = Position;
            _targetPosition1 = target;
            _targetPosition1.z = _startPosition.z;
            // Makes the leg end at this target.
            _targetPosition2 = _targetPosition1;
            RecalculateTarget(_targetPosition1, true);
        }

        private void RecalculateTarget(Vector3 target, bool firstPoint)
        {
            float randomMin = firstPoint ? _min1 : _min2;
            float randomMax = firstPoint ? _max1 : _max2;

            _time = 0;
            _isMove = true;
            // Starts from the current position rather than the previous target, so a leg cut short
            // by _smooth does not jump.
            _startPosition = Position;

            _p1Position = new Vector3
            (
                _startPosition.x + Random.Range(randomMin, randomMax),
                _startPosition.y + Random.Range(randomMin, randomMax),
                _startPosition.z
            );

            _target = target;

            // On later legs the second control point keeps the target's y and is offset only in x.
            _p2Position = new Vector3
            (
                _target.x + Random.Range(randomMin, randomMax),
                firstPoint ? _target.y + Random.Range(randomMin, randomMax) : _target.y,
                _startPosition.z
            );


            _p2Position = new Vector3
            (
                _target.x + Random.Range(randomMin, randomMax),
                firstPoint ? _target.y + Random.Range(randomMin, randomMax) : _target.y,
                _startPosition.z
            );

            _targetTime = firstPoint ? _firstTime : _secondTime;
        }

        private void Update()
        {
            if (_isDelay)
            {
                _time += Time.deltaTime;
                if (_time >= _targetTime)
                {
                    _isDelay = false;
                    _isFirstMove = false;
                    RecalculateTarget(_targetPosition2, false);
                    _time = 0;
                    _targetTime = _secondTime;
                }
            }
            else if (_isMove)
            {
                // For example, with _targetTime 0.5 and _time 0.25, t is 0.5.
                var t = _time / _targetTime;
                var value = !_isFirstMove ? _speedCurve.Evaluate(t) : t;
                Position = CalculateBezierPoint(value, _startPosition, _p1Position, _p2Position, _target);
                _time += Time.deltaTime;
                // With _targetTime 0.6 and _smooth 0.05, the first leg hands over once _time
                // reaches 0.55. At that point the icon is slightly short of the first target.
                if (_isFirstMove && _time >= _targetTime - _smooth)
                {
                    _isFirstMove = false;
                    if (_delayTime <= 0f)
                    {
                        _targetTime = _secondTime;
                        _isDelay = false;
                        _time = 0;
                        RecalculateTarget(_targetPosition2, false);
                    }
                    else
                    {
                        _targetTime = _delayTime;
                        _isDelay = true;
                        _time = 0;
                    }
                }
                else if (_time >= _targetTime)
                {
                    // An empty or null event name means a silent arrival.
                    if (!string.IsNullOrEmpty(SoundEvent))
                    {
                        RuntimeManager.PlayOneShot(SoundEvent);
                    }

                    _isMove = false;
                    Splash();
                }
            }
        }

        /// <summary>
        /// Standard cubic Bézier. At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125, so the
        /// point is pulled toward both control points.
        /// </summary>
        private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            var u = 1 - t;
            var tt = t * t;
            var uu = u * u;
            var uuu = uu * u;
            var ttt = tt * t;
            var p = uuu * p0;
            p += 3 * uu * t * p1;
            p += 3 * u * tt * p2;
            p += ttt * p3;
            return p;
        }

        private void Splash()
        {
            // The caller's callback runs before OnMoveEnd listeners receive this icon.
            _callback.Invoke();
            OnMoveEnd.Invoke(this);
        }
    }
}
