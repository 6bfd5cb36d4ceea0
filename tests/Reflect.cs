// What the engine does by reflection: reads and writes serialized fields, sends messages, and wires the references
// a scene or prefab file would hold. The scene loaders and the tests share it; no game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Shared.Scripts.Panels;

public static class Reflect
{
    public const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Assembly GameAssembly = typeof(Welvalin.Arkanoid.Level).Assembly;

    public static T Set<T>(T target, string field, object value)
    {
        FindField(target.GetType(), field).SetValue(target, value);
        return target;
    }

    public static object Get(object target, string field) => FindField(target.GetType(), field).GetValue(target);

    public static object Call(object target, string method, params object[] args)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m != null) return m.Invoke(target, args);
        }
        throw new MissingMethodException(target.GetType().Name, method);
    }

    public static FieldInfo FindField(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
            if (t.GetField(name, All | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
        throw new MissingFieldException(type.Name, name);
    }

    /// <summary>
    /// Unity's deserialization: arrays and lists are never null and [Serializable] classes are created; a null
    /// reference to a game component points at the one of that type on, under or above the object, else under the
    /// root. With make (the episode scenes) that last must be in the same panel, and a reference still missing (an
    /// engine component too) is made as a child, as a prefab (asset) would hold it.
    /// </summary>
    public static void Wire(GameObject root, bool make = false, bool asset = false, int depth = 0)
    {
        foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            for (var t = mb.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    var engineComponent = make && typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly != GameAssembly && f.FieldType != typeof(Transform) && !f.FieldType.IsAbstract;
                    if (engineComponent && f.GetValue(mb) is Component held && held && (held.gameObject == mb.gameObject || held is Button && held.GetComponent<Image>() == null))
                        f.SetValue(mb, null);
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(mb) is object v && !(v is UnityEngine.Object o && !o) && !(v is Array a && a.Length == 0))
                        continue;
                    var ft = f.FieldType;
                    if (ft.IsArray)
                    {
                        var found = root.GetComponentsInChildren<Component>(true).Where(ft.GetElementType().IsInstanceOfType).ToArray();
                        var arr = Array.CreateInstance(ft.GetElementType(), ft.GetElementType().Assembly == GameAssembly ? found.Length : 0);
                        if (arr.Length > 0) Array.Copy(found, arr, found.Length);
                        f.SetValue(mb, arr);
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == GameAssembly)
                    {
                        var existing = mb.GetComponentsInChildren<Component>(true).Concat(mb.GetComponentsInParent<Component>(true))
                            .Concat(root.GetComponentsInChildren<Component>(true).Where(c => !make || c.GetComponentInParent<PanelBase>(true) == mb.GetComponentInParent<PanelBase>(true)))
                            .FirstOrDefault(ft.IsInstanceOfType);
                        if (existing == null && make && depth < 3 && typeof(MonoBehaviour).IsAssignableFrom(ft) && !ft.IsAbstract)
                        {
                            var child = asset ? Engine.NewPrefab(f.Name) : new GameObject(f.Name);
                            child.transform.SetParent(mb.transform, false);
                            existing = child.AddComponent(ft);
                            Wire(child, make, asset, depth + 1);
                        }
                        f.SetValue(mb, existing);
                    }
                    else if (engineComponent)
                    {
                        var container = asset ? Engine.NewPrefab(f.Name) : new GameObject(f.Name);
                        container.transform.SetParent(mb.transform, false);
                        var child = asset ? Engine.NewPrefab(f.Name) : new GameObject(f.Name);
                        child.transform.SetParent(container.transform, false);
                        if (ft == typeof(Button)) child.AddComponent<Image>();
                        f.SetValue(mb, child.GetComponent(ft) ?? child.AddComponent(ft));
                    }
                    else if (ft.IsClass && ft.Assembly == GameAssembly && ft.IsDefined(typeof(SerializableAttribute)) && ft.GetConstructor(Type.EmptyTypes) != null
                             || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(mb, Activator.CreateInstance(ft));
                }
            }
        }
    }
}
