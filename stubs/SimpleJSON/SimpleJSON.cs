// Stand-in for the SimpleJSON plug-in: JSON.Parse, indexers, AsArray, AsInt, Count and the string
// conversion; the parsing itself is System.Text.Json's.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal readonly JsonElement element;
        internal readonly bool missing;

        internal JSONNode(JsonElement element) { this.element = element; }
        internal JSONNode() { missing = true; }

        internal static JSONNode From(JsonElement element)
        {
            return element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
        }

        public JSONNode this[string key]
        {
            get
            {
                if (!missing && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement value))
                    return From(value);
                return new JSONNode();
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (!missing && element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength())
                    return From(element[index]);
                return new JSONNode();
            }
        }

        public int Count
        {
            get
            {
                if (missing) return 0;
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                if (element.ValueKind != JsonValueKind.Object) return 0;
                int count = 0;
                foreach (JsonProperty p in element.EnumerateObject()) count++;
                return count;
            }
        }

        public string Value
        {
            get
            {
                if (missing) return string.Empty;
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Null: return string.Empty;
                    default: return element.GetRawText();
                }
            }
        }

        public int AsInt
        {
            get
            {
                int.TryParse(Value, out int result);
                return result;
            }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode node) { return node == null || node.missing ? null : node.Value; }
        public override string ToString() { return missing ? string.Empty : element.GetRawText(); }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element) { }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
                return JSONNode.From(document.RootElement.Clone());
        }
    }
}
