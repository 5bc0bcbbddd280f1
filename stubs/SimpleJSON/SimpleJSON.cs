// Stand-in for the SimpleJSON library (replacement written from its callers; System.Text.Json tokenises).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    internal enum JSONKind { String, Number, Bool, Null }

    public abstract class JSONNode
    {
        internal virtual JSONNode Get(string key) { return null; }
        internal virtual JSONNode Get(int index) { return null; }
        internal virtual void Put(string key, int index, JSONNode value) { }
        internal virtual void SetRaw(string text, JSONKind kind) { }
        internal abstract void Write(Utf8JsonWriter w);

        public JSONNode this[string key]
        {
            get { return Get(key) ?? new JSONLazy(this, key, -1); }
            set { Put(key, -1, value); }
        }

        public JSONNode this[int index]
        {
            get { return Get(index) ?? new JSONLazy(this, null, index); }
            set { Put(null, index, value); }
        }

        public virtual int Count { get { return 0; } }
        /// <summary>
        /// Here an object's or array's Value is its JSON text, while SimpleJSON gives an empty
        /// string.
        /// </summary>
        public virtual string Value { get { return ToString(); } set { SetRaw(value, value == null ? JSONKind.Null : JSONKind.String); } }

        public int AsInt
        {
            get
            {
                string v = Value;
                int i;
                double d;
                if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
                return 0;
            }
            set { SetRaw(value.ToString(CultureInfo.InvariantCulture), JSONKind.Number); }
        }

        public float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
            set
            {
                bool finite = !float.IsNaN(value) && !float.IsInfinity(value);
                SetRaw(value.ToString("R", CultureInfo.InvariantCulture), finite ? JSONKind.Number : JSONKind.String);
            }
        }

        internal virtual bool IsNull { get { return false; } }

        public override string ToString()
        {
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(w);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return ReferenceEquals(node, null) || node.IsNull ? null : node.Value;
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            if (b == null || (b is JSONNode && ((JSONNode)b).IsNull)) return aNull;
            if (aNull) return false;
            // In this stub, comparing with a string compares Value. In SimpleJSON, == against a
            // string is a reference comparison and so is false.
            if (b is string) return a.Value == (string)b;
            if (a is JSONLazy) a = ((JSONLazy)a).Find();
            if (b is JSONLazy) b = ((JSONLazy)b).Find();
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static JSONNode Parse(string text)
        {
            var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (var doc = JsonDocument.Parse(text, opts))
                return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var c = new JSONClass();
                    foreach (var p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
                    return c;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (var v in e.EnumerateArray()) a.Add(From(v));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONKind.Number);
                case JsonValueKind.True: return new JSONData("true", JSONKind.Bool);
                case JsonValueKind.False: return new JSONData("false", JSONKind.Bool);
                default: return new JSONData(null, JSONKind.Null);
            }
        }

        internal static JSONNode Stored(JSONNode value)
        {
            if (value is JSONLazy) value = ((JSONLazy)value).Find();
            return ReferenceEquals(value, null) ? new JSONData(null, JSONKind.Null) : value;
        }
    }

    public class JSONData : JSONNode
    {
        string value;
        JSONKind kind;

        public JSONData(string value) : this(value, value == null ? JSONKind.Null : JSONKind.String) { }
        internal JSONData(string value, JSONKind kind) { this.value = value; this.kind = kind; }

        public override string Value { get { return value; } set { SetRaw(value, value == null ? JSONKind.Null : JSONKind.String); } }
        internal override bool IsNull { get { return kind == JSONKind.Null; } }
        internal override void SetRaw(string text, JSONKind kind) { value = text; this.kind = kind; }

        internal override void Write(Utf8JsonWriter w)
        {
            switch (kind)
            {
                case JSONKind.String: w.WriteStringValue(value); break;
                case JSONKind.Number: w.WriteRawValue(value); break;
                case JSONKind.Bool: w.WriteBooleanValue(value == "true"); break;
                default: w.WriteNullValue(); break;
            }
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override int Count { get { return keys.Count; } }
        public string getKeyAt(int index) { return keys[index]; }

        public void Add(string key, JSONNode node)
        {
            if (!values.ContainsKey(key)) keys.Add(key);
            values[key] = Stored(node);
        }

        public JSONNode Remove(string key)
        {
            JSONNode n;
            if (!values.TryGetValue(key, out n)) return null;
            values.Remove(key);
            keys.Remove(key);
            return n;
        }

        internal override JSONNode Get(string key)
        {
            JSONNode n;
            return key != null && values.TryGetValue(key, out n) ? n : null;
        }

        /// <summary>
        /// In this stub, an index outside the object yields a lazy node that equals null, while
        /// SimpleJSON's object indexer returns null itself.
        /// </summary>
        internal override JSONNode Get(int index) { return index >= 0 && index < keys.Count ? values[keys[index]] : null; }

        internal override void Put(string key, int index, JSONNode value)
        {
            if (key == null && index >= 0 && index < keys.Count) key = keys[index];
            // An index outside the object adds a new key named by that number in this stub;
            // SimpleJSON ignores such an assignment.
            Add(key ?? index.ToString(CultureInfo.InvariantCulture), value);
        }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (var k in keys)
            {
                w.WritePropertyName(k);
                values[k].Write(w);
            }
            w.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override int Count { get { return list.Count; } }
        public void Add(JSONNode node) { list.Add(Stored(node)); }

        internal override JSONNode Get(int index) { return index >= 0 && index < list.Count ? list[index] : null; }

        internal override void Put(string key, int index, JSONNode value)
        {
            // An index past the end pads the array with nulls up to that index in this stub;
            // SimpleJSON appends the value at the end instead.
            if (key != null || index < 0) { Add(value); return; }
            while (list.Count <= index) list.Add(new JSONData(null, JSONKind.Null));
            list[index] = Stored(value);
        }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (var n in list) n.Write(w);
            w.WriteEndArray();
        }
    }

    // A node read from a missing key or index: equals null until something is assigned through it.
    class JSONLazy : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        readonly int index;
        JSONNode real;

        public JSONLazy(JSONNode parent, string key, int index) { this.parent = parent; this.key = key; this.index = index; }

        internal JSONNode Find()
        {
            if (ReferenceEquals(real, null))
                real = key != null ? parent.Get(key) : parent.Get(index);
            return real;
        }

        JSONNode Place(JSONNode n)
        {
            parent.Put(key, index, n);
            real = n;
            return n;
        }

        public override int Count { get { var f = Find(); return ReferenceEquals(f, null) ? 0 : f.Count; } }
        public override string Value { get { var f = Find(); return ReferenceEquals(f, null) ? null : f.Value; } set { base.Value = value; } }
        internal override bool IsNull { get { var f = Find(); return ReferenceEquals(f, null) || f.IsNull; } }
        internal override JSONNode Get(string k) { var f = Find(); return ReferenceEquals(f, null) ? null : f.Get(k); }
        internal override JSONNode Get(int i) { var f = Find(); return ReferenceEquals(f, null) ? null : f.Get(i); }

        internal override void Put(string k, int i, JSONNode value)
        {
            var f = Find();
            if (!(f is JSONClass) && !(f is JSONArray))
                f = Place(k == null ? (JSONNode)new JSONArray() : new JSONClass());
            f.Put(k, i, value);
        }

        internal override void SetRaw(string text, JSONKind kind)
        {
            var f = Find();
            if (f is JSONData) f.SetRaw(text, kind);
            else Place(new JSONData(text, kind));
        }

        internal override void Write(Utf8JsonWriter w)
        {
            var f = Find();
            if (ReferenceEquals(f, null)) w.WriteNullValue(); else f.Write(w);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }
}
