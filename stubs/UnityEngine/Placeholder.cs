// Stand-in for what Unity's scenes, prefabs and serializer provide: blank placeholders for engine-typed fields that a
// scene would wire, blank assets for art that isn't there, and the serialized-field copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Placeholder
    {
        static readonly Assembly Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>();

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static IEnumerable<FieldInfo> Fields(Type type, Type stopAt)
        {
            for (var t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        // A concrete stand-in type for a declared engine type (an abstract Graphic or Renderer gets a concrete subclass).
        static Type Concrete(Type type)
        {
            if (!type.IsAbstract && !type.IsInterface) return type;
            if (_concrete.TryGetValue(type, out var found)) return found;
            found = Stubs.GetTypes()
                .Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsPublic)
                .OrderBy(t => t.FullName, StringComparer.Ordinal).FirstOrDefault();
            return _concrete[type] = found;
        }

        // Before Awake, what a scene's serialized data gives: null engine-typed fields of a game component get blank
        // placeholders; arrays and lists are empty, strings "", [Serializable] objects made (game components stay null).
        internal static void Wire(MonoBehaviour owner)
        {
            var type = owner.GetType();
            if (type.Assembly != Stubs) Fill(owner, type, typeof(MonoBehaviour), owner.transform, 0);
        }

        static void Fill(object target, Type type, Type stopAt, Transform owner, int depth)
        {
            foreach (var f in Fields(type, stopAt))
            {
                if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                var value = Default(f.FieldType, f.Name, owner, depth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Default(Type ft, string name, Transform owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft)) return ft.Assembly == Stubs ? Create(ft, name, owner, false) : null;
            // Nested [Serializable] objects are only built to depth 7 here, so fields deeper than
            // that stay null, while Unity's serializer goes down to a depth limit of 10.
            if (depth >= 7 || !ft.IsClass || ft.IsAbstract || !ft.IsDefined(typeof(SerializableAttribute), false)) return null;
            var ctor = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            var obj = ctor.Invoke(null);
            Fill(obj, ft, null, owner, depth + 1);
            return obj;
        }

        // An asset that isn't in the Resources folder: a blank one; a prefab is an inactive-from-scene template.
        internal static Object CreateAsset(Type type, string name) => Create(type, name, null, true);

        static Object Create(Type type, string name, Transform parent, bool asset)
        {
            var concrete = Concrete(type);
            if (concrete == null) return null;
            if (concrete == typeof(GameObject) || typeof(Component).IsAssignableFrom(concrete))
            {
                var was = Engine.creatingAsset;
                Engine.creatingAsset = asset;
                try
                {
                    if (concrete == typeof(GameObject) || concrete == typeof(Transform))
                    {
                        var go = new GameObject(name);
                        if (parent != null) go.transform.SetParent(parent, false);
                        return concrete == typeof(GameObject) ? go : go.transform;
                    }
                    var holder = new GameObject(name);
                    if (parent != null) holder.transform.SetParent(parent, false);
                    return holder.AddComponent(concrete);
                }
                finally { Engine.creatingAsset = was; }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(concrete))
            {
                var so = ScriptableObject.CreateInstance(concrete);
                so.name = name;
                return so;
            }
            var obj = (Object)(concrete.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(concrete, true)
                : RuntimeHelpers.GetUninitializedObject(concrete));
            obj.name = name;
            return obj;
        }
    }

    // Instantiate's field copy: Unity copies what it serializes (public and [SerializeField] fields, nested [Serializable]
    // objects, arrays and lists), remapping references to the original's own objects onto the copy's.
    internal static class Cloning
    {
        static readonly object Skip = new object();
        static readonly Assembly Stubs = typeof(Object).Assembly;

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            foreach (var f in Placeholder.Fields(from.GetType(), typeof(MonoBehaviour)))
            {
                var declaring = f.DeclaringType;
                if (declaring == typeof(Transform) || declaring == typeof(Behaviour) || declaring == typeof(Component) || declaring == typeof(Object)) continue;
                if (f.IsStatic || f.IsInitOnly && declaring.Assembly != Stubs) continue;
                if (declaring.Assembly != Stubs && !Placeholder.IsSerialized(f)) continue;
                var value = Copy(f.GetValue(from), map, 0);
                if (value != Skip) f.SetValue(to, value);
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Delegate _: return Skip;
            }
            var type = value.GetType();
            // Any struct is copied whole here, along with fields that are not serialized. Unity's
            // Instantiate carries over only structs it serializes (its own value types and
            // [Serializable] ones), and those only field by field.
            if (type.IsValueType) return value;
            if (type.IsArray)
            {
                var src = (Array)value;
                var dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) { var v = Copy(src.GetValue(i), map, depth + 1); if (v != Skip) dst.SetValue(v, i); }
                return dst;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0])) return list;
                foreach (var item in (IList)value) { var v = Copy(item, map, depth + 1); if (v != Skip) list.Add(v); }
                return list;
            }
            // Past depth 7 such an object is not copied, and the field keeps the target's own
            // value, while Unity's serializer copies down to depth 10.
            if (depth < 7 && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) ctor.Invoke(copy, null);
                foreach (var f in Placeholder.Fields(type, null))
                {
                    if (f.IsStatic || type.Assembly != Stubs && !Placeholder.IsSerialized(f)) continue;
                    var v = Copy(f.GetValue(value), map, depth + 1);
                    if (v != Skip) f.SetValue(copy, v);
                }
                return copy;
            }
            return Skip;
        }
    }
}
