// Stand-in for DOTween (DG.Tweening): tweens and sequences run on UnityEngine.Engine's frame loop, ease, loop and fire their callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public TPlugOptions plugOptions;
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct PathOptions { public bool isClosedPath; }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only a handful of DOTween's eases exist here, and their numeric values do not match those in
    /// DOTween's own Ease enum.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InExpo, OutExpo, InOutExpo, OutBack, OutElastic }

    public abstract class Tween
    {
        internal object target;
        internal bool isIndependentUpdate, nested;
        internal float delay, duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onUpdate, onStepComplete, onKill;
        internal bool active = true, isPlaying = true, isBackwards, isComplete, started;
        internal float delayElapsed, position;
        internal int completedLoops;

        internal float FullDuration => delay + (loops < 0 ? float.PositiveInfinity : duration * loops);

        internal abstract void Startup();
        internal abstract void Goto(float loopPosition);

        internal void Step(float dt)
        {
            if (!active || !isPlaying) return;
            if (target is UnityEngine.Object unityObject && unityObject == null)
            {
                DoKill();
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            position += dt;
            while (active && isPlaying)
            {
                if (position < duration)
                {
                    Goto(position);
                    onUpdate?.Invoke();
                    return;
                }
                position = duration > 0 ? position - duration : 0;
                completedLoops++;
                Goto(duration);
                onUpdate?.Invoke();
                if (!active) return;
                onStepComplete?.Invoke();
                if (!active) return;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Finish();
                    return;
                }
                if (duration <= 0) return;
            }
        }

        internal void Complete()
        {
            if (!active || loops < 0) return;
            delayElapsed = delay;
            if (!started)
            {
                started = true;
                Startup();
            }
            position = duration;
            completedLoops = loops;
            Goto(duration);
            onUpdate?.Invoke();
            if (active) onStepComplete?.Invoke();
            if (active) Finish();
        }

        void Finish()
        {
            isComplete = true;
            isPlaying = false;
            onComplete?.Invoke();
            DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        internal void Reposition(bool includeDelay)
        {
            position = 0;
            completedLoops = 0;
            isComplete = false;
            isBackwards = false;
            delayElapsed = includeDelay ? 0 : delay;
            if (started) Goto(0);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InExpo:
                    return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
                case Ease.OutExpo:
                    return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5f ? 0.5f * Mathf.Pow(2, 20 * t - 10) : 0.5f * (2 - Mathf.Pow(2, -20 * t + 10));
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutElastic:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    const float period = 0.3f;
                    return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - period / 4) * (2 * Mathf.PI) / period) + 1;
                default:
                    return -t * (t - 2);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal override void Startup() => startup?.Invoke();

        internal override void Goto(float loopPosition)
        {
            var p = duration > 0 ? Mathf.Clamp01(loopPosition / duration) : 1;
            if (isBackwards) p = 1 - p;
            apply?.Invoke(Evaluate(ease, p));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal Tween tween;
            internal float start, elapsed;
        }

        readonly List<Item> _items = new List<Item>();

        internal Sequence() { ease = Ease.Linear; }

        internal void AppendTween(Tween tween)
        {
            tween.nested = true;
            DOTween.Remove(tween);
            _items.Add(new Item { tween = tween, start = duration });
            duration += tween.FullDuration;
        }

        internal override void Startup() { }

        internal override void Goto(float loopPosition)
        {
            if (isBackwards) loopPosition = duration - loopPosition;
            foreach (var item in _items)
            {
                var local = loopPosition - item.start;
                // Children only ever move forward here, so once a child has reached a position, a
                // Flip, Rewind or Restart of the sequence does not move it back; DOTween plays a
                // sequence's children backwards or resets them.
                if (local <= item.elapsed) continue;
                var step = local - item.elapsed;
                item.elapsed = local;
                item.tween.Step(step);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> Active = new List<Tween>();

        static DOTween()
        {
            Engine.Updating += Update;
            Engine.Resetting += Active.Clear;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            Active.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) => Active.Remove(tween);

        static void Update()
        {
            foreach (var tween in Active.ToArray())
            {
                if (tween.active) Engine.Guard(() => tween.Step(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime));
            }
        }

        internal static TweenerCore<T1, T2, TOptions> Create<T1, T2, TOptions>(object target, float duration, Action startup, Action<float> apply)
            where TOptions : struct
        {
            var tween = new TweenerCore<T1, T2, TOptions> { target = target, duration = duration, startup = startup, apply = apply };
            return Add(tween);
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var start = 0f;
            return Create<float, float, FloatOptions>(null, duration, () => start = getter(),
                p => setter(Mathf.LerpUnclamped(start, endValue, p)));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return Create<Vector3, Vector3, VectorOptions>(null, duration, () => start = getter(),
                p => setter(Vector3.LerpUnclamped(start, endValue, p)));
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static bool IsTweening(object target)
        {
            return Active.Exists(t => t.active && Equals(t.target, target));
        }

        public static List<Tween> TweensByTarget(object target)
        {
            var found = Active.FindAll(t => t.active && Equals(t.target, target));
            return found.Count > 0 ? found : null;
        }

        internal static int Kill(object target, bool complete)
        {
            var found = Active.FindAll(t => t.active && Equals(t.target, target));
            foreach (var tween in found) tween.Kill(complete);
            return found.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && t != null && s.active) s.AppendTween(t);
            return s;
        }

        public static TweenerCore<Vector3, Vector3[], PathOptions> SetOptions(this TweenerCore<Vector3, Vector3[], PathOptions> t, bool closePath)
        {
            // The flag is only stored here and no tween reads it, whereas DOTween uses it to join
            // a path's last point back to its first.
            if (t != null) t.plugOptions.isClosedPath = closePath;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Complete();
            t.DoKill();
        }

        public static void Complete(this Tween t)
        {
            if (t != null) t.Complete();
        }

        public static void Pause(this Tween t) { if (t != null && t.active) t.isPlaying = false; }
        public static void Play(this Tween t) { if (t != null && t.active) t.isPlaying = true; }
        public static void TogglePause(this Tween t) { if (t != null && t.active) t.isPlaying = !t.isPlaying; }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active) return;
            t.Reposition(includeDelay);
            t.isPlaying = true;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active) return;
            t.Reposition(includeDelay);
            t.isPlaying = false;
        }

        public static void Flip(this Tween t)
        {
            if (t == null || !t.active) return;
            t.isBackwards = !t.isBackwards;
            t.position = Math.Max(0, t.duration - t.position);
        }
    }
}
