/*
 * Slows game time briefly and eases it back, scaling Time.fixedDeltaTime by the same factor so
 * physics keeps stepping at the same real-time rate. Both public effects build a pair of DOTween
 * tweens or sequences, one per value, that run on unscaled time so the slowdown does not stretch
 * its own recovery. The pair is wrapped in an ITimeScaleTweener kept in a single static slot.
 * Starting a new effect kills the previous one, and Kill with a matching name ends the current one
 * early; killing completes the tweens, so the values jump to their end state.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace Welvalin.App
{
    public static class TimeScaleController
    {
        /// <summary>
        /// Only one effect is tracked at a time; its name lets a caller end just the effect it
        /// started.
        /// </summary>
        private static ITimeScaleTweener _inOutSequence;

        public static void TimeScalePauseAndOut(string name, float factor, float unpauseTime)
        {
            if (_inOutSequence != null && _inOutSequence.IsActive())
            {
                _inOutSequence.Kill();
            }

            // With factor 4 and time at 1, timeScale drops at once to 0.25; the kill above has
            // already completed any earlier effect, so the division starts from its end value
            // rather than from a half-eased one.
            Time.timeScale /= factor;

            // Ease.InExpo keeps time near the slowed value for most of unpauseTime and returns it
            // to 1 sharply at the end.
            var unpauseTimeTweener = DOTween
                .To(() => Time.timeScale, x => Time.timeScale = x, 1, unpauseTime).SetEase(Ease.InExpo)
                .SetUpdate(true);

            // Captured before dividing so the tween below returns fixedDeltaTime to the value it
            // had when the effect began.
            var initFixedDeltaTime = Time.fixedDeltaTime;
            Time.fixedDeltaTime /= factor;

            var unpauseFixedDeltatimeTweener = DOTween
                .To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, initFixedDeltaTime, unpauseTime)
                .SetEase(Ease.InExpo)
                .SetUpdate(true);

            var unpauseTweener = new UnpauseTweener();
            unpauseTweener.Activate(name, unpauseTimeTweener, unpauseFixedDeltatimeTweener);
            _inOutSequence = unpauseTweener;
        }

        public static void TimeScaleInOut(string name, float factor, float pauseTime, float unpauseTime)
        {
            if (_inOutSequence != null && _inOutSequence.IsActive())
            {
                _inOutSequence.Kill();
            }

            // The target Time.timeScale / factor is read when the sequence is built: from 1 with
            // factor 2 it eases to 0.5 over pauseTime, then back to 1 over unpauseTime.
            var sequence = DOTween.Sequence().SetUpdate(true);
            sequence.Append(DOTween
                .To(() => Time.timeScale, x => Time.timeScale = x, Time.timeScale / factor, pauseTime).SetEase(Ease.InExpo)
                .SetUpdate(true));
            sequence.Append(DOTween
                .To(() => Time.timeScale, x => Time.timeScale = x, 1, unpauseTime).SetEase(Ease.InExpo)
                .SetUpdate(true));

            var initFixedDeltaTime = Time.fixedDeltaTime;
            // Mirrors the timeScale sequence step for step, with the same durations and ease, so
            // the physics step stays proportional to game time throughout.
            var fixedDeltaTimeSequence = DOTween.Sequence().SetUpdate(true);
            fixedDeltaTimeSequence.Append(DOTween
                .To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, Time.fixedDeltaTime / factor, pauseTime)
                .SetEase(Ease.InExpo)
                .SetUpdate(true));
            fixedDeltaTimeSequence.Append(DOTween
                .To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, initFixedDeltaTime, unpauseTime)
                .SetEase(Ease.InExpo)
                .SetUpdate(true));

            var inOutSequence = new InOutSequence();
            inOutSequence.Activate(name, sequence, fixedDeltaTimeSequence);
            _inOutSequence = inOutSequence;
        }

        /// <summary>
        /// Does nothing once another effect has replaced the named one, so a caller cannot cut
        /// short a slowdown started by someone else.
        /// </summary>
        public static void Kill(string name)
        {
            if (_inOutSequence != null && _inOutSequence.Name == name)
            {
                _inOutSequence.Kill();
            }
        }

        private interface ITimeScaleTweener
        {
            string Name { get; }
            bool IsActive();
            void Kill();
        }

        private class UnpauseTweener : ITimeScaleTweener
        {
            private TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> _unpauseTime;
            private TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> _unpauseFixedDeltaTime;

            public string Name { get; private set; }

            public void Activate(string name, TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> unpauseTimeTweener,
                TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> unpauseFixedDeltatimeTweener)
            {
                if (IsActive())
                {
                    Kill();
                }

                Name = name;
                _unpauseTime = unpauseTimeTweener;
                _unpauseFixedDeltaTime = unpauseFixedDeltatimeTweener;
            }

            /// <summary>
            /// Reports whether tween references are held, not whether they are still playing; it
            /// stays true after the tweens finish, until Kill clears them.
            /// </summary>
            public bool IsActive()
            {
                return _unpauseTime != null || _unpauseFixedDeltaTime != null;
            }

            public void Kill()
            {
                if (_unpauseTime != null)
                {
                    // Passing true completes the tween before killing it, so the value snaps to
                    // its target.
                    _unpauseTime.Kill(true);
                    _unpauseTime = null;
                }

                if (_unpauseFixedDeltaTime != null)
                {
                    _unpauseFixedDeltaTime.Kill(true);
                    _unpauseFixedDeltaTime = null;
                }
            }
        }

        private class InOutSequence : ITimeScaleTweener
        {
            private Sequence _slowndownTimeSequence;
            private Sequence _slowdownFixedDeltatimeSequence;
            private string _name;

            public string Name { get { return _name; } }

            public void Activate(string name, Sequence slowndownTimeSequence, Sequence slowdownFixedDeltatimeSequence)
            {
                if (IsActive())
                {
                    Kill();
                }

                _name = name;
                _slowndownTimeSequence = slowndownTimeSequence;
                _slowdownFixedDeltatimeSequence = slowdownFixedDeltatimeSequence;
            }

            public bool IsActive()
            {
                return _slowndownTimeSequence != null || _slowdownFixedDeltatimeSequence != null;
            }

            public void Kill()
            {
                if (_slowndownTimeSequence != null)
                {
                    _slowndownTimeSequence.Kill(true);
                    _slowndownTimeSequence = null;
                }

                if (_slowdownFixedDeltatimeSequence != null)
                {
                    _slowdownFixedDeltatimeSequence.Kill(true);
                    _slowdownFixedDeltatimeSequence = null;
                }
            }
        }
    }
}
