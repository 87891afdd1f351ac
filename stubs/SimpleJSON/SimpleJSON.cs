// Replacement for SimpleJSON (JSON, JSONNode, JSONClass, JSONArray) handing parsing and writing
// on to System.Text.Json. A missing key gives an empty node that joins its parent once it is set.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal JsonNode node;
        JSONNode parent;
        string key;

        internal static JSONNode Wrap(JsonNode n)
        {
            JSONNode w = n is JsonObject ? new JSONClass() : n is JsonArray ? new JSONArray() : new JSONNode();
            w.node = n;
            return w;
        }

        JsonObject Object()
        {
            if (node == null) Set(new JsonObject());
            return (JsonObject)node;
        }

        void Set(JsonNode n)
        {
            node = n;
            if (parent != null) parent.Object()[key] = n;
        }

        public JSONNode this[string k]
        {
            get
            {
                JsonNode v;
                if (node is JsonObject && ((JsonObject)node).TryGetPropertyValue(k, out v) && v != null) return Wrap(v);
                return new JSONNode { parent = this, key = k };
            }
            set { Object()[k] = value.node.Parent == null ? value.node : value.node.DeepClone(); }
        }

        public JSONNode this[int i]
        {
            get { return node is JsonArray && i < ((JsonArray)node).Count ? Wrap(((JsonArray)node)[i]) : new JSONNode(); }
        }

        public int Count { get { return node is JsonObject ? ((JsonObject)node).Count : node is JsonArray ? ((JsonArray)node).Count : 0; } }

        /// <summary>
        /// Calling Value on an object or array gives its JSON text here, while SimpleJSON's
        /// JSONClass and JSONArray give an empty string. A missing key gives an empty string in
        /// both.
        /// </summary>
        public string Value
        {
            get
            {
                if (node == null) return "";
                if (node is JsonValue && node.GetValueKind() == JsonValueKind.String) return node.GetValue<string>();
                return node.ToJsonString();
            }
        }

        public int AsInt
        {
            get { int v; int.TryParse(Value, out v); return v; }
            set { Set(JsonValue.Create(value)); }
        }

        public static implicit operator JSONNode(string s) { return Wrap(JsonValue.Create(s)); }
        public override string ToString() { return node == null ? "" : node.ToJsonString(); }
    }

    public class JSONClass : JSONNode
    {
        public JSONClass() { node = new JsonObject(); }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() { node = new JsonArray(); }
        public void Add(JSONNode item) { ((JsonArray)node).Add(item.node.Parent == null ? item.node : item.node.DeepClone()); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Wrap(JsonNode.Parse(text)); }
    }
}
