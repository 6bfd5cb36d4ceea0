// Stand-in for DOTween's shortcut extensions on Transform, Camera and Component (DG.Tweening.ShortcutExtensions).
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => start = target.position,
                p => target.position = Snap(Vector3.LerpUnclamped(start, endValue, p), snapping));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var start = 0f;
            return DOTween.Create<Vector3, Vector3, VectorOptions>(target, duration, () => start = target.position.x, p =>
            {
                var position = target.position;
                position.x = Mathf.LerpUnclamped(start, endValue, p);
                target.position = Snap(position, snapping);
            });
        }

        public static TweenerCore<Quaternion, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            var delta = Vector3.zero;
            return DOTween.Create<Quaternion, Vector3, VectorOptions>(target, duration, () =>
            {
                start = target.localEulerAngles;
                delta = new Vector3(ShortestAngle(start.x, endValue.x), ShortestAngle(start.y, endValue.y), ShortestAngle(start.z, endValue.z));
            }, p => target.localEulerAngles = start + delta * p);
        }

        public static TweenerCore<Vector3, Vector3[], PathOptions> DOPath(this Transform target, Vector3[] path, float duration)
        {
            var points = new List<Vector3>();
            var lengths = new List<float>();
            var tween = DOTween.Create<Vector3, Vector3[], PathOptions>(target, duration, null, null);
            tween.startup = () =>
            {
                points.Add(target.position);
                points.AddRange(path);
                if (tween.plugOptions.isClosedPath) points.Add(target.position);
                var total = 0f;
                lengths.Add(0);
                for (var index = 1; index < points.Count; index++)
                {
                    total += Vector3.Distance(points[index - 1], points[index]);
                    lengths.Add(total);
                }
            };
            tween.apply = p =>
            {
                var total = lengths[lengths.Count - 1];
                var distance = Mathf.Clamp01(p) * total;
                for (var index = 1; index < points.Count; index++)
                {
                    if (distance > lengths[index] && index < points.Count - 1) continue;
                    var segment = lengths[index] - lengths[index - 1];
                    var t = segment > 0 ? (distance - lengths[index - 1]) / segment : 1;
                    target.position = Vector3.LerpUnclamped(points[index - 1], points[index], t);
                    return;
                }
            };
            return tween;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, target.transform, duration, strength, vibrato, randomness, fadeOut);
        }

        static Tweener Shake(object target, Transform transform, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            var start = Vector3.zero;
            // Shake directions come from a new System.Random on each call, while DOTween draws
            // from UnityEngine.Random, so UnityEngine.Random.InitState does not make the shake
            // repeat here.
            var random = new System.Random();
            var directions = new Vector3[System.Math.Max(1, vibrato)];
            return DOTween.Create<Vector3, Vector3[], VectorOptions>(target, duration, () =>
            {
                start = transform.localPosition;
                var previous = Vector3.zero;
                for (var index = 0; index < directions.Length; index++)
                {
                    var angle = (float)(random.NextDouble() * 2 - 1) * randomness * Mathf.Deg2Rad;
                    var baseAngle = Mathf.Atan2(-previous.y, -previous.x) + angle;
                    directions[index] = new Vector3(Mathf.Cos(baseAngle), Mathf.Sin(baseAngle), 0);
                    previous = directions[index];
                }
            }, p =>
            {
                if (p >= 1 || p <= 0)
                {
                    transform.localPosition = start;
                    return;
                }
                var index = Mathf.Min((int)(p * directions.Length), directions.Length - 1);
                var amplitude = strength * (fadeOut ? 1 - p : 1);
                transform.localPosition = start + directions[index] * amplitude;
            });
        }

        static float ShortestAngle(float from, float to)
        {
            var delta = (to - from) % 360f;
            if (delta > 180f) delta -= 360f;
            if (delta < -180f) delta += 360f;
            return delta;
        }

        static Vector3 Snap(Vector3 value, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z)) : value;
        }
    }
}
