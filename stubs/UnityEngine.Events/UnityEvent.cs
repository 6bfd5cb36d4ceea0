// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that keep their runtime listeners
// (readable through Listeners) and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        readonly List<TAction> _listeners = new List<TAction>();
        /// <summary>The runtime listeners, in the order they were added.</summary>
        public IReadOnlyList<TAction> Listeners => _listeners;
        public void AddListener(TAction call) => _listeners.Add(call);
        public void RemoveListener(TAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        protected TAction[] Snapshot() => _listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in Snapshot()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Snapshot()) l(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in Snapshot()) l(arg0, arg1); }
    }
}
