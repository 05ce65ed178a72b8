/*
 * Gathers the literal parameter and header names used when building requests, as static string
 * fields, so call sites can share one spelling for each key.
 */
namespace WinSDK.Client
{
    public class RequestKeys
    {
        public static string BODY = "body";
        public static string APP_ID = "appid";
        /// <summary>
        /// PID holds lowercase pid while PID_ further down holds uppercase PID. The two strings
        /// differ, so choose the field whose exact spelling the receiving side expects.
        /// </summary>
        public static string PID = "pid";
        public static string CLIENTTYPE = "clienttype";
        public static string REALNAME = "realname";
        public static string IDENTITYNUMBER = "identitynumber";
        public static string ACCOUNT = "account";
        public static string ISBIND = "isbind";
        public static string MOBILE = "mobile";
        public static string CAPTCHATYPE = "captchatype";
        public static string CAPTCHA = "captcha";
        public static string REFRESHTOKEN = "refreshtoken";
        public static string ACCESSTOKEN = "accesstoken";
        public static string REFRESH = "refresh";
        public static string UUID = "uuid";
        /// <summary>
        /// Unlike most entries, this value keeps the capitalized form used for the HTTP
        /// Authorization header.
        /// </summary>
        public static string AUTHORIZATION = "Authorization";
        public static string PWD = "password";
        public static string SIGN = "sign";
        public static string TIMESTAMP = "timestamp";
        public static string TOKEN = "token";
        /// <summary>
        /// GAMEID, PAYNUM, ORDERITEM, ORDERNO, ORDERSIFN, USER_ID, PID_, DeveloperPayload and
        /// ISCUSTUMER_REGISTER hold mixed-case or uppercase values, unlike the all-lowercase
        /// majority.
        /// </summary>
        public static string GAMEID = "GameID";
        public static string PAYNUM = "PayNum";
        public static string BANKCODE = "bankcode";
        public static string WEIXIN = "weixin";
        public static string ALIPAY = "alipay";
        public static string JSONCALLBACK = "jsoncallback";
        public static string JSON = "json";
        public static string ORDERITEM = "OrderItem";
        public static string ORDERNO = "OrderNO";
        public static string ORDERSIFN = "OrderSign";
        public static string SERVERID = "serverid";
        public static string TIME = "time";
        public static string RTYPE = "rtype";
        public static string SESSION = "session";
        public static string USER_ID = "UserID";
        /// <summary>
        /// ACTORID and ACTOR_ID hold the same string actorid, so either field produces an identical
        /// key.
        /// </summary>
        public static string ACTORID = "actorid";
        public static string PID_ = "PID";
        public static string DeveloperPayload = "developerPayload";
        public static string ENCRYPTFLAG = "encryptflag";
        public static string ISCUSTUMER_REGISTER = "isCustumerRegister";
        public static string ACTOR_ID = "actorid";
        public static string WORLD_ID = "worldid";
        public static string REDPACKET_ID = "redpacketid";
        public static string CODE = "code";
        public static string AMOUNT = "amount";
        public static string WITHDRAW_TYPE = "withdrawtype";
        public static string REWARD_ID_LIST = "rewardidlist";
    }
}
