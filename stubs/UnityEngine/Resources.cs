// Stand-in for UnityEngine.Resources and TextAsset: TextAssets are read from the game's Resources folder
// (env var WELVALIN_RESOURCES, else <folder of the Stubs assembly>/Resources); other assets that aren't there
// (sprites, materials, prefabs) come back as blank placeholders, a prefab as an inactive template GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };

        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("WELVALIN_RESOURCES");
                return string.IsNullOrEmpty(root) ? Path.Combine(Application.dataPath, "Resources") : root;
            }
        }

        /// <summary>Puts an asset (e.g. a prefab built by a test) at a Resources path, as the project's asset folder would hold it.</summary>
        public static void Register(string path, Object asset) => _loaded[Key(path, asset.GetType())] = asset;

        internal static void Reset() => _loaded.Clear();

        /// <summary>Every object of the type, inactive ones and assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();

        static string Key(string path, Type type) => type.FullName + ":" + path.Replace('\\', '/');

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            foreach (var pair in _loaded)
                if (pair.Key.EndsWith(":" + path.Replace('\\', '/')) && type.IsInstanceOfType(pair.Value) && pair.Value != null)
                    return pair.Value;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in TextExtensions)
                {
                    var file = Path.Combine(Root, path + ext);
                    if (File.Exists(file))
                        return _loaded[Key(path, typeof(TextAsset))] = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(Object)) type = typeof(GameObject);
            var placeholder = Placeholder.CreateAsset(type, Path.GetFileName(path));
            if (placeholder != null) _loaded[Key(path, type)] = placeholder;
            return placeholder;
        }
    }
}
