// Stand-in for the JSONObject plug-in (a JSON tree in the global namespace): parses JSON text and prints it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject : IEnumerable<JSONObject>
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool useInt;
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

    public JSONObject(JSONObject[] objs) : this(Type.ARRAY) { list.AddRange(objs); }

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        Parse(str, strict);
    }

    public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        return new JSONObject(val, maxDepth, storeExcessLevels, strict);
    }

    public static JSONObject StringObject(string val) => new JSONObject { type = Type.STRING, str = val };

    public bool IsNull => type == Type.NULL;
    public bool IsArray => type == Type.ARRAY;
    public bool IsObject => type == Type.OBJECT;
    public float f => n;
    public int Count => list == null ? -1 : list.Count;

    public static implicit operator bool(JSONObject o) => o != null;

    public void Add(bool val) => Add(new JSONObject(val));
    public void Add(float val) => Add(new JSONObject(val));
    public void Add(long val) => Add(new JSONObject(val));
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
    public void AddField(string name, int val) => AddField(name, new JSONObject(val));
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
        var index = IsObject ? keys.IndexOf(name) : -1;
        if (index < 0) return;
        keys.RemoveAt(index);
        list.RemoveAt(index);
    }

    public JSONObject GetField(string name)
    {
        var index = IsObject ? keys.IndexOf(name) : -1;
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

    public bool HasField(string name) => IsObject && keys.Contains(name);

    public bool HasFields(params string[] names)
    {
        if (!IsObject) return false;
        foreach (var name in names)
            if (!keys.Contains(name)) return false;
        return true;
    }

    public JSONObject this[int index]
    {
        get => list != null && index >= 0 && index < list.Count ? list[index] : null;
        set { if (list != null && index >= 0 && index < list.Count) list[index] = value; }
    }

    public JSONObject this[string name]
    {
        get => GetField(name);
        set => SetField(name, value);
    }

    public void Clear()
    {
        type = Type.NULL;
        list?.Clear();
        keys?.Clear();
        str = null;
        n = 0;
        i = 0;
        useInt = false;
        b = false;
    }

    public IEnumerator<JSONObject> GetEnumerator() => (list ?? new List<JSONObject>()).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString() => Print();
    public string ToString(bool pretty) => Print(pretty);

    public string Print(bool pretty = false)
    {
        var builder = new StringBuilder();
        Write(builder, pretty, 0);
        return builder.ToString();
    }

    void Write(StringBuilder builder, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.BAKED:
                builder.Append(str);
                break;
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
                    if (pretty) builder.Append('\n').Append('\t', depth + 1);
                    if (isObject)
                    {
                        WriteString(builder, keys[index]);
                        builder.Append(pretty ? " : " : ":");
                    }
                    if (list[index] == null) builder.Append("null");
                    else list[index].Write(builder, pretty, depth + 1);
                }
                if (pretty && count > 0) builder.Append('\n').Append('\t', depth);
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

    void Parse(string text, bool strict)
    {
        if (string.IsNullOrEmpty(text)) return;
        var start = 0;
        SkipSpace(text, ref start);
        if (start >= text.Length) return;
        if (strict && text[start] != '[' && text[start] != '{')
        {
            UnityEngine.Debug.LogWarning("Improper (strict) JSON formatting. First character must be [ or {");
            return;
        }
        try
        {
            var pos = start;
            CopyFrom(ReadValue(text, ref pos));
        }
        catch (FormatException e)
        {
            Clear();
            UnityEngine.Debug.LogWarning("Improper JSON formatting: " + e.Message);
        }
    }

    void CopyFrom(JSONObject other)
    {
        type = other.type; list = other.list; keys = other.keys; str = other.str;
        n = other.n; useInt = other.useInt; i = other.i; b = other.b;
    }

    static void SkipSpace(string text, ref int pos)
    {
        while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
    }

    static JSONObject ReadValue(string text, ref int pos)
    {
        SkipSpace(text, ref pos);
        if (pos >= text.Length) throw new FormatException("unexpected end of text");
        var c = text[pos];
        if (c == '{')
        {
            var obj = new JSONObject(Type.OBJECT);
            pos++;
            while (true)
            {
                SkipSpace(text, ref pos);
                if (pos >= text.Length) throw new FormatException("unterminated object");
                if (text[pos] == '}') { pos++; return obj; }
                if (text[pos] == ',') { pos++; continue; }
                if (text[pos] != '"') throw new FormatException("expected a key at " + pos);
                var key = ReadString(text, ref pos);
                SkipSpace(text, ref pos);
                if (pos >= text.Length || text[pos] != ':') throw new FormatException("expected ':' at " + pos);
                pos++;
                obj.keys.Add(key);
                obj.list.Add(ReadValue(text, ref pos));
            }
        }
        if (c == '[')
        {
            var arr = new JSONObject(Type.ARRAY);
            pos++;
            while (true)
            {
                SkipSpace(text, ref pos);
                if (pos >= text.Length) throw new FormatException("unterminated array");
                if (text[pos] == ']') { pos++; return arr; }
                if (text[pos] == ',') { pos++; continue; }
                arr.list.Add(ReadValue(text, ref pos));
            }
        }
        if (c == '"') return StringObject(ReadString(text, ref pos));

        var end = pos;
        while (end < text.Length && ",]}".IndexOf(text[end]) < 0 && !char.IsWhiteSpace(text[end])) end++;
        var token = text.Substring(pos, end - pos);
        pos = end;
        switch (token)
        {
            case "true": return new JSONObject(true);
            case "false": return new JSONObject(false);
            case "null": return new JSONObject();
            case "NaN": return new JSONObject(float.NaN);
            case "Infinity": return new JSONObject(float.PositiveInfinity);
            case "-Infinity": return new JSONObject(float.NegativeInfinity);
        }
        if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 &&
            long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l))
            return new JSONObject(l);
        if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
            return new JSONObject((float)d) { i = (long)d };
        throw new FormatException("bad value '" + token + "'");
    }

    static string ReadString(string text, ref int pos)
    {
        var builder = new StringBuilder();
        pos++;
        while (pos < text.Length)
        {
            var c = text[pos++];
            if (c == '"') return builder.ToString();
            if (c != '\\') { builder.Append(c); continue; }
            if (pos >= text.Length) break;
            var e = text[pos++];
            switch (e)
            {
                case 'n': builder.Append('\n'); break;
                case 'r': builder.Append('\r'); break;
                case 't': builder.Append('\t'); break;
                case 'b': builder.Append('\b'); break;
                case 'f': builder.Append('\f'); break;
                case 'u':
                    if (pos + 4 > text.Length) throw new FormatException("bad \\u escape");
                    builder.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    pos += 4;
                    break;
                default: builder.Append(e); break;
            }
        }
        throw new FormatException("unterminated string");
    }
}
