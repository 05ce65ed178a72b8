using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WinSDK.Common.Def.Utils
{
    /// <summary>
    /// JSON conversion over Newtonsoft.Json. Dictionaries keep their insertion order, so the same
    /// map always gives the same text (the request signature depends on it).
    /// </summary>
    public static class JsonUtils
    {
        public static string ObjectToJson<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Returns default(T) for empty text.
        /// </summary>
        public static T JsonToObject<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Indents a JSON text for the log; text that is not JSON comes back as it is.
        /// </summary>
        public static string ConvertJsonString(string json)
        {
            try
            {
                return JToken.Parse(json).ToString(Formatting.Indented);
            }
            catch (JsonException)
            {
                return json;
            }
        }
    }
}
