// Stand-in for the SimpleJSON library: a mutable JSON tree (JSONNode, JSONClass, JSONArray, JSONData) read and written with System.Text.Json.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public abstract class JSONNode
    {
        private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 256
        };

        private static readonly JsonWriterOptions WriteOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // The missing node this container was handed out for; it joins the tree on its first write.
        internal JSONMissing owner;

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONMissing(this, aKey); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONMissing(this, null); }
            set { }
        }

        public virtual string Value
        {
            get { return ToString(); }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(JSONNode aItem) { }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONClass AsObject
        {
            get { return new JSONClass(); }
        }

        public virtual JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        public int AsInt
        {
            get
            {
                string text = Value;
                int i;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                // If the text is not a whole number, this stub parses it as a double and truncates
                // or clamps it, so "3.7" gives 3 and "1e12" gives int.MaxValue. SimpleJSON's AsInt
                // returns 0 when int.TryParse fails.
                double d = ToDouble(text);
                if (double.IsNaN(d)) return 0;
                if (d >= int.MaxValue) return int.MaxValue;
                if (d <= int.MinValue) return int.MinValue;
                return (int)d;
            }
            set { SetNumber(value.ToString(CultureInfo.InvariantCulture)); }
        }

        public double AsDouble
        {
            get { return ToDouble(Value); }
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                    Value = value.ToString(CultureInfo.InvariantCulture);
                else
                    SetNumber(value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
            set { AsDouble = value; }
        }

        internal virtual bool IsNull
        {
            get { return false; }
        }

        internal virtual void SetNumber(string raw) { }

        internal virtual void SetBool(bool value) { }

        internal abstract void Write(Utf8JsonWriter writer);

        internal void JoinTree()
        {
            JSONMissing pending = owner;
            if (pending is not null)
            {
                owner = null;
                pending.Attach();
            }
        }

        // What a container stores for a value given to it.
        internal static JSONNode Stored(JSONNode value)
        {
            JSONMissing missing = value as JSONMissing;
            if (missing is not null)
                value = missing.AttachedTarget;
            if (ReferenceEquals(value, null))
                return JSONData.Null();
            value.owner = null;
            return value;
        }

        private static double ToDouble(string text)
        {
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                return d;
            return 0;
        }

        public override string ToString()
        {
            ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, WriteOptions))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
                return new JSONMissing(null, null);
            using (JsonDocument document = JsonDocument.Parse(aJSON, ReadOptions))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj.Put(property.Name, FromElement(property.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Put(FromElement(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Number:
                    return JSONData.Number(element.GetRawText());
                case JsonValueKind.True:
                    return JSONData.Bool(true);
                case JsonValueKind.False:
                    return JSONData.Bool(false);
                default:
                    return JSONData.Null();
            }
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        private static bool IsNullLike(JSONNode n)
        {
            return ReferenceEquals(n, null) || n.IsNull;
        }

        public static bool operator ==(JSONNode a, JSONNode b)
        {
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, JSONNode b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return IsNull;
            JSONNode other = obj as JSONNode;
            return !ReferenceEquals(other, null) && this == other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && items.TryGetValue(aKey, out node))
                    return node;
                return new JSONMissing(this, aKey);
            }
            set
            {
                if (aKey == null) aKey = Guid.NewGuid().ToString();
                Put(aKey, Stored(value));
                JoinTree();
            }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= items.Count)
                    return new JSONMissing(null, null);
                return items.GetAt(aIndex).Value;
            }
            set
            {
                if (aIndex < 0 || aIndex >= items.Count) return;
                items.SetAt(aIndex, Stored(value));
                JoinTree();
            }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override void Add(JSONNode aItem)
        {
            this[null] = aItem;
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            this[aKey] = aItem;
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode node;
            if (aKey != null && items.Remove(aKey, out node))
                return node;
            return null;
        }

        public override JSONClass AsObject
        {
            get { return this; }
        }

        internal void Put(string key, JSONNode node)
        {
            items[key] = node;
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> pair in items)
            {
                writer.WritePropertyName(pair.Key);
                pair.Value.Write(writer);
            }
            writer.WriteEndObject();
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= items.Count)
                    return new JSONMissing(this, null);
                return items[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= items.Count)
                    items.Add(Stored(value));
                else
                    items[aIndex] = Stored(value);
                JoinTree();
            }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override void Add(JSONNode aItem)
        {
            items.Add(Stored(aItem));
            JoinTree();
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            Add(aItem);
        }

        public override JSONArray AsArray
        {
            get { return this; }
        }

        internal void Put(JSONNode node)
        {
            items.Add(node);
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            for (int i = 0; i < items.Count; i++)
                items[i].Write(writer);
            writer.WriteEndArray();
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class JSONData : JSONNode
    {
        private enum Kind { String, Number, Bool, Null }

        private Kind kind;
        private string text;

        public JSONData(string aData)
        {
            Value = aData;
        }

        internal static JSONData Number(string raw)
        {
            JSONData data = new JSONData(null);
            data.SetNumber(raw);
            return data;
        }

        internal static JSONData Bool(bool value)
        {
            JSONData data = new JSONData(null);
            data.SetBool(value);
            return data;
        }

        internal static JSONData Null()
        {
            return new JSONData(null);
        }

        public override string Value
        {
            get { return kind == Kind.Null ? "" : text; }
            set
            {
                kind = value == null ? Kind.Null : Kind.String;
                text = value;
            }
        }

        internal override bool IsNull
        {
            get { return kind == Kind.Null; }
        }

        internal override void SetNumber(string raw)
        {
            kind = Kind.Number;
            text = raw;
        }

        internal override void SetBool(bool value)
        {
            kind = Kind.Bool;
            text = value ? "true" : "false";
        }

        /// <summary>
        /// This stub writes numbers as raw number tokens, booleans as true or false, and a null
        /// value as null. SimpleJSON's JSONData writes every value as a quoted, escaped string, so
        /// the serialized text differs for these kinds.
        /// </summary>
        internal override void Write(Utf8JsonWriter writer)
        {
            switch (kind)
            {
                case Kind.String: writer.WriteStringValue(text); break;
                case Kind.Number: writer.WriteRawValue(text); break;
                case Kind.Bool: writer.WriteBooleanValue(text == "true"); break;
                default: writer.WriteNullValue(); break;
            }
        }
    }

    // A key or index that holds nothing: it equals null and reads as empty, and the first write
    // through it creates the node (and any missing nodes above it) in its parent.
    internal sealed class JSONMissing : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode target;
        private bool attached;

        internal JSONMissing(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal JSONNode AttachedTarget
        {
            get { return attached ? target : null; }
        }

        private JSONNode Container(bool array)
        {
            if (target is null)
            {
                target = array ? (JSONNode)new JSONArray() : new JSONClass();
                target.owner = this;
            }
            return target;
        }

        internal void Attach()
        {
            if (attached) return;
            attached = true;
            target.owner = null;
            if (parent is JSONMissing)
            {
                JSONMissing above = (JSONMissing)parent;
                if (key == null) above.Container(true).Add(target);
                else above.Container(false)[key] = target;
            }
            else if (parent is JSONArray)
            {
                parent.Add(target);
            }
            else if (parent is JSONClass && key != null)
            {
                parent[key] = target;
            }
        }

        private void SetData(Action<JSONNode> apply)
        {
            if (target is null)
            {
                target = new JSONData(null);
                apply(target);
                Attach();
            }
            else
            {
                apply(target);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return target is not null ? target[aKey] : new JSONMissing(this, aKey); }
            set { (target ?? Container(false))[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return target is not null ? target[aIndex] : new JSONMissing(this, null); }
            set { (target ?? Container(true))[aIndex] = value; }
        }

        public override string Value
        {
            get { return attached ? target.Value : ""; }
            set { SetData(n => n.Value = value); }
        }

        public override int Count
        {
            get { return attached ? target.Count : 0; }
        }

        public override void Add(JSONNode aItem)
        {
            (target ?? Container(true)).Add(aItem);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            (target ?? Container(false)).Add(aKey, aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            return target is not null ? target.Remove(aKey) : null;
        }

        public override JSONClass AsObject
        {
            get { return target is not null ? target.AsObject : (JSONClass)Container(false); }
        }

        public override JSONArray AsArray
        {
            get { return target is not null ? target.AsArray : (JSONArray)Container(true); }
        }

        internal override bool IsNull
        {
            get { return !attached || target.IsNull; }
        }

        internal override void SetNumber(string raw)
        {
            SetData(n => n.SetNumber(raw));
        }

        internal override void SetBool(bool value)
        {
            SetData(n => n.SetBool(value));
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            if (attached) target.Write(writer);
            else writer.WriteNullValue();
        }

        public override string ToString()
        {
            return attached ? target.ToString() : "";
        }
    }
}
