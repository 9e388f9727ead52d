// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode over System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            // Malformed text gives an empty node here; SimpleJSON's own parser throws on some
            // malformed input, such as unbalanced quotes.
            try { return new JSONNode(string.IsNullOrWhiteSpace(aJSON) ? null : JsonNode.Parse(aJSON)); }
            catch (JsonException) { return new JSONNode(null); }
        }
    }

    /// <summary>A missing key or index gives a node whose AsInt is 0 and whose string is null.</summary>
    public class JSONNode
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;
        internal JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string key] { get { return new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode v) ? v : null); } }
        public JSONNode this[int index] { get { return new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null); } }

        public int Count { get { return node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0; } }

        public string Value
        {
            get
            {
                if (node == null) return null;
                return node is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : node.ToJsonString(options);
            }
        }

        public int AsInt
        {
            get
            {
                if (node is JsonValue v)
                {
                    if (v.GetValueKind() == JsonValueKind.Number) return (int)v.GetValue<double>();
                    if (v.GetValueKind() == JsonValueKind.String && double.TryParse(v.GetValue<string>(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return (int)d;
                }
                return 0;
            }
        }

        public static implicit operator string(JSONNode d) { return d?.Value; }
        public override string ToString() { return node == null ? "" : node.ToJsonString(options); }
    }
}
