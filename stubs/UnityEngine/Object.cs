// Stand-in for UnityEngine's object model (Object, Component, Behaviour, MonoBehaviour, GameObject, Transform):
// a plain runtime without rendering, driven by UnityEngine.Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Each object here takes the next positive ID from one shared counter, while Unity gives
        /// objects created at runtime negative IDs.
        /// </summary>
        static int _nextId;
        int _id = ++_nextId;
        string _name = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value ?? "";
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => _id;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object obj) => !IsNull(obj);
        public static bool operator ==(Object a, Object b) => IsNull(a) && IsNull(b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;
        /// <summary>
        /// Only the name is returned here, while Unity's ToString adds the type in parentheses, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (go != null) go.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, (position, rotation));
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type).ToArray();

        internal Object ShallowCopy() { var copy = (Object)MemberwiseClone(); copy.destroyed = false; copy._id = ++_nextId; return copy; }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override string GetName() => gameObject != null ? gameObject.name : base.GetName();
        internal override void SetName(string value) { if (gameObject != null) gameObject.name = value; else base.SetName(value); }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awakened)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            return m == null ? null : Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(c => c.owner == this);
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeTime;
        internal int waitFrame;
        internal bool done;
        internal Coroutine() { }
    }
    public class YieldInstruction { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad, isAsset;
        internal string sceneName;
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.creatingAsset;
            sceneName = SceneManagement.SceneManager.GetActiveScene().name;
            var t = components?.FirstOrDefault(c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            transform = (Transform)Activator.CreateInstance(t, true);
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.Register(this);
            if (components != null)
                foreach (var c in components)
                    if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// In this stub a scene's buildIndex is always -1 and isLoaded is always true. Unity
        /// reports the scene's index in the build settings and gives -1 only for scenes outside the
        /// build, such as DontDestroyOnLoad.
        /// </summary>
        public SceneManagement.Scene scene => isAsset ? default : new SceneManagement.Scene { name = dontDestroyOnLoad ? "DontDestroyOnLoad" : sceneName, isLoaded = true, buildIndex = -1 };
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = Engine.ActiveStates(this);
            _activeSelf = value;
            Engine.ApplyActiveChanges(before);
        }
        /// <summary>
        /// Tags are plain strings here, so CompareTag, the tag setter and FindGameObjectsWithTag
        /// all take any string, and a tag nobody uses just finds nothing. Unity rejects a tag that
        /// is not defined in the project's tag list with an error.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.components.OfType<T>());
            return list.ToArray();
        }
        /// <summary>
        /// Each primitive here gets only a BoxCollider. Unity also adds a MeshFilter and a
        /// MeshRenderer and picks the collider by shape: SphereCollider for a sphere,
        /// CapsuleCollider for a capsule or cylinder, MeshCollider for a plane or quad.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { var go = new GameObject(type.ToString()); go.AddComponent<BoxCollider>(); return go; }
        // A name with '/' is a path: its last parts name the object and its parents; a leading '/' starts at a root.
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && PathMatches(g.transform, parts, name.StartsWith("/")));
        }
        static bool PathMatches(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.gameObject.name != parts[i]) return false;
            return !fromRoot || t == null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            if (parent != null && parent.IsChildOf(this)) return;
            Vector3 pos = position, scale = lossyScale; var rot = rotation;
            var before = Engine.ActiveStates(gameObject);
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                if (parent != null) { var ps = parent.lossyScale; localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z)); }
                else localScale = scale;
            }
            Engine.ApplyActiveChanges(before);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;
        internal void Detach() { _parent?.children.Remove(this); _parent = null; }
        // AddComponent of a Transform subtype (RectTransform) replaces the plain Transform in the hierarchy.
        internal void MoveTo(Transform t)
        {
            t.localPosition = localPosition; t.localRotation = localRotation; t.localScale = localScale;
            t._parent = _parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
            t.children.AddRange(children);
            foreach (var c in children) c._parent = t;
            children.Clear();
            _parent = null;
            destroyed = true;
        }

        public Transform GetChild(int index) => children[index];
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        /// <summary>
        /// A root Transform keeps its place here, while Unity's SetSiblingIndex also reorders root
        /// objects among the scene's roots.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Clamp(index, 0, _parent.children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t._parent) if (t == parent) return true;
            return false;
        }
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var local = Quaternion.Inverse(rotation) * v;
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        string _name;
        public string name { get => _name ?? ""; internal set => _name = value; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }
        public bool IsValid() => _name != null;
    }
}
