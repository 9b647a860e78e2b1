// Stand-in for the JSONObject plug-in (not the real package): a JSON value tree that the save data, the
// maps and the server replies go through; parsed with System.Text.Json and printed as real JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public string str;
    public float n;
    public bool b;
    public List<JSONObject> list;
    public List<string> keys;

    // Whole numbers are kept exactly as well, so that large ones print without float rounding.
    long m_whole;
    bool m_isWhole;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT)
        {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
        }
    }

    public JSONObject(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                Load(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
            list = null;
            keys = null;
        }
    }

    public bool IsNull => type == Type.NULL;
    public bool IsArray => type == Type.ARRAY;
    public bool IsString => type == Type.STRING;

    public int Count => list == null ? 0 : list.Count;

    public JSONObject this[string name]
    {
        get
        {
            if (type != Type.OBJECT || keys == null)
            {
                return null;
            }
            int index = keys.IndexOf(name);
            return index < 0 ? null : list[index];
        }
    }

    public JSONObject this[int index]
    {
        get
        {
            if (list == null || index < 0 || index >= list.Count)
            {
                return null;
            }
            return list[index];
        }
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys != null && keys.Contains(name);
    }

    public void AddField(string name, string value)
    {
        AddField(name, value == null ? null : StringValue(value));
    }

    public void AddField(string name, int value)
    {
        AddField(name, WholeValue(value));
    }

    public void AddField(string name, bool value)
    {
        AddField(name, BoolValue(value));
    }

    public void AddField(string name, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            keys = new List<string>();
            if (type == Type.ARRAY)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    keys.Add(i.ToString(CultureInfo.InvariantCulture));
                }
            }
            else
            {
                list = new List<JSONObject>();
            }
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(value ?? new JSONObject());
    }

    public void Add(int value)
    {
        Add(WholeValue(value));
    }

    public void Add(JSONObject value)
    {
        if (type != Type.ARRAY)
        {
            if (type != Type.OBJECT)
            {
                list = new List<JSONObject>();
            }
            keys = null;
            type = Type.ARRAY;
        }
        list.Add(value ?? new JSONObject());
    }

    public string Print(bool pretty = false)
    {
        StringBuilder sb = new StringBuilder();
        Write(sb, pretty, 0);
        return sb.ToString();
    }

    static JSONObject StringValue(string value)
    {
        return new JSONObject { type = Type.STRING, str = value };
    }

    static JSONObject WholeValue(long value)
    {
        return new JSONObject { type = Type.NUMBER, n = value, m_whole = value, m_isWhole = true };
    }

    static JSONObject BoolValue(bool value)
    {
        return new JSONObject { type = Type.BOOL, b = value };
    }

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                keys = new List<string>();
                list = new List<JSONObject>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    JSONObject child = new JSONObject();
                    child.Load(p.Value);
                    keys.Add(p.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    JSONObject child = new JSONObject();
                    child.Load(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                if (e.TryGetInt64(out long whole))
                {
                    n = whole;
                    m_whole = whole;
                    m_isWhole = true;
                }
                else
                {
                    n = (float)e.GetDouble();
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    void Write(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING:
                WriteString(sb, str ?? string.Empty);
                break;
            case Type.NUMBER:
                sb.Append(NumberText());
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                WriteContainer(sb, pretty, depth);
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    void WriteContainer(StringBuilder sb, bool pretty, int depth)
    {
        bool isObject = type == Type.OBJECT;
        sb.Append(isObject ? '{' : '[');
        int count = Count;
        for (int i = 0; i < count; i++)
        {
            if (i > 0)
            {
                sb.Append(',');
            }
            if (pretty)
            {
                sb.Append('\n').Append('\t', depth + 1);
            }
            if (isObject)
            {
                WriteString(sb, keys[i]);
                sb.Append(pretty ? ": " : ":");
            }
            JSONObject item = list[i];
            if (item == null)
            {
                sb.Append("null");
            }
            else
            {
                item.Write(sb, pretty, depth + 1);
            }
        }
        if (pretty && count > 0)
        {
            sb.Append('\n').Append('\t', depth);
        }
        sb.Append(isObject ? '}' : ']');
    }

    string NumberText()
    {
        if (m_isWhole && n == (float)m_whole)
        {
            return m_whole.ToString(CultureInfo.InvariantCulture);
        }
        if (float.IsNaN(n) || float.IsInfinity(n))
        {
            return "null";
        }
        if (n == Math.Floor(n) && Math.Abs(n) < 1e15f)
        {
            return ((long)n).ToString(CultureInfo.InvariantCulture);
        }
        return n.ToString("R", CultureInfo.InvariantCulture);
    }

    // JSON's escapes from System.Text.Json; other characters, '+' of Base64 among them, stay as they are.
    static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value).Append('"');
    }
}
