// Stand-in for the Lean Touch plug-in (Lean.Touch): no device; a test puts fingers down, moves and lifts them, and the
// events reach the game while an enabled LeanTouch component exists, as they would from its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    /// <summary>
    /// Fingers never come from a touch screen: LeanTouch's static Down, Move and Up create, move
    /// and lift them and raise the events in call order. A finger lifted within TapThreshold
    /// seconds and less than SwipeThreshold pixels from its start also raises OnFingerTap.
    /// </summary>
    public class LeanFinger
    {
        public const float TapThreshold = 0.2f;
        public const float SwipeThreshold = 50f;

        public int Index;
        public float StartTime;
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;
        public bool IsOverGui;

        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;
        public float Age => Time.unscaledTime - StartTime;

        public Ray GetRay(Camera camera = null)
        {
            camera = camera != null ? camera : Camera.main;
            return camera.ScreenPointToRay(ScreenPosition);
        }

        public Vector3 GetWorldDelta(float distance, Camera camera = null)
        {
            camera = camera != null ? camera : Camera.main;
            return camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance)) -
                   camera.ScreenToWorldPoint(new Vector3(LastScreenPosition.x, LastScreenPosition.y, distance));
        }
    }

    public class LeanTouch : MonoBehaviour
    {
        public static readonly List<LeanTouch> Instances = new List<LeanTouch>();
        public static readonly List<LeanFinger> Fingers = new List<LeanFinger>();
        static int _nextIndex;

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;

        static LeanTouch()
        {
            Engine.Resetting += () =>
            {
                Instances.Clear();
                Fingers.Clear();
                _nextIndex = 0;
                OnFingerDown = OnFingerSet = OnFingerUp = OnFingerTap = null;
            };
        }

        public static LeanTouch Instance => Instances.Count > 0 ? Instances[0] : null;

        static bool Listening => Instance != null;

        protected virtual void OnEnable() => Instances.Add(this);

        protected virtual void OnDisable() => Instances.Remove(this);

        public static LeanFinger Down(Vector2 screenPosition, bool isOverGui = false)
        {
            // With no enabled LeanTouch, Down returns null, and Up's null check then makes Tap do
            // nothing.
            if (!Listening) return null;
            var finger = new LeanFinger
            {
                Index = _nextIndex++, StartTime = Time.unscaledTime, StartScreenPosition = screenPosition,
                LastScreenPosition = screenPosition, ScreenPosition = screenPosition, IsOverGui = isOverGui
            };
            Fingers.Add(finger);
            OnFingerDown?.Invoke(finger);
            OnFingerSet?.Invoke(finger);
            return finger;
        }

        public static void Move(LeanFinger finger, Vector2 screenPosition)
        {
            if (!Listening || finger == null || !Fingers.Contains(finger)) return;
            finger.LastScreenPosition = finger.ScreenPosition;
            finger.ScreenPosition = screenPosition;
            OnFingerSet?.Invoke(finger);
        }

        public static void Up(LeanFinger finger)
        {
            if (!Listening || finger == null || !Fingers.Remove(finger)) return;
            finger.LastScreenPosition = finger.ScreenPosition;
            OnFingerUp?.Invoke(finger);
            if (finger.Age <= LeanFinger.TapThreshold &&
                Vector2.Distance(finger.StartScreenPosition, finger.ScreenPosition) < LeanFinger.SwipeThreshold)
                OnFingerTap?.Invoke(finger);
        }

        public static void Tap(Vector2 screenPosition, bool isOverGui = false) => Up(Down(screenPosition, isOverGui));
    }
}
