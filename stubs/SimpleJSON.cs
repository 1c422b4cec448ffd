// Replaces SimpleJSON: reading a parsed JSON text by key, as text or number, and over arrays.
// The parsing itself is handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return new JSONNode(JsonDocument.Parse(text).RootElement.Clone());
        }
    }

    public class JSONNode : IEnumerable<JSONNode>
    {
        private readonly JsonElement? element;

        internal JSONNode(JsonElement? element) { this.element = element; }

        /// <summary>A missing key gives a node that reads as null and 0.</summary>
        public JSONNode this[string key]
        {
            get
            {
                if (element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out JsonElement value))
                    return new JSONNode(value);
                return new JSONNode(null);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            if (node?.element == null || node.element.Value.ValueKind == JsonValueKind.Null)
                return null;
            JsonElement e = node.element.Value;
            // An object or array reads as its raw JSON text here, where SimpleJSON gives an empty
            // string for either.
            return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        }

        public double AsDouble
        {
            get
            {
                double.TryParse((string)this, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
                return value;
            }
        }

        public float AsFloat { get { return (float)AsDouble; } }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            IEnumerable<JsonElement> items = element?.ValueKind == JsonValueKind.Array ? element.Value.EnumerateArray() : Enumerable.Empty<JsonElement>();
            return items.Select(e => new JSONNode(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
