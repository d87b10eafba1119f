// Stands in for SimpleJSON: parsed by System.Text.Json; a missing key or a JSON null compares equal to null.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool exists;

        internal JSONNode(JsonElement element, bool exists)
        {
            this.element = element;
            this.exists = exists;
        }

        bool IsNull
        {
            get { return !exists || element.ValueKind == JsonValueKind.Null; }
        }

        public JSONNode this[string key]
        {
            get
            {
                if (exists && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement child))
                {
                    return new JSONNode(child, true);
                }
                return new JSONNode(default, false);
            }
        }

        // A string's text, or the JSON text of any other value.
        public string Value
        {
            get
            {
                if (IsNull)
                {
                    return null;
                }
                return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return ReferenceEquals(node, null) ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            bool bNull = b == null || (b is JSONNode node && node.IsNull);
            return (aNull && bNull) || ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument document = JsonDocument.Parse(text, options))
            {
                return new JSONNode(document.RootElement.Clone(), true);
            }
        }
    }
}
