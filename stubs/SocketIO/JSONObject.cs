// Stand-in for UnitySocketIO's JSONObject: a mutable JSON tree, parsed with System.Text.Json and written back as compact JSON.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public string str;
    public double n;
    public long i;
    public bool useInt;
    public bool b;
    public List<JSONObject> list;
    public List<string> keys;

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            if (t == Type.OBJECT) keys = new List<string>();
        }
    }

    public JSONObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                Fill(this, doc.RootElement);
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: not valid JSON: " + e.Message);
            type = Type.NULL;
        }
    }

    public JSONObject(Dictionary<string, string> fields) : this(Type.OBJECT)
    {
        foreach (KeyValuePair<string, string> pair in fields)
            AddField(pair.Key, CreateStringObject(pair.Value));
    }

    public JSONObject(long value) { type = Type.NUMBER; useInt = true; i = value; n = value; }

    public static JSONObject CreateStringObject(string value)
    {
        return value == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = value };
    }

    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public void AddField(string name, string value) { AddField(name, CreateStringObject(value)); }
    public void AddField(string name, int value) { AddField(name, new JSONObject((long)value)); }

    public void AddField(string name, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(value ?? new JSONObject());
    }

    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                Write(writer, this);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    static void Write(Utf8JsonWriter writer, JSONObject node)
    {
        switch (node.type)
        {
            case Type.STRING: writer.WriteStringValue(node.str ?? ""); break;
            case Type.BOOL: writer.WriteBooleanValue(node.b); break;
            // NaN and infinities are written as null here, while the library's JSONObject writes
            // them as quoted strings.
            case Type.NUMBER:
                if (node.useInt) writer.WriteNumberValue(node.i);
                else if (double.IsNaN(node.n) || double.IsInfinity(node.n)) writer.WriteNullValue();
                else writer.WriteNumberValue(node.n);
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject item in node.list) Write(writer, item ?? new JSONObject());
                writer.WriteEndArray();
                break;
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int k = 0; k < node.list.Count; k++)
                {
                    writer.WritePropertyName(node.keys[k]);
                    Write(writer, node.list[k] ?? new JSONObject());
                }
                writer.WriteEndObject();
                break;
            default: writer.WriteNullValue(); break;
        }
    }

    internal static JSONObject FromElement(JsonElement element)
    {
        JSONObject node = new JSONObject();
        Fill(node, element);
        return node;
    }

    static void Fill(JSONObject node, JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.String:
                node.type = Type.STRING;
                node.str = element.GetString();
                break;
            case JsonValueKind.Number:
                node.type = Type.NUMBER;
                if (element.TryGetInt64(out long whole))
                {
                    node.useInt = true;
                    node.i = whole;
                    node.n = whole;
                }
                else
                {
                    node.n = element.GetDouble();
                    node.i = (long)node.n;
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                node.type = Type.BOOL;
                node.b = element.GetBoolean();
                break;
            case JsonValueKind.Array:
                node.type = Type.ARRAY;
                node.list = new List<JSONObject>();
                foreach (JsonElement item in element.EnumerateArray())
                    node.list.Add(FromElement(item));
                break;
            case JsonValueKind.Object:
                node.type = Type.OBJECT;
                node.list = new List<JSONObject>();
                node.keys = new List<string>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    node.keys.Add(property.Name);
                    node.list.Add(FromElement(property.Value));
                }
                break;
            default:
                node.type = Type.NULL;
                break;
        }
    }
}
