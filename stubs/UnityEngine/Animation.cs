// Stand-in for UnityEngine's animation types (Animator, Animation, clips, controllers): there are no clips, so a
// transition completes at once; the parameters and states the game sets are kept so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        public float speed { get; set; } = 1f;
        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        /// <summary>The name of the state last played, null when none.</summary>
        public string StateName { get; private set; }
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
        /// <summary>A bool's value, or whether a trigger is set, as Unity reads both.</summary>
        public bool GetBool(string name) => _parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public int GetInteger(string name) => _parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => StateName = stateName;

        // Without clips every state has finished as soon as it is entered.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { shortNameHash = StateName == null ? 0 : StringToHash(StateName), normalizedTime = 1f };
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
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
        /// <summary>The clip last played, by name.</summary>
        public string PlayedClip { get; private set; }

        public AnimationState this[string name] => name != null && _states.TryGetValue(name, out var s) ? s : null;

        public AnimationClip GetClip(string name)
        {
            if (!_states.TryGetValue(name, out var s))
                _states[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
            return s.clip;
        }
        public bool Play() { if (clip == null) return false; PlayedClip = clip.name; return true; }
        public void CrossFade(string animation) => PlayedClip = animation;
    }
}
