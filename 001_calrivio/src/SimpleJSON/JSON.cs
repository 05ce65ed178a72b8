/*
 * Offers a static parse entry point that passes the JSON text straight to JSONNode.Parse.
 */
#region


#endregion

namespace SimpleJSON {
    public static class JSON {
        public static JSONNode Parse(string aJSON) {
            return JSONNode.Parse(aJSON);
        }
    }
}
