// Stand-in for UnityEngine's animation types (Animator, Animation, clips, controllers): clips are blank (no clips unless
// the scene gives a controller some), so a transition completes at once; the parameters and states the game sets are kept
// so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        /// <summary>Not a Unity API: the state machine's looping states as the scene gives them, each the clip that
        /// plays while its bool parameter is true (a triggered state's blank clip ends at once).</summary>
        public Dictionary<string, AnimationClip> clipWhileTrue { get; } = new Dictionary<string, AnimationClip>();
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        public float speed { get; set; } = 1f;
        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        /// <summary>The triggers set, in order (a trigger reset later stays listed).</summary>
        public List<string> TriggersSet { get; } = new List<string>();

        // A stable hash (FNV-1a), remembered so names can be read back.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (var c in name ?? "") { h ^= c; h *= 16777619; }
                var hash = (int)h;
                lock (_names) _names[hash] = name;
                return hash;
            }
        }

        static string NameOf(int hash) { lock (_names) return _names.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { _parameters[id] = true; TriggersSet.Add(NameOf(id)); }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _parameters[id] = false;
        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => _parameters[id] = value;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            foreach (var state in runtimeAnimatorController?.clipWhileTrue ?? new Dictionary<string, AnimationClip>())
                if (_parameters.TryGetValue(StringToHash(state.Key), out var on) && on is true) return new[] { new AnimatorClipInfo { clip = state.Value } };
            return new AnimatorClipInfo[0];
        }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
    }

    // Legacy animation: clips asked for by name that the art doesn't hold are blank (zero-length) clips.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }

        public AnimationState this[string name] => name != null && _states.TryGetValue(name, out var s) ? s : null;

        public AnimationClip GetClip(string name)
        {
            if (!_states.TryGetValue(name, out var s))
                _states[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
            return s.clip;
        }
        public bool Play() => clip != null;
        public void CrossFade(string animation) { }
    }
}
