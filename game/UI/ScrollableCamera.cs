/*
 * Moves a camera across a plane, either by finger drags or toward a given target, easing toward a
 * target position each frame. Drags and MoveCameraToTarget only set _targetPosition. LateUpdate
 * smooths the transform toward it and calls StopScrolling once it is close; that fires the stored
 * finish callback and restores input if it was disabled. Every target is clamped to bounds blended
 * between two aspect-ratio presets, and positions are kept in PlayerPrefs under _savePositionKey
 * with _x, _y and _z suffixes.
 */
using System;
using Lean.Touch;
using Welvalin.App;
using UnityEngine;
using Camera = UnityEngine.Camera;

namespace Welvalin.UI
{
    public class ScrollableCamera : MonoBehaviour
    {
        private const string DisabledTag = "ScrollableCamera"; 
        
        [SerializeField]
        private string _savePositionKey;

        [SerializeField]
        private float _cameraMoveSpeed = 25f;

        [SerializeField]
        private float _sharpness = 5f;

        [SerializeField]
        private Vector3 _defaultPosition;

        //IPad rate 3/4
        [SerializeField, Header("Настройки для iPad 3:4")]
        private float _iPadResolutionRate;

        [SerializeField]
        private Vector2 _bottomLeftPositionIPad;

        [SerializeField]
        private Vector2 _topRightPositionIPad;

        //IPhoneX rate 9/19
        [SerializeField, Header("Настройки для iPhoneX 9:19")]
        private float _iphoneXResolutionRate;

        [SerializeField]
        private Vector2 _bottomLeftPositionIPhoneX;

        [SerializeField]
        private Vector2 _topRightPositionIPhoneX;
        
        private LeanFinger _draggingFinger = null;
        private Vector3 _targetPosition;
        private bool _isInputDisabled;
        private Action _onMovingFinished;

        public bool SkipMoveCameraToNextLevel { get; set; }
        /// <summary>
        /// True from StartScrolling until StopScrolling. While it is set, new drags are ignored and
        /// MoveCameraToTarget returns unless ignoreScrolling is passed.
        /// </summary>
        private bool IsScrolling { get; set; }


        private void LoadCameraPosition()
        {
            var x = PlayerPrefs.GetFloat(_savePositionKey +"_x", _defaultPosition.x);
            var y = PlayerPrefs.GetFloat(_savePositionKey +"_y", _defaultPosition.y);
            var z = PlayerPrefs.GetFloat(_savePositionKey +"_z", _defaultPosition.z);

            transform.position = new Vector3(x, y, z);
        }

        private void SaveCurrentCameraPosition(Vector3 pos)
        {
            if (_savePositionKey == null)
                return;

            PlayerPrefs.SetFloat(_savePositionKey + "_x", pos.x);
            PlayerPrefs.SetFloat(_savePositionKey + "_y", pos.y);
            PlayerPrefs.SetFloat(_savePositionKey + "_z", pos.z);
        }

#region Move by target

        public void MoveCameraToTarget(Transform targetTransform, Action callback = null, bool disableInput = false,
                                       Action onFinished = null, bool ignoreScrolling = false)
        {
            if (IsScrolling && !ignoreScrolling)
                return;

            _onMovingFinished = onFinished;

            StartScrolling(disableInput);

            // Determine the intersection point of a line going from the camera towards it's forward direction, and a plane at the point's Z position.
            Plane p = new Plane(transform.forward, transform.position);
            // The ray starts at the target and runs back against the main camera's forward
            // direction. Where it meets the plane through the camera is the camera position that
            // sees the target straight ahead.
            Ray r = new Ray(targetTransform.position, -Camera.main.transform.forward);
            p.Raycast(r, out var distance);

            // The clamped target is saved at once, before the camera has moved. callback runs
            // immediately, whereas onFinished waits for StopScrolling.
            _targetPosition = ClampPosition(r.GetPoint(distance));
            SaveCurrentCameraPosition(_targetPosition);
            callback?.Invoke();
        }

#endregion

        private void StartScrolling(bool disableInput = false)
        {
            IsScrolling = true;
            _draggingFinger = null;

            if (!disableInput)
                return;

            TouchInputSwitcher.DisableInput(DisabledTag, 10f);
            _isInputDisabled = true;
        }

        private void StopScrolling()
        {
            IsScrolling = false;
            _onMovingFinished?.Invoke();
            _onMovingFinished = null;

            if (!_isInputDisabled)
                return;

            TouchInputSwitcher.EnabledInput(DisabledTag);
            _isInputDisabled = false;
        }

        private void Start()
        {
            LoadCameraPosition();
            // Matching the target to the loaded position keeps LateUpdate from moving the camera
            // on the first frames.
            _targetPosition = transform.position;
        }

        private void OnEnable()
        {
            LeanTouch.OnFingerDown += FingerDown;
            LeanTouch.OnFingerUp += FingerUp;
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= FingerDown;
            LeanTouch.OnFingerUp -= FingerUp;
        }

        private void FingerDown(LeanFinger finger)
        {
            // Presses over UI, during an automatic move or while input is disabled never start a
            // drag.
            if (finger.IsOverGui || IsScrolling || TouchInputSwitcher.IsDisabled())
                return;

            _draggingFinger = finger;
        }

        private void FingerUp(LeanFinger finger)
        {
            if (finger == _draggingFinger)
                _draggingFinger = null;
        }

        protected void LateUpdate()
        {
            if (_draggingFinger != null)
            {
                // The finger's world-space movement at the near clip plane, scaled by
                // _cameraMoveSpeed, gives the shift for this frame.
                Vector3 newPosition = _draggingFinger.GetWorldDelta(Camera.main.nearClipPlane) * _cameraMoveSpeed;
                // Determine the intersection point of a line going from the camera towards it's forward direction, and a plane at the point's Z position.
                Plane p1 = new Plane(transform.forward, transform.position);
                // Subtracting the shift and casting back onto the camera's plane moves the camera
                // opposite to the finger. A drag to the right moves the target left, so the scene
                // follows the finger.
                Ray r1 = new Ray(Camera.main.transform.position - newPosition, -Camera.main.transform.forward);
                p1.Raycast(r1, out var distance);

                _targetPosition = ClampPosition(r1.GetPoint(distance));
                // When clamping leaves the target at the current position, e.g. a drag pushing
                // against the bounds, scrolling stops and this frame's easing is skipped.
                if (transform.position == _targetPosition)
                {
                    StopScrolling();
                    return;
                }
            }

            // Exponential easing keeps the speed independent of frame rate. With sharpness 5 and a
            // 0.02 s frame, exp(-0.1) is about 0.905, so the camera covers about 9.5% of the
            // remaining distance.
            float lerpingSpeed = Mathf.Exp(-_sharpness * Time.deltaTime);
            transform.position = Vector3.Lerp(_targetPosition, transform.position, lerpingSpeed);

            // Stops within 1 unit of the target, because the easing never lands exactly on it.
            if (IsCameraStopedScrolling(transform.position, _targetPosition) && IsScrolling)
                StopScrolling();
        }

#region Clamp

        private Vector3 ClampPosition(Vector3 pos)
        {
            // InverseTransformVector maps the position into the camera's rotated and scaled axes
            // without its translation. The x and y limits therefore apply along the camera's own
            // right and up directions, and z passes through unchanged.
            var localPosition = transform.InverseTransformVector(pos);
            
            var interpolatedPostion = new Vector3(InterpolateX(localPosition.x), InterpolateY(localPosition.y), localPosition.z);
            
            var newPosition = transform.TransformVector(interpolatedPostion);
            
            return newPosition;
        }
        
        private float InterpolateX(float x)
        {
            var rate = GetCurrentDeviceRate();
            // Each limit blends linearly between the presets: rate 0 gives the iPhoneX value and
            // rate 1 the iPad value. E.g. iPhoneX -10, iPad -6 and rate 0.32 give -8.72.
            var downLeftX = _bottomLeftPositionIPhoneX.x + rate * (_bottomLeftPositionIPad.x - _bottomLeftPositionIPhoneX.x);
            var topRightX = _topRightPositionIPhoneX.x + rate * (_topRightPositionIPad.x - _topRightPositionIPhoneX.x);

            return Mathf.Clamp(x, downLeftX, topRightX);
        }

        private float InterpolateY(float y)
        {
            var rate = GetCurrentDeviceRate();
            var downLeftY = _bottomLeftPositionIPhoneX.y + rate * (_bottomLeftPositionIPad.y - _bottomLeftPositionIPhoneX.y);
            var topRightY = _topRightPositionIPhoneX.y + rate * (_topRightPositionIPad.y - _topRightPositionIPhoneX.y);

            return Mathf.Clamp(y, downLeftY, topRightY);
        }

        private float GetCurrentDeviceRate()
        {
            var rate = (float)Screen.width / (float)Screen.height;
            // Normalises the screen aspect between the two preset ratios. With 9:19 and 3:4 (about
            // 0.474 and 0.75), a 1080 x 1920 screen (0.5625) gives about 0.32. The result is not
            // clamped, so other aspects extrapolate past the presets.
            return (rate - _iphoneXResolutionRate) / (_iPadResolutionRate - _iphoneXResolutionRate);
        }
        
#endregion

        private static bool IsCameraStopedScrolling(Vector3 a, Vector3 b)
        {
            return Vector3.SqrMagnitude(a - b) < 1f;
        }
    }
}
