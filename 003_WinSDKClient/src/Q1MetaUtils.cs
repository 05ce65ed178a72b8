using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    /// <summary>
    /// The game's SDK settings, read from SdkConfig.xml in the work directory: one element per
    /// key of MetaConstants under the root, e.g. &lt;SdkConfig&gt;&lt;Q1_APPID&gt;1001&lt;/Q1_APPID&gt;&lt;/SdkConfig&gt;.
    /// A missing file or key reads as empty.
    /// </summary>
    public class Q1MetaUtils
    {
        public const string FILE_NAME = "SdkConfig.xml";

        private static string getPath()
        {
            return Api.GetWorkDir() + FILE_NAME;
        }

        private static XDocument sDoc;
        private static string sDocStamp;

        /// <summary>
        /// The file as last read; read again when the work directory or the file has changed.
        /// The caller holds the class lock.
        /// </summary>
        private static XDocument load()
        {
            string path = getPath();
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
            {
                return null;
            }
            string stamp = path + "|" + file.LastWriteTimeUtc.Ticks + "|" + file.Length;
            if (sDoc == null || stamp != sDocStamp)
            {
                sDoc = XDocument.Load(path);
                sDocStamp = stamp;
            }
            return sDoc;
        }

        private static string getString(string key)
        {
            lock (typeof(Q1MetaUtils))
            {
                XDocument doc = load();
                XElement element = doc == null ? null : doc.Root.Element(key);
                return element == null ? "" : element.Value.Trim();
            }
        }

        private static int getInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(getString(key), out value) ? value : defaultValue;
        }

        private static void setString(string key, string value)
        {
            lock (typeof(Q1MetaUtils))
            {
                XDocument doc = load() ?? new XDocument(new XElement("SdkConfig"));
                doc.Root.SetElementValue(key, value);
                doc.Save(getPath());
            }
        }

        public static string appId() { return getString(MetaConstants.KEY_APPID); }
        public static string appKey() { return getString(MetaConstants.KEY_APPKEY); }
        public static string pid() { return getString(MetaConstants.KEY_PID); }
        public static string iversion() { return getString(MetaConstants.KEY_VERSION); }

        /// <summary>
        /// The environment set in the file, -1 when it sets none.
        /// </summary>
        public static int getEnvironment() { return getInt(MetaConstants.KEY_ENVIRONMENT, -1); }

        /// <summary>
        /// Where Q1Sdk.Trace sends a message: 0 the local log, 1 BugTrace, 2 both.
        /// </summary>
        public static int getTraceType() { return getInt(MetaConstants.KEY_BugTrace_TraceType, 0); }

        public static string thinkingAppId() { return getString(MetaConstants.KEY_THINKING_APPID); }
        public static string thinkingServerUrl() { return getString(MetaConstants.KEY_THINKING_URL); }

        public static string tencentSecretKey() { return getString(MetaConstants.KEY_TENCENT_LOG_SECRET); }
        public static string tencentReportUrl() { return getString(MetaConstants.KEY_TENCENT_REPORT_URL); }
        public static string tencentAppId() { return getString(MetaConstants.KEY_TENCENT_APPID); }
        public static string tencentAppName() { return getString(MetaConstants.KEY_TENCENT_APPNAME); }
        public static string tencentRetryTimes() { return getString(MetaConstants.KEY_TENCENT_RETRY_TIMES); }
        public static string tencentLogName() { return getString(MetaConstants.KEY_TENCENT_LOGNAME); }

        public static string YouyiwanAppId() { return getString(MetaConstants.KEY_YOUYIWAN_APPID); }
        public static string YouyiwanAppKey() { return getString(MetaConstants.KEY_YOUYIWAN_APPKEY); }
        public static string YouyiwanReportUrl() { return getString(MetaConstants.KEY_YOUYIWAN_REPORT_URL); }
        public static string YouyiwanPayKey() { return getString(MetaConstants.KEY_YOUYIWAN_PAYKEY); }
        public static string YouyiwanChannel() { return getString(MetaConstants.KEY_YOUYIWAN_CHANNEL); }
        public static string YouyiwanName() { return getString(MetaConstants.KEY_YOUYIWAN_NAME); }

        public static string AOChuangAppId() { return getString(MetaConstants.KEY_AOCHUANG_APPID); }
        public static string AOChuangAppKey() { return getString(MetaConstants.KEY_AOCHUANG_APPKEY); }
        public static string AOChuangReportUrl() { return getString(MetaConstants.KEY_AOCHUANG_REPORT_URL); }
        public static string AOChuangGID() { return getString(MetaConstants.Key_AOCHUANG_GID); }
        public static string AOChuangOLDSID() { return getString(MetaConstants.Key_AOCHUANG_OLDSID); }
        public static string AOChuangDEPT() { return getString(MetaConstants.Key_AOCHUANG_DEPT); }

        /// <summary>
        /// Writes the 360 channel's old server id back into the file.
        /// </summary>
        public static void SetAOChuangOLDSID(string oldSid)
        {
            setString(MetaConstants.Key_AOCHUANG_OLDSID, oldSid);
        }

        /// <summary>
        /// The third-party log channels turned on by Q1_THIRDPARTYCHANNEL, a comma-separated list
        /// of channel numbers, each mapped to its place in the list; null when the key is empty.
        /// </summary>
        public static Dictionary<EMThirdPartyChannel, int> GetThirdParty()
        {
            string text = getString(MetaConstants.KEY_THIRDPARTYCHANNEL);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            Dictionary<EMThirdPartyChannel, int> channels = new Dictionary<EMThirdPartyChannel, int>();
            foreach (string item in text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int channel;
                if (int.TryParse(item.Trim(), out channel) && !channels.ContainsKey((EMThirdPartyChannel)channel))
                {
                    channels.Add((EMThirdPartyChannel)channel, channels.Count);
                }
            }
            return channels;
        }

        /// <summary>
        /// The device id sent with every request (DeviceManager: the id the game set, else the
        /// MAC address).
        /// </summary>
        public static string uuid()
        {
            return IOC.GetService<DeviceManager>().getUuid();
        }
    }
}
