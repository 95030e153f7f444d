// Stand-in for the Prime31 plugins' helpers: logging an object and JSON, handing on to the
// framework's System.Text.Json. JSON objects decode as Hashtable, arrays as ArrayList, numbers as
// double.
using System.Collections;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Prime31
{
    /// <summary>
    /// Encoding builds a System.Text.Json node tree: dictionary keys become their ToString, numbers
    /// become doubles and any other object becomes its public fields. Decoding turns text that does
    /// not parse into null.
    /// </summary>
    public static class Utils
    {
        public static void logObject(object obj) { UnityEngine.Debug.Log(Json.jsonEncode(obj)); }
    }

    public static class Json
    {
        public static string jsonEncode(object obj) { return ToNode(obj)?.ToJsonString() ?? "null"; }

        private static JsonNode ToNode(object obj)
        {
            switch (obj)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case IDictionary d:
                    var o = new JsonObject();
                    foreach (DictionaryEntry e in d) o[e.Key.ToString()] = ToNode(e.Value);
                    return o;
                case IEnumerable list:
                    return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
                case int or long or float or double:
                    return JsonValue.Create(System.Convert.ToDouble(obj));
                default:
                    var fields = new JsonObject();
                    foreach (var f in obj.GetType().GetFields()) fields[f.Name] = ToNode(f.GetValue(obj));
                    return fields;
            }
        }
    }
}

namespace OldPrime31
{
    public static class Json
    {
        /// <summary>The decoded value, or null when the text is not JSON.</summary>
        public static object jsonDecode(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return FromElement(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = FromElement(p.Value);
                    return table;
                case JsonValueKind.Array: return new ArrayList(e.EnumerateArray().Select(FromElement).ToList());
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
