/*
 * Plays one-shot comic-style overlay effects by type. Each public method starts a coroutine on
 * this manager, and the coroutine finds the matching entry among the serialized effects, waits the
 * given delay and then passes the callback to that effect's Show. Only ShowVictory can pass a
 * nonzero wait; the others pass zero.
 */
using System.Collections;
using System.Collections.Generic;
using Welvalin.Arkanoid.UI.ComixEffects.Effects;
using Welvalin.Arkanoid.UI.ComixEffects.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid.UI.ComixEffects
{
    public class ComixEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Effects are searched linearly by EffectType; if two entries share a type, the later one
        /// is used.
        /// </summary>
        [SerializeField] private AbstractComixEffect[] _effects;

        public void ShowExtraStep(System.Action callback = null)
        {
            StartCoroutine(ShowEffect(ComixEffectType.ExtraStep, 0, callback));
        }

        public void ShowStart(System.Action callback = null)
        {
            StartCoroutine(ShowEffect(ComixEffectType.Start, 0, callback));
        }

        public void ShowBallLost(System.Action callback = null)
        {
            StartCoroutine(ShowEffect(ComixEffectType.BallLost, 0, callback));
        }

        public void ShowLastBall(System.Action callback = null)
        {
            StartCoroutine(ShowEffect(ComixEffectType.LastBall, 0, callback));
        }

        public void ShowVictory(System.Action callback = null, float waitBeforeShow = 0)
        {
            StartCoroutine(ShowEffect(ComixEffectType.VictoryNormal, waitBeforeShow, callback));
        }

        private IEnumerator ShowEffect(ComixEffectType effectType, float waitBeforeShow, System.Action callback = null)
        {
            AbstractComixEffect effect = null;

            for (var i = 0; i < _effects.Length; i++)
            {
                if (_effects[i].EffectType == effectType)
                {
                    effect = _effects[i];
                }
            }

            // With no effect of the requested type the coroutine ends here, so the callback is
            // never invoked.
            if (effect == null)
            {
                yield break;
            }

            yield return new WaitForSeconds(waitBeforeShow);
            effect.Show(callback);
        }
    }
}
