/*
 * Gives static code a hidden, persistent host for starting coroutines without its own
 * MonoBehaviour. Run starts any enumerator, while RunWithDelay and RunNextFrame first wrap an
 * action in a small coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Welvalin.Managers
{
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager _instance;

        public static CoroutineManager Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                
                // Created on first access; HideAndDontSave keeps the object out of the hierarchy
                // and out of saved scenes.
                var obj = new GameObject("[CoroutineManager]");
                obj.hideFlags |= HideFlags.HideAndDontSave;
                _instance = obj.AddComponent<CoroutineManager>();

                // DontDestroyOnLoad is called only in play mode, where scene loads happen.
                if (Application.isPlaying)
                {
                    DontDestroyOnLoad(obj);
                }
                return _instance;
            }
        }

        public static Coroutine Run(IEnumerator coroutine)
        {
            return Instance.StartCoroutine(coroutine);
        }

        public static Coroutine RunWithDelay(Action action, float delay)
        {
            return Run(Generate(action, delay));
        }
        
        public static Coroutine RunNextFrame(Action action)
        {
            return Run(InvokeNextFrame(action));
        }

        private static IEnumerator InvokeNextFrame(Action action)
        {
            // This waits for the next fixed (physics) step, which is not always the next rendered
            // frame.
            yield return new WaitForFixedUpdate();
            action.Invoke();
        }
        
        private static IEnumerator Generate(Action action, float delay)
        {
            // With zero or negative delay nothing is yielded, so the action runs synchronously
            // inside StartCoroutine, before RunWithDelay returns.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            
            action.Invoke();
        }
    }
}
