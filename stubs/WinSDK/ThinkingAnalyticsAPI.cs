// Stand-in for the ThinkingData analytics client (ThinkingAnalyticsAPI), which no package
// registry serves: only the members the SDK calls. Each call becomes one JSON record
// {"#type", "#event_name", "#account_id", "#time", "properties"} posted to the token's server
// URL on a worker thread; the stand-in server records it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace WinSDK.Client.ThinkingAnalytics.Utils
{
    public class ThinkingAnalyticsAPI
    {
        public enum TAMode
        {
            NORMAL,
            DEBUG,
            DEBUG_ONLY,
        }

        public enum TATimeZone
        {
            Local,
            UTC,
        }

        public class Token
        {
            public string appid;
            public string serverUrl;
            public TAMode mode;
            public TATimeZone timeZone;

            public Token(string appId, string serverUrl, TAMode mode, TATimeZone timeZone, object config)
            {
                this.appid = appId;
                this.serverUrl = serverUrl;
                this.mode = mode;
                this.timeZone = timeZone;
            }
        }

        public static Token[] tokens = new Token[1];

        private static readonly object sLock = new object();
        private static readonly Dictionary<string, string> sAccounts = new Dictionary<string, string>();
        private static readonly Dictionary<string, Dictionary<string, object>> sSuperProperties = new Dictionary<string, Dictionary<string, object>>();

        public static void Awake()
        {
        }

        public static void Login(string account, string appId)
        {
            lock (sLock)
            {
                sAccounts[appId ?? ""] = account;
            }
        }

        public static void Track(string eventName, Dictionary<string, object> properties, string appId)
        {
            Dictionary<string, object> all = new Dictionary<string, object>();
            lock (sLock)
            {
                Dictionary<string, object> super;
                if (sSuperProperties.TryGetValue(appId ?? "", out super))
                {
                    foreach (KeyValuePair<string, object> pair in super)
                        all[pair.Key] = pair.Value;
                }
            }
            if (properties != null)
            {
                foreach (KeyValuePair<string, object> pair in properties)
                    all[pair.Key] = pair.Value;
            }
            send("track", eventName, all, appId);
        }

        public static void UserAdd(string propertyName, long propertyValue, string appId)
        {
            send("user_add", null, new Dictionary<string, object> { { propertyName, propertyValue } }, appId);
        }

        public static void UserSet(Dictionary<string, object> properties, string appId)
        {
            send("user_set", null, properties, appId);
        }

        public static void UserSetOnce(Dictionary<string, object> properties, string appId)
        {
            send("user_setOnce", null, properties, appId);
        }

        public static void SetSuperProperties(Dictionary<string, object> properties, string appId)
        {
            lock (sLock)
            {
                Dictionary<string, object> super;
                if (!sSuperProperties.TryGetValue(appId ?? "", out super))
                {
                    super = new Dictionary<string, object>();
                    sSuperProperties[appId ?? ""] = super;
                }
                foreach (KeyValuePair<string, object> pair in properties)
                    super[pair.Key] = pair.Value;
            }
        }

        public static void ClearSuperProperties(string appId)
        {
            lock (sLock)
            {
                sSuperProperties.Remove(appId ?? "");
            }
        }

        private static void send(string type, string eventName, Dictionary<string, object> properties, string appId)
        {
            Token token = Array.Find(tokens, t => t != null && t.appid == appId);
            if (token == null || string.IsNullOrEmpty(token.serverUrl))
            {
                return;
            }
            string account;
            lock (sLock)
            {
                sAccounts.TryGetValue(appId ?? "", out account);
            }
            Dictionary<string, object> record = new Dictionary<string, object>();
            record["#type"] = type;
            if (eventName != null)
                record["#event_name"] = eventName;
            record["#account_id"] = account ?? "";
            record["#time"] = (token.timeZone == TATimeZone.UTC ? DateTime.UtcNow : DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss.fff");
            record["properties"] = properties ?? new Dictionary<string, object>();
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new Dictionary<string, object> { { "#app_id", appId }, { "data", new[] { record } } }));
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(token.serverUrl);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.Timeout = 10000;
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                    request.GetResponse().Close();
                }
                catch (Exception e)
                {
                    TRACE.WarningLn("ThinkingAnalyticsAPI: " + e.Message);
                }
            });
        }
    }
}

namespace WinSDK.Client.ThinkingSDK.Config
{
    /// <summary>
    /// The analytics client's name and version, as ThinkingSDKAppInfo reports them.
    /// </summary>
    public static class ThinkingSDKPublicConfig
    {
        /// <summary>
        /// Gives a fixed text in this stub, whereas the ThinkingData client's
        /// ThinkingSDKPublicConfig.Version gives its own version number.
        /// </summary>
        public static string Version()
        {
            return "stand-in";
        }

        public static string Name()
        {
            return "ThinkingAnalyticsAPI stand-in";
        }
    }
}
