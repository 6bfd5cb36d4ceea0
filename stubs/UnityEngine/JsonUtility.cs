// Stand-in for UnityEngine.JsonUtility: Unity's serialization rules (public and [SerializeField] fields of
// [Serializable] types, no properties, enums as numbers, arrays and List<T>, missing keys keep their values),
// parsed with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // No type check comes before building the instance: a MonoBehaviour or
            // ScriptableObject type is constructed and filled like any plain class here, while
            // Unity's FromJson throws ArgumentException for such types and expects
            // FromJsonOverwrite on an existing object instead.
            var target = New(type);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            try
            {
                using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                Fill(objectToOverwrite, doc.RootElement, 0);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static object New(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static void Fill(object target, JsonElement obj, int depth)
        {
            foreach (var f in Placeholder.Fields(target.GetType(), target is Object ? typeof(MonoBehaviour) : null))
            {
                if (!Placeholder.IsSerialized(f)) continue;
                if (!obj.TryGetProperty(f.Name, out var value)) continue;
                if (Read(value, f.FieldType, f.GetValue(target), depth, out var result)) f.SetValue(target, result);
            }
        }

        static bool IsSerializableType(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Assembly == typeof(Object).Assembly;

        // Reads one value of the declared type; false leaves the field as it was.
        static bool Read(JsonElement e, Type type, object existing, int depth, out object result)
        {
            result = null;
            if (depth > 10) return false;
            try
            {
                if (type == typeof(string))
                {
                    if (e.ValueKind == JsonValueKind.String) { result = e.GetString(); return true; }
                    if (e.ValueKind == JsonValueKind.Null) { result = ""; return true; }
                    return false;
                }
                if (type == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) { result = e.GetBoolean(); return true; }
                    if (e.ValueKind == JsonValueKind.Number) { result = e.GetDouble() != 0; return true; }
                    return false;
                }
                if (type.IsEnum)
                {
                    if (e.ValueKind != JsonValueKind.Number) return false;
                    result = Enum.ToObject(type, e.GetInt64());
                    return true;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    if (e.ValueKind != JsonValueKind.Number) return false;
                    result = type == typeof(float) || type == typeof(double) || type == typeof(decimal)
                        ? Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture)
                        : Convert.ChangeType(e.TryGetInt64(out var l) ? l : (long)Math.Truncate(e.GetDouble()), type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = new List<object>();
                    foreach (var item in e.EnumerateArray())
                        items.Add(Read(item, elementType, null, depth + 1, out var v) ? v : Default(elementType));
                    if (type.IsArray)
                    {
                        var array = Array.CreateInstance(elementType, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        result = array;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (var item in items) list.Add(item);
                        result = list;
                    }
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type) || !IsSerializableType(type)) return false;
                if (e.ValueKind != JsonValueKind.Object) return false;
                var target = existing ?? New(type);
                Fill(target, e, depth + 1);
                result = target;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException || ex is InvalidOperationException)
            {
                return false;
            }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : t == typeof(string) ? "" : null;
    }
}
