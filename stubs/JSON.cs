// Stand-in for the JSON parser the scripts call (JSON.JsonDecode / JSON.JsonEncode over Hashtable,
// ArrayList, string, double, bool and null); the parsing and writing are Newtonsoft.Json's.
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSON
{
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

    /// <summary>The decoded value, or null with success false when the text is not JSON.</summary>
    public static object JsonDecode(string json, ref bool success)
    {
        try
        {
            JToken token = JsonConvert.DeserializeObject<JToken>(json, settings);
            success = token != null;
            return success ? Plain(token) : null;
        }
        catch (JsonException)
        {
            success = false;
            return null;
        }
    }

    public static string JsonEncode(object json)
    {
        return JsonConvert.SerializeObject(json);
    }

    static object Plain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Hashtable table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties()) table[property.Name] = Plain(property.Value);
                return table;
            case JTokenType.Array:
                return new ArrayList(token.Select(Plain).ToList());
            case JTokenType.Integer:
            case JTokenType.Float:
                return token.Value<double>();
            default:
                return ((JValue)token).Value;
        }
    }
}
