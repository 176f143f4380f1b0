// Stands in for SimpleJSON (the Unity JSON parser the game's scripts use): only JSON.Parse and the JSONNode members the
// game calls, handed on to Newtonsoft.Json. A missing key, a JSON null or an unparsable text give a node equal to null.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            try
            {
                return new JSONNode(JToken.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None }));
            }
            catch
            {
                return new JSONNode(null);   // not JSON, e.g. a plain token or an HTML error page
            }
        }
    }

    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token == null || token.Type == JTokenType.Null ? null : token;
        }

        public JSONNode this[string key] => new JSONNode((token as JObject)?[key]);

        public static implicit operator string(JSONNode n)
        {
            return n?.token == null ? null : n.token.Type == JTokenType.String ? (string)n.token : n.token.ToString(Formatting.None);
        }

        public static implicit operator int(JSONNode n)
        {
            double.TryParse((string)n, NumberStyles.Float, CultureInfo.InvariantCulture, out var d);
            return (int)d;
        }

        public static bool operator ==(JSONNode a, string b) => (string)a == b;
        public static bool operator !=(JSONNode a, string b) => !(a == b);
        public static bool operator ==(JSONNode a, int b) => a?.token is JValue v && (v.Type == JTokenType.Integer || v.Type == JTokenType.Float) && (double)v == b;
        public static bool operator !=(JSONNode a, int b) => !(a == b);

        public override bool Equals(object obj) => obj is JSONNode n && (string)this == (string)n;
        public override int GetHashCode() => ((string)this)?.GetHashCode() ?? 0;
        public override string ToString() => token?.ToString(Formatting.None) ?? "null";
    }
}
