/*
 * Base for comic overlay effects. Show activates the object, fires the animator's Open trigger,
 * then after the serialized delay runs the callback and hides the object again.
 */
using System.Collections;
using Welvalin.Arkanoid.UI.ComixEffects.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public abstract class AbstractComixEffect : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private float _delay;
        private System.Action _callback;

        public abstract ComixEffectType EffectType { get; }
        
        private static readonly int AnimatorOpenTrigger = Animator.StringToHash("Open");

        public virtual void Show(System.Action callback = null)
        {
            // A second Show before closing replaces this callback, and the earlier Close coroutine
            // then fires it and hides the object early.
            _callback = callback;

            gameObject.SetActive(true);
            _animator.SetTrigger(AnimatorOpenTrigger);


            StartCoroutine(Close());
        }

        private IEnumerator Close()
        {
            yield return new WaitForSeconds(_delay);

            if (_callback != null)
            {
                _callback();
            }

            gameObject.SetActive(false);
        }
    }
}
