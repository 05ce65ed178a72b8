// Stand-in for the SimpleJSON library's JSONNode, which SimpleJSON.JSON.Parse returns. Only
// the members that are called; the parsing is handed to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    /// <summary>
    /// A parsed JSON value: an object, an array or a plain value.
    /// </summary>
    public class JSONNode
    {
        private readonly JToken m_token;

        private JSONNode(JToken token)
        {
            m_token = token;
        }

        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JToken.Parse(aJSON));
        }

        /// <summary>
        /// The member of an object by name; null when there is none.
        /// </summary>
        public JSONNode this[string aKey]
        {
            get
            {
                JToken child = (m_token as JObject)?[aKey];
                return child == null ? null : new JSONNode(child);
            }
        }

        /// <summary>
        /// The element of an array by position.
        /// </summary>
        public JSONNode this[int aIndex]
        {
            get { return new JSONNode(m_token[aIndex]); }
        }

        public int Count
        {
            get { return m_token is JContainer c ? c.Count : 0; }
        }

        /// <summary>
        /// The text of a plain value ("" for null, an object or an array).
        /// </summary>
        public string Value
        {
            get { return m_token is JValue v ? (string)v ?? "" : ""; }
        }
    }
}
