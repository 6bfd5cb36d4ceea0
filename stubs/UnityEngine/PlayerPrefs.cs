// Stand-in for UnityEngine.PlayerPrefs: int/float/string values kept in memory and saved as JSON to
// <Application.persistentDataPath>/PlayerPrefs.json (on Save and when the engine quits or resets).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void DeleteKey(string key) => _values.Remove(key);
        public static void DeleteAll() => _values.Clear();
        public static void SetInt(string key, int value) => _values[key] = value;
        public static void SetFloat(string key, float value) => _values[key] = value;
        public static void SetString(string key, string value) => _values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => _values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            using var stream = File.Create(FilePath);
            using var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            w.WriteStartObject();
            foreach (var pair in _values)
            {
                w.WriteStartObject(pair.Key);
                switch (pair.Value)
                {
                    case int i: w.WriteNumber("int", i); break;
                    case float f: w.WriteNumber("float", f); break;
                    default: w.WriteString("string", (string)pair.Value); break;
                }
                w.WriteEndObject();
            }
            w.WriteEndObject();
        }

        /// <summary>
        /// Load empties the dictionary before reading the file, so any value set since the last
        /// Save is lost, and a missing file leaves no values at all; Unity's PlayerPrefs has no
        /// such reload.
        /// </summary>
        internal static void Load()
        {
            _values.Clear();
            if (!File.Exists(FilePath)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (var entry in doc.RootElement.EnumerateObject())
                foreach (var typed in entry.Value.EnumerateObject())
                    _values[entry.Name] = typed.Name switch
                    {
                        "int" => typed.Value.GetInt32(),
                        "float" => typed.Value.GetSingle(),
                        _ => (object)typed.Value.GetString(),
                    };
        }
    }
}
