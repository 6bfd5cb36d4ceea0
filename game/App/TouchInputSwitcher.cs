/*
 * Blocks Lean Touch input while any named tag holds it, deactivating the LeanTouch object when the
 * first tag arrives and reactivating it when the last tag is released. Each tag carries a
 * countdown that Update decrements, releasing the tag once it goes below zero; a null countdown
 * never expires on its own. Separately, a safety timer re-enables input and throws if the tags
 * stay unchanged too long, unless debug blocking is on. The state is static, but timers only
 * advance while an instance of this component is updating.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Touch;

namespace Welvalin.App
{
    using System;
    using UnityEngine;

    public class TouchInputSwitcher : MonoBehaviour
    {
        const float MaxDisabledTime = 10f;
        const string DebugInputTag = "Debug";
        /// <summary>
        /// Maps each tag to its remaining seconds; timers use Time.deltaTime, so they run slower
        /// while game time is scaled down.
        /// </summary>
        private static readonly Dictionary<string, float?> DisabledTags = new Dictionary<string, float?>();
        private static LeanTouch _disabledInstance;
        private static float _disabledSafeTimer;
        private static bool _disabledForDebug;

        public static void DisableInput(string disableTag, float? seconds = MaxDisabledTime)
        {
            if (DisabledTags.Count == 0)
            {
                _disabledInstance = LeanTouch.Instance;
                LeanTouch.Fingers.Clear();
                _disabledInstance.gameObject.SetActive(false);
            }

            if (!DisabledTags.ContainsKey(disableTag))
            {
                DisabledTags.Add(disableTag, seconds);
            }
            else
            {
                // Disabling an existing tag again replaces its countdown rather than adding to it.
                DisabledTags[disableTag] = seconds;
            }

            _disabledSafeTimer = 0;
        }

        public static void EnabledInput(string disableTag)
        {
            if (!DisabledTags.ContainsKey(disableTag))
            {
                Debug.LogFormat("Tag '{0}' already enabled.", disableTag);
                return;
            }

            DisabledTags.Remove(disableTag);
            _disabledSafeTimer = 0;

            if (DisabledTags.Count == 0 && _disabledInstance != null)
            {
                EnableLeanTouchObject();
            }
        }

        static void EnableLeanTouchObject()
        {
            DisabledTags.Clear();
            if (_disabledInstance != null)
            {
                _disabledInstance.gameObject.SetActive(true);
                _disabledInstance = null;
            }
        }

        void UpdateTimers()
        {
            // Keys are copied because EnabledInput removes entries while the loop runs.
            var keys = DisabledTags.Keys.ToArray();
            for (var i = 0; i < keys.Length; i++)
            {
                // For a null countdown the subtraction stays null, and the comparison below is
                // false.
                DisabledTags[keys[i]] -= Time.deltaTime;
                if (DisabledTags[keys[i]] < 0)
                {
                    EnabledInput(keys[i]);
                }
            }
        }

        void CheckAllowedDisableLength()
        {
            if (DisabledTags.Count == 0)
                return;

            _disabledSafeTimer += Time.deltaTime;
            // Measures time since the last disable or enable call, not per tag: a single 30-second
            // tag trips this after 10 seconds.
            if (_disabledSafeTimer > MaxDisabledTime && !_disabledForDebug)
            {
                Debug.LogError("Touch input is disabled too long: " + DisabledTags.First().Key);
                EnableLeanTouchObject();
                throw new Exception();
            }
        }

        void Update()
        {
            CheckAllowedDisableLength();
            UpdateTimers();
        }

        public static bool IsDisabled()
        {
            return DisabledTags.Count > 0;
        }

        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        public static void DisableInputForDebug()
        {
            if (_disabledForDebug && DisabledTags.ContainsKey(DebugInputTag))
                return;

            _disabledForDebug = true;
            DisableInput(DebugInputTag, MaxDisabledTime);
        }

        public static void EnableInputForDebug()
        {
            if (!_disabledForDebug)
                return;

            _disabledForDebug = false;
            EnabledInput(DebugInputTag);
        }
    }
}
