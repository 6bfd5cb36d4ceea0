// Stand-in for the Unity player loop: UnityEngine.Engine runs frames (Start, FixedUpdate, Update, coroutines,
// LateUpdate, end-of-frame destroys and scene loads) for the start program and tests; not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        public static bool QuitRequested { get; internal set; }
        /// <summary>When true, exceptions of game callbacks are rethrown instead of logged (Unity logs them).</summary>
        public static bool ThrowExceptions { get; set; }
        /// <summary>Raised first by Reset, so stand-ins can clear their static state.</summary>
        public static event Action Resetting;
        /// <summary>Raised once per frame after Update, before coroutines and LateUpdate (tween engines tick here).</summary>
        public static event Action Updating;
        /// <summary>Raised once per frame after LateUpdate.</summary>
        public static event Action LateUpdating;

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float time, rate; }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool creatingAsset;
        static int _suspend;
        static float _fixedAccumulator;
        static bool _quitHandled;

        public static void Reset(string persistentDataPath = null)
        {
            Resetting?.Invoke();
            foreach (var go in _objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            _objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroys.Clear();
            creatingAsset = false; _suspend = 0; _fixedAccumulator = 0f; _quitHandled = false;
            QuitRequested = false; ThrowExceptions = false;
            Time.Reset();
            Random.Reset();
            Application.Reset(persistentDataPath);
            PlayerPrefs.Load();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
        }

        public static void Frame()
        {
            Time.Advance();
            RunStarts();
            _fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                FixedStep();
            }
            foreach (var mb in _behaviours.ToArray())
                if (Live(mb)) Call(mb, "Update");
            RunInvokes();
            Guard(() => Updating?.Invoke());
            foreach (var c in _coroutines.ToArray())
                if (!c.done && IsReady(c)) Step(c);
            foreach (var mb in _behaviours.ToArray())
                if (Live(mb)) Call(mb, "LateUpdate");
            Guard(() => LateUpdating?.Invoke());
            foreach (var c in _coroutines.ToArray())
                if (!c.done && c.waitFor is WaitForEndOfFrame) Step(c);
            foreach (var d in _destroys.ToArray())
                if (d.time <= Time.time) { _destroys.Remove(d); if (!d.obj.destroyed) DestroyNow(d.obj); }
            SceneManagement.SceneManager.ProcessLoads();
            if (QuitRequested && !_quitHandled)
            {
                _quitHandled = true;
                foreach (var mb in _behaviours.ToArray()) if (!mb.destroyed) Call(mb, "OnApplicationQuit");
                PlayerPrefs.Save();
            }
        }

        /// <summary>Runs frames until Application.Quit is called or maxFrames have run; returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !QuitRequested) { Frame(); n++; }
            return n;
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); returns whether it came true.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        static bool Live(MonoBehaviour mb) => mb.started && !mb.destroyed && !mb.gameObject.isAsset && mb.isActiveAndEnabled;

        /// <summary>A new prefab asset (as a project's prefab would be): out of the scene, its components don't wake;
        /// Instantiate makes live copies. Children are made the same way and parented under it.</summary>
        public static GameObject NewPrefab(string name)
        {
            creatingAsset = true;
            try { return new GameObject(name); }
            finally { creatingAsset = false; }
        }

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in _behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.awakened || mb.gameObject.isAsset || !mb.isActiveAndEnabled) continue;
                    mb.started = any = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
                }
            }
        }

        /// <summary>
        /// This fixed step only runs FixedUpdate and WaitForFixedUpdate coroutines; it simulates no
        /// physics and sends no collision or trigger messages, unlike Unity's fixed step.
        /// </summary>
        static void FixedStep()
        {
            Time.inFixedStep = true;
            try
            {
                foreach (var mb in _behaviours.ToArray())
                    if (Live(mb)) Call(mb, "FixedUpdate");
                foreach (var c in _coroutines.ToArray())
                    if (!c.done && c.waitFor is WaitForFixedUpdate) Step(c);
            }
            finally { Time.inFixedStep = false; }
        }

        // ---- reflection and error reporting ----

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (_methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
            return _methods[key] = found;
        }

        internal static object Call(object target, string method)
        {
            var m = FindMethod(target.GetType(), method, 0);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(target, null));
            return result;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                var ex = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                if (ThrowExceptions) ExceptionDispatchInfo.Capture(ex).Throw();
                Debug.LogException(ex);
            }
        }

        // ---- objects ----

        internal static void Register(GameObject go) => _objects.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => _objects.Where(g => !g.destroyed && !g.isAsset).ToArray();

        internal static IEnumerable<Object> FindObjects(Type type, bool all = false)
        {
            foreach (var go in all ? _objects.Where(g => !g.destroyed).ToArray() : SceneObjects())
            {
                if (!all && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            // Unity throws MissingReferenceException when a destroyed GameObject is used; this
            // stub throws InvalidOperationException instead.
            if (go.destroyed) throw new InvalidOperationException("The GameObject has been destroyed.");
            if (_suspend == 0)
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in req.types)
                        if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transform)) return go.transform;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.gameObject = go;
                go.transform.MoveTo(t);
                go.components[go.components.IndexOf(go.transform)] = t;
                go.transform = t;
                return t;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
                if (_suspend == 0 && !go.isAsset)
                {
                    Placeholder.Wire(mb);
                    if (go.activeInHierarchy) Wake(mb);
                }
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awakened)
            {
                mb.awakened = true;
                Placeholder.Wire(mb);
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        static IEnumerable<GameObject> Descendants(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var d in Descendants(child.gameObject)) yield return d;
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject go) => Descendants(go).Select(g => (g, g.activeInHierarchy)).ToList();

        internal static void ApplyActiveChanges(List<(GameObject, bool)> before)
        {
            if (_suspend > 0) return;
            foreach (var (go, was) in before)
            {
                if (go.isAsset || go.destroyed || go.activeInHierarchy == was) continue;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (!was) { Wake(mb); continue; }
                    if (mb.awakened && mb.enabled) Call(mb, "OnDisable");
                    StopCoroutines(c => c.owner == mb);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => _destroys.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    var all = Descendants(go).ToList();
                    var active = all.ToDictionary(g => g, g => g.activeInHierarchy);
                    foreach (var g in all)
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                            if (active[g] && mb.awakened && mb.enabled && !mb.destroyed) Call(mb, "OnDisable");
                    foreach (var g in all)
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                            if (mb.awakened && !mb.destroyed) Call(mb, "OnDestroy");
                    foreach (var g in all)
                    {
                        foreach (var c in g.components) Forget(c);
                        g.destroyed = true;
                        _objects.Remove(g);
                    }
                    go.transform.Detach();
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour b && b.awakened)
                    {
                        if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                        Call(b, "OnDestroy");
                    }
                    Forget(comp);
                    comp.gameObject.components.Remove(comp);
                    break;
                default:
                    if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
                    obj.destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                _behaviours.Remove(mb);
                StopCoroutines(co => co.owner == mb);
                _invokes.RemoveAll(i => i.owner == mb);
            }
        }

        internal static void UnloadSceneObjects()
        {
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                if (!go.destroyed) DestroyNow(go);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? placement)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, parent, worldPositionStays, placement);
            if (original is Component comp)
            {
                var src = comp.gameObject;
                var copy = CloneHierarchy(src, parent, worldPositionStays, placement);
                return copy.components[src.components.IndexOf(comp)];
            }
            var clone = original.ShallowCopy();
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject) { Call(clone, "Awake"); Call(clone, "OnEnable"); }
            return clone;
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? placement)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            _suspend++;
            try
            {
                root = CopyObject(src, map);
                root.name = src.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from) Cloning.CopyFields(from, (Component)pair.Value, map);
                var t = root.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldPositionStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                }
                if (placement.HasValue) { t.position = placement.Value.position; t.rotation = placement.Value.rotation; }
            }
            finally { _suspend--; }
            foreach (var g in Descendants(root))
                if (g.activeInHierarchy)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.destroyed && !mb.awakened && g.activeInHierarchy) Wake(mb);
            return root;
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.transform.GetType()) { tag = src.tag, layer = src.layer };
            dst.SetActive(src.activeSelf);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = AddComponent(dst, c.GetType());
            foreach (var child in src.transform.children.ToArray())
                CopyObject(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        static bool IsReady(Coroutine c)
        {
            switch (c.waitFor)
            {
                case null: return c.waitFrame < Time.frameCount;
                case WaitForSeconds _: return c.waitFrame < Time.frameCount && Time.time >= c.resumeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return false;
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Finish(c);
                    Guard(() => ExceptionDispatchInfo.Capture(e).Throw());
                    return;
                }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                var current = top.Current;
                c.waitFrame = Time.frameCount;
                switch (current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds ws: c.waitFor = ws; c.resumeTime = Time.time + ws.seconds; return;
                    case Coroutine other when !other.done: c.waitFor = other; return;
                    case AsyncOperation _:
                    case WaitForEndOfFrame _:
                    case WaitForFixedUpdate _: c.waitFor = current; return;
                    default: c.waitFor = null; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            _coroutines.Remove(c);
            foreach (var waiting in _coroutines.ToArray())
                if (!waiting.done && waiting.waitFor == c) Step(waiting);
        }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            var stopped = _coroutines.Where(match).ToArray();
            foreach (var c in stopped) c.done = true;
            foreach (var c in stopped) { c.done = false; Finish(c); }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            _invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, rate = rate });

        static void RunInvokes()
        {
            foreach (var entry in _invokes.ToArray())
            {
                if (!_invokes.Contains(entry) || entry.time > Time.time) continue;
                if (entry.owner.destroyed) { _invokes.Remove(entry); continue; }
                if (entry.rate > 0f) entry.time += entry.rate;
                else _invokes.Remove(entry);
                var m = FindMethod(entry.owner.GetType(), entry.method, 0);
                if (m == null) Debug.LogError($"Trying to Invoke method: {entry.owner.GetType().Name}.{entry.method} couldn't be called.");
                else Guard(() => m.Invoke(entry.owner, null));
            }
        }
    }
}
