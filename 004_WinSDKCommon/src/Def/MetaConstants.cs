/*
 * Lists key strings for configuration values: the third-party channel, the SDK's own app id, key,
 * debug, version and environment settings, and provider-specific ids, secrets and report
 * addresses. Every value starts with Q1_, and a lookup must match the string value, not the field
 * name.
 */
namespace WinSDK.Common.Def
{

    public class MetaConstants
    {
        public const string KEY_THIRDPARTYCHANNEL = "Q1_THIRDPARTYCHANNEL";
        public const string KEY_YOUYIWAN_APPID = "Q1_YOUYIWAN_APPID";
        public const string KEY_YOUYIWAN_APPKEY = "Q1_YOUYIWAN_APPKEY";
        public const string KEY_YOUYIWAN_PAYKEY = "Q1_YOUYIWAN_PAYKEY";
        public const string KEY_YOUYIWAN_CHANNEL = "Q1_YOUYIWAN_CHANNEL";
        public const string KEY_YOUYIWAN_NAME = "Q1_YOUYIWAN_NAME";
        public const string KEY_YOUYIWAN_REPORT_URL = "Q1_YOUYIWAN_REPORT_URL";
        public const string KEY_APPID = "Q1_APPID";
        public const string KEY_APPKEY = "Q1_APPKEY";
        public const string KEY_DEBUG = "Q1_DEBUG";
        /// <summary>
        /// KEY_PID, KEY_RADID and KEY_RSID map to mixed-case values such as Q1_Pid, unlike most
        /// keys here, which are upper case; a case-sensitive lookup needs this exact spelling.
        /// </summary>
        public const string KEY_PID = "Q1_Pid";
        public const string KEY_RADID = "Q1_Radid";
        public const string KEY_RSID = "Q1_Rsid";
        public const string KEY_THINKING_APPID = "Q1_THINKING_APPID";
        public const string KEY_THINKING_URL = "Q1_THINKING_URL";
        public const string KEY_SENSORS_SERVER_URL = "Q1_SENSORS_SERVER_URL";
        public const string KEY_TENCENT_LOG_SECRET = "Q1_TENCENT_LOG_SECRET";
        public const string KEY_TENCENT_REPORT_URL = "Q1_TENCENT_REPORT_URL";
        public const string KEY_TENCENT_APPID = "Q1_TENCENT_APPID";
        public const string KEY_TENCENT_APPNAME = "Q1_TENCENT_APPNAME";
        public const string KEY_TENCENT_RETRY_TIMES = "Q1_TENCENT_RETRY_TIMES";
        /// <summary>
        /// KEY_TENCENT_LOGNAME maps to Q1_LOGNAME, without the provider part found in the other
        /// keys of its group.
        /// </summary>
        public const string KEY_TENCENT_LOGNAME = "Q1_LOGNAME";
        public const string KEY_VERSION = "Q1_VERSION";
        public const string KEY_TOUTIAO_APPID = "Q1_TOUTIAO_APPID";
        public const string KEY_KUAISHOU_APPID = "Q1_KUAISHOU_APPID";
        public const string KEY_KUAISHOU_APPNAME = "Q1_KUAISHOU_APPNAME";
        public const string KEY_BAIDU_SET_ID = "Q1_BAIDU_SET_ID";
        public const string KEY_BAIDU_APP_SECRET = "Q1_BAIDU_APP_SECRET";
        public const string KEY_TENCENT_SET_ID = "Q1_TENCENT_SET_ID";
        public const string KEY_ENVIRONMENT = "Q1_ENVIRONMENT";
        /// <summary>
        /// Mixed case appears in both the field name and the value, Q1_BugTrace_TraceType.
        /// </summary>
        public const string KEY_BugTrace_TraceType = "Q1_BugTrace_TraceType";

        public const string KEY_TENCENT_APP_SECRET = "Q1_TENCENT_APP_SECRET";

        public const string KEY_AOCHUANG_REPORT_URL = "Q1_AOCHUANG_REPORT_URL";
        public const string KEY_AOCHUANG_APPID = "Q1_AOCHUANG_APPID";
        public const string KEY_AOCHUANG_APPKEY = "Q1_AOCHUANG_APPKEY";
        /// <summary>
        /// These three fields use the prefix Key_ instead of KEY_. Only the field names differ; the
        /// values keep the Q1_AOCHUANG_ pattern.
        /// </summary>
        public const string Key_AOCHUANG_GID = "Q1_AOCHUANG_GID";
        public const string Key_AOCHUANG_OLDSID = "Q1_AOCHUANG_OLDSID";
        public const string Key_AOCHUANG_DEPT = "Q1_AOCHUANG_DEPT";

    }
}
