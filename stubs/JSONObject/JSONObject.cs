// Stand-in for the JSONObject plug-in (a JSON tree in the global namespace): System.Text.Json parses the text, this
// tree holds what the game reads, and prints it back.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject : IEnumerable<JSONObject>
{
    /// <summary>
    /// There is no BAKED member, which the plug-in uses for levels kept as raw text beyond
    /// maxDepth.
    /// </summary>
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    Type type = Type.NULL;
    public List<JSONObject> list;
    List<string> keys;
    public string str;
    float n;
    bool useInt;
    public long i;
    public bool b;

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY) list = new List<JSONObject>();
        else if (t == Type.OBJECT) { list = new List<JSONObject>(); keys = new List<string>(); }
    }

    public JSONObject(bool b) { type = Type.BOOL; this.b = b; }
    public JSONObject(float f) { type = Type.NUMBER; n = f; i = (long)f; }
    public JSONObject(long l) { type = Type.NUMBER; i = l; n = l; useInt = true; }

    public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
    {
        foreach (var kvp in dic)
        {
            keys.Add(kvp.Key);
            list.Add(StringObject(kvp.Value));
        }
    }

    /// <summary>
    /// maxDepth, storeExcessLevels and strict are ignored here, while the plug-in uses maxDepth to
    /// cap how deep it parses and storeExcessLevels to keep deeper levels as text.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(str)) return;
        try
        {
            using var document = JsonDocument.Parse(str, new JsonDocumentOptions { AllowTrailingCommas = true });
            CopyFrom(From(document.RootElement));
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("Improper JSON formatting: " + e.Message);
        }
    }

    public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        return new JSONObject(val, maxDepth, storeExcessLevels, strict);
    }

    static JSONObject StringObject(string val) => new JSONObject { type = Type.STRING, str = val };

    static JSONObject From(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var obj = new JSONObject(Type.OBJECT);
                foreach (var property in element.EnumerateObject())
                {
                    obj.keys.Add(property.Name);
                    obj.list.Add(From(property.Value));
                }
                return obj;
            case JsonValueKind.Array:
                var arr = new JSONObject(Type.ARRAY);
                foreach (var item in element.EnumerateArray()) arr.list.Add(From(item));
                return arr;
            case JsonValueKind.String: return StringObject(element.GetString());
            case JsonValueKind.Number:
                if (element.TryGetInt64(out var l)) return new JSONObject(l);
                var d = element.GetDouble();
                return new JSONObject((float)d) { i = (long)d };
            case JsonValueKind.True: return new JSONObject(true);
            case JsonValueKind.False: return new JSONObject(false);
            default: return new JSONObject();
        }
    }

    void CopyFrom(JSONObject other)
    {
        type = other.type; list = other.list; keys = other.keys; str = other.str;
        n = other.n; useInt = other.useInt; i = other.i; b = other.b;
    }

    public bool IsNull => type == Type.NULL;
    public bool IsArray => type == Type.ARRAY;
    public float f => n;
    public int Count => list == null ? -1 : list.Count;

    public static implicit operator bool(JSONObject o) => o != null;

    public void Add(int val) => Add(new JSONObject(val));
    public void Add(string val) => Add(StringObject(val));

    public void Add(JSONObject obj)
    {
        if (obj == null) return;
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            if (list == null) list = new List<JSONObject>();
        }
        list.Add(obj);
    }

    public void AddField(string name, bool val) => AddField(name, new JSONObject(val));
    public void AddField(string name, float val) => AddField(name, new JSONObject(val));
    public void AddField(string name, long val) => AddField(name, new JSONObject(val));
    public void AddField(string name, string val) => AddField(name, StringObject(val));

    public void AddField(string name, JSONObject obj)
    {
        if (obj == null) return;
        if (type != Type.OBJECT)
        {
            if (keys == null) keys = new List<string>();
            if (type == Type.ARRAY)
                for (var index = 0; index < list.Count; index++) keys.Add(index.ToString(CultureInfo.InvariantCulture));
            else if (list == null) list = new List<JSONObject>();
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj);
    }

    public void SetField(string name, JSONObject obj)
    {
        RemoveField(name);
        AddField(name, obj);
    }

    public void RemoveField(string name)
    {
        var index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        if (index < 0) return;
        keys.RemoveAt(index);
        list.RemoveAt(index);
    }

    public JSONObject GetField(string name)
    {
        var index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return index >= 0 ? list[index] : null;
    }

    public bool GetField(ref string field, string name)
    {
        var obj = GetField(name);
        if (obj == null) return false;
        field = obj.str;
        return true;
    }

    public bool GetField(ref float field, string name)
    {
        var obj = GetField(name);
        if (obj == null) return false;
        field = obj.n;
        return true;
    }

    public bool HasField(string name) => type == Type.OBJECT && keys.Contains(name);

    public bool HasFields(params string[] names)
    {
        if (type != Type.OBJECT) return false;
        foreach (var name in names)
            if (!keys.Contains(name)) return false;
        return true;
    }

    public JSONObject this[int index] => list != null && index >= 0 && index < list.Count ? list[index] : null;

    public JSONObject this[string name] => GetField(name);

    public IEnumerator<JSONObject> GetEnumerator() => (list ?? new List<JSONObject>()).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString()
    {
        var builder = new StringBuilder();
        Write(builder);
        return builder.ToString();
    }

    void Write(StringBuilder builder)
    {
        switch (type)
        {
            case Type.STRING:
                if (str == null) builder.Append("null");
                else WriteString(builder, str);
                break;
            case Type.NUMBER:
                if (useInt) builder.Append(i.ToString(CultureInfo.InvariantCulture));
                else if (float.IsNaN(n)) builder.Append("NaN");
                else if (float.IsPositiveInfinity(n)) builder.Append("Infinity");
                else if (float.IsNegativeInfinity(n)) builder.Append("-Infinity");
                else builder.Append(n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.NULL:
                builder.Append("null");
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                var isObject = type == Type.OBJECT;
                builder.Append(isObject ? '{' : '[');
                var count = list?.Count ?? 0;
                for (var index = 0; index < count; index++)
                {
                    if (index > 0) builder.Append(',');
                    if (isObject)
                    {
                        WriteString(builder, keys[index]);
                        builder.Append(':');
                    }
                    if (list[index] == null) builder.Append("null");
                    else list[index].Write(builder);
                }
                builder.Append(isObject ? '}' : ']');
                break;
        }
    }

    static void WriteString(StringBuilder builder, string value)
    {
        builder.Append('"');
        foreach (var c in value)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                default:
                    if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4"));
                    else builder.Append(c);
                    break;
            }
        }
        builder.Append('"');
    }
}
