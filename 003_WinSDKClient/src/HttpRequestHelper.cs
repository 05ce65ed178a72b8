/*
 * Builds signed requests to the SDK server's config, account, captcha, binding, session and
 * profile endpoints and sends them through HttpUtils. Most endpoint methods take a fresh set of
 * common params from getPublicParams and put their own fields in a body map. putSignParams then
 * adds an HMAC SIGN to those params, and wrapperUrl appends the params as the query string of
 * Router.makeUrl(cmd). Signing usually comes before wrapperUrl so the sign ends up in the URL. The
 * WithHeaders senders add the bearer token stored by setHeaders, so setHeaders must run before any
 * call that needs the token. order follows its own path: it builds unsigned params and hands its
 * callback straight to HttpUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WinSDK.Common;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
namespace WinSDK.Client {
    public class HttpRequestHelper {
        /// <summary>
        /// Passed as the isShowLoading flag: sShowLoading for user-facing actions, sUnShowLoading
        /// for background calls.
        /// </summary>
        private static bool sShowLoading = true;
        private static bool sUnShowLoading = false;
        /// <summary>
        /// Static and shared by every request that sends headers; it holds only what setHeaders
        /// writes.
        /// </summary>
        private static Dictionary<String, Object> mHeaders = new Dictionary<string, object>();

        /// <summary>
        /// Signs a copy that also holds the JSON body under BODY, so the body is covered by the
        /// signature but is not added to the query. A non-null empty bodyMap is still serialized
        /// and included, which guestLogin relies on. SIGN is added to the caller's paras. Because
        /// Add throws on a duplicate key, each paras dictionary can be signed only once, and it
        /// must not already contain BODY.
        /// </summary>
        private static String putSignParams(Dictionary<string, object> paras, Dictionary<string, object> bodyMap) {
            Dictionary<string, object> tempParams = new Dictionary<string, object>();
            tempParams.PutAll(paras);
            if (bodyMap != null) {
                string body = JsonUtils.ObjectToJson(bodyMap);
                tempParams.Add(RequestKeys.BODY, body);
            }
            
            // Ordinal ordering compares raw char codes, so "Z" sorts before "a". The server must
            // order the keys the same way to get a matching HMAC.
            tempParams = tempParams.OrderBy(s=>s.Key, StringComparer.Ordinal).ToDictionary(s=>s.Key, s=>s.Value);
            String sign = StringUtil.convertMap2String(tempParams);
            String hmacBase64Str = HMACSHA256Helper.sha256_HMAC(sign, Q1MetaUtils.appKey());//base64加密
            paras.Add(RequestKeys.SIGN, hmacBase64Str);
            urlEncodeParams(paras);
            return hmacBase64Str;
        }

        /// <summary>
        /// Same as putSignParams except that the JSON body is percent-encoded with UrlEncode before
        /// signing, and a null or empty bodyMap adds no BODY entry at all.
        /// </summary>
        private static String putSignParamsWithUrlEncode(Dictionary<string, object> paras, Dictionary<string, object> bodyMap) {
            Dictionary<string, object> tempParams = new Dictionary<string, object>();
            tempParams.PutAll(paras);
            if(bodyMap!=null && bodyMap.Count>0) {
                string body = JsonUtils.ObjectToJson(bodyMap);
                tempParams.Add(RequestKeys.BODY, UrlEncode(body));
            }
            
            tempParams = tempParams.OrderBy(s=>s.Key, StringComparer.Ordinal).ToDictionary(s=>s.Key, s=>s.Value);
            String sign = StringUtil.convertMap2String(tempParams);
            String hmacBase64Str = HMACSHA256Helper.sha256_HMAC(sign, Q1MetaUtils.appKey());//base64编码
            paras.Add(RequestKeys.SIGN, hmacBase64Str);
            urlEncodeParams(paras);
            return hmacBase64Str;
        }

        /// <summary>
        /// Encodes one char at a time with HttpUtility.UrlEncode and upper-cases any escape. For
        /// example "/" becomes "%2F", a space becomes "+", and "é" becomes "%C3%A9". Characters
        /// that do not change are kept as they are.
        /// </summary>
        public static String UrlEncode(String str) {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < str.Length; i++) {
                var v = str[i].ToString();
                string c = HttpUtility.UrlEncode(v);
                if(v==c) 
                    builder.Append(v);
                else 
                    builder.Append(c.ToUpper());
            }
            return builder.ToString();
        }

        private static void urlEncodeParams(Dictionary<string, object> paras) {
        }

        /// <summary>
        /// Returns a new dictionary on every call, so the SIGN added during signing never carries
        /// over to another request. The timestamp is taken at build time.
        /// </summary>
        private static Dictionary<String, Object> getPublicParams() {
            Dictionary<String, Object> paras = new Dictionary<String, Object>();
            paras.Add(RequestKeys.PID, Q1MetaUtils.pid());
            paras.Add(RequestKeys.APP_ID, Q1MetaUtils.appId());
            String uuid = Q1MetaUtils.uuid();
            paras.Add(RequestKeys.UUID, uuid);
            paras.Add(RequestKeys.CLIENTTYPE, 4);
            paras.Add(RequestKeys.TIMESTAMP, TimeUtils.getNowTimeStamp());
            paras.Add(RequestKeys.ENCRYPTFLAG, 16);
            return paras;
        }

        /// <summary>
        /// Captures paras as they are at call time, so only entries added before this call appear
        /// in the URL.
        /// </summary>
        private static String wrapperUrl(String cmd, Dictionary<string, object> paras) {
            String url = Router.makeUrl(cmd);
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            builder.Append("?");
            builder.Append(WinSDK.Common.Def.Utils.StringUtil.convertMap2String(paras));
            return builder.ToString();
        }

        /// <summary>
        /// Overwrites the single Authorization entry, so every header-carrying request uses the
        /// token from the last call.
        /// </summary>
        public static void setHeaders(string token) {
            mHeaders[RequestKeys.AUTHORIZATION] = "Bearer " + token;//代表token认证
        }

        /**
         * 账号相关模块
         */
        public static void getConfig(InnerCallback<ConfigEntity> callback) {
            // The URL is built before signing, so SIGN is only in paras, which are handed to
            // getJson.
            Dictionary<string, object> paras = getPublicParams();
            string url = wrapperUrl("appsetting", paras);
            putSignParams(paras, null);
            HttpRequestHelper.getJson(url, sUnShowLoading, paras, callback);
        }
        
        /// <summary>
        /// Name and ID number are sent as UTF-8 Base64. This is the only caller of the url-encoding
        /// signer, and it sends a PATCH with the token header.
        /// </summary>
        public static void idAuth(String realName, String idCard, InnerCallback<String> callback) {
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            String name = Convert.ToBase64String(Encoding.UTF8.GetBytes(realName));
            bodyMap.Add(RequestKeys.REALNAME, name);
            String number = Convert.ToBase64String(Encoding.UTF8.GetBytes(idCard));
            bodyMap.Add(RequestKeys.IDENTITYNUMBER, number);
            Dictionary<string, object> paras = getPublicParams();
            
            putSignParamsWithUrlEncode(paras, bodyMap);
            String url = wrapperUrl("profile/bind/realname", paras);
            
            HttpRequestHelper.patchJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        public static void guestLogin(InnerCallback<LoginEntity> callback) {
            Dictionary<string, object> paras = getPublicParams();
            // Signs with an empty body map and posts a separate empty map.
            putSignParams(paras, new Dictionary<string, object>());
            String getLoginUrl = wrapperUrl("accounts/action/login/visitor", paras);
            HttpRequestHelper.postJson(getLoginUrl, sUnShowLoading, new Dictionary<string, object>(), callback);//post空
        }

        /// <summary>
        /// Only the password is Base64-encoded; the account is sent as typed.
        /// </summary>
        public static void loginByPassword(String account, String password, InnerCallback<LoginEntity> callback) {
            Dictionary<string, object> paras = getPublicParams();
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            String psd = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            bodyMap.Add(RequestKeys.PWD, psd);
            putSignParams(paras, bodyMap);
            String getLoginUrl = wrapperUrl("accounts/action/login/account", paras);
            
            HttpRequestHelper.postJson(getLoginUrl, sShowLoading, bodyMap, callback);
        }

        public static void registerByPassword(String username, String password, bool isBind, InnerCallback<LoginEntity> callback) {
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, username);
            Dictionary<string, object> paras = getPublicParams();
            String psd = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            bodyMap.Add(RequestKeys.PWD, psd);
            bodyMap.Add(RequestKeys.ISBIND, isBind);
            putSignParams(paras, bodyMap);
            String getRegisterWithPsdUrl = wrapperUrl( "accounts/action/register/account", paras);

            // isBind sends the token header, so binding registration needs setHeaders first.
            if(isBind) {
                HttpRequestHelper.postJsonWithHeaders(getRegisterWithPsdUrl, sShowLoading, bodyMap, callback);
            } else {
                HttpRequestHelper.postJson(getRegisterWithPsdUrl, sShowLoading, bodyMap, callback);
            }
        }


        /**
         * 登录注册，绑定模块
         */
        /**
         * @param mobile
         * @param captchaType 验证码类型,0-登录,1-绑定,2-找回密码,3-实名,4-确认联系方式(置空邮箱),5-新设动态密码(不会绑定切换账号登录)
         * @param callback
         */
        public static void getCaptcha(String mobile, int captchaType, InnerCallback<string> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            String temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(mobile));
            bodyMap.Add(RequestKeys.MOBILE, temp);
            bodyMap.Add(RequestKeys.CAPTCHATYPE, captchaType);
            
            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("captchas/action/send", paras);
            // Types 1 and 4 are sent without the token header; every other type carries it.
            if (captchaType == 1 || captchaType == 4) {
                HttpRequestHelper.postJson(url, sShowLoading, bodyMap, callback);
            } else
                HttpRequestHelper.postJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        /// <summary>
        /// Unlike getCaptcha, the account is sent without Base64 and never carries the token
        /// header.
        /// </summary>
        public static void getSendCaptcha(String account, int type, InnerCallback<string> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            bodyMap.Add(RequestKeys.CAPTCHATYPE, type);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("captchas/action/send/account", paras);
            HttpRequestHelper.postJson(url, sShowLoading, bodyMap, callback);
        }

        /**
         * 登录注册，绑定模块
         */
        public static void checkMobile(String token, String mobile, InnerCallback<int> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.TOKEN, token);
            bodyMap.Add(RequestKeys.MOBILE, mobile);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("accounts/action/mobile/validate", paras);
            HttpRequestHelper.postJson(url, sUnShowLoading, bodyMap, callback);
        }

        /// <summary>
        /// The account goes into the signed query params rather than a body, and the request is
        /// sent as a GET.
        /// </summary>
        public static void checkUserNameExist(String userName, InnerCallback<Boolean> callback) {

           
            Dictionary<string, object> paras = getPublicParams();
            paras.Add(RequestKeys.ACCOUNT, userName);
            putSignParams(paras, null);
            String url = wrapperUrl("accounts/action/exist", paras);
            getJson(url, sUnShowLoading, paras, callback);
        }

        /// <summary>
        /// Builds its own parameter set with no public params and no SIGN, taking uuid from
        /// Q1Utils. type 1 picks WEIXIN, and every other value, including 2, picks ALIPAY. The
        /// given ResponseCallback is passed to HttpUtils directly, without a Builder wrapper.
        /// </summary>
        public static void order(int type, int serverId, String roleId, String userId, string money, string orderItem, string orderNo, string orderSign, string developerPayload, ResponseCallback<OrderEntity> callback) {
            Dictionary<string, object> paras = new Dictionary<string, object>();
            

            paras.Add(RequestKeys.GAMEID, Q1MetaUtils.appId());
            paras.Add(RequestKeys.PID_, Q1MetaUtils.pid());
            paras.Add(RequestKeys.UUID, Q1Utils.uuid());
            paras.Add(RequestKeys.USER_ID, userId);
            paras.Add(RequestKeys.PAYNUM, money);
            if (type == 1) {
                paras.Add(RequestKeys.BANKCODE, RequestKeys.WEIXIN);
            } else if (type == 2) {
                paras.Add(RequestKeys.BANKCODE, RequestKeys.ALIPAY);
            } else {
                paras.Add(RequestKeys.BANKCODE, RequestKeys.ALIPAY);  //DEFAULT PAY WAY 
            }
            paras.Add(RequestKeys.ACTORID, roleId);
            paras.Add(RequestKeys.JSONCALLBACK, RequestKeys.JSON);
            paras.Add(RequestKeys.ORDERITEM, orderItem);
            paras.Add(RequestKeys.ORDERNO, orderNo);
            paras.Add(RequestKeys.ORDERSIFN, orderSign);
            paras.Add(RequestKeys.SERVERID,serverId);
            paras.Add(RequestKeys.DeveloperPayload, developerPayload);
            paras.Add(RequestKeys.TIME, TimeUtils.getNowTimeStamp());

            String url = Router.makeUrl("MOrderAdd");

            WinSDK.Common.Def.Utils.HttpUtils.get<OrderEntity>(url, paras, callback);
        }

        /// <summary>
        /// The phone number is Base64-encoded and the captcha is sent as given. isBind chooses the
        /// header-carrying post, as in registerByPassword.
        /// </summary>
        public static void loginByCaptcha(String phone, String captcha, bool isBind, InnerCallback<LoginEntity> callback) {
            
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            String temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(phone));
            bodyMap.Add(RequestKeys.MOBILE, temp);
            bodyMap.Add(RequestKeys.CAPTCHA, captcha);
            bodyMap.Add(RequestKeys.ISBIND, isBind);
            
            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String loginUrl = wrapperUrl("accounts/action/login/mobile", paras);
            if(isBind) {
                HttpRequestHelper.postJsonWithHeaders(loginUrl, sShowLoading, bodyMap, callback);
            } else {
                HttpRequestHelper.postJson(loginUrl, sShowLoading, bodyMap, callback);
            }
        }

        /// <summary>
        /// This method and the bindingBy methods below all send the token header, so they need a
        /// logged-in session.
        /// </summary>
        public static void bindingCheck(String account, InnerCallback<BindingEntity> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/bind/check", paras);
            HttpRequestHelper.postJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }


        public static void bindingByPassword(String account, String password, InnerCallback<String> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            String temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            bodyMap.Add(RequestKeys.PWD, temp);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/bind/pwd", paras);
            HttpRequestHelper.postJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        public static void bindingByCaptcha(String account, String captcha, InnerCallback<string> callback) {
            
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            bodyMap.Add(RequestKeys.CAPTCHA, captcha);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/bind/captcha", paras);
            HttpRequestHelper.postJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }


        /**
         * 刷新SESSION
         */
        public static void refreshSession(InnerCallback<LoginEntity> callback, bool refresh) {
            // Both tokens are read from the UserManager resolved through IOC at call time.
            UserManager userManager = IOC.GetService<UserManager>();
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.REFRESHTOKEN, userManager.getRefreshToken());
            bodyMap.Add(RequestKeys.ACCESSTOKEN, userManager.getAccessToken());
            // The current time in milliseconds is added as a string, so the body, and with it the
            // signature, changes on every refresh call.
            if (refresh) {
                bodyMap.Add(RequestKeys.REFRESH, Api.currentTimeMillis().ToString());
            }
            
            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("tokens/action/refresh", paras);
            HttpRequestHelper.postJson(url, sUnShowLoading, bodyMap, callback);
        }

        public static void PreventAddiction(InnerCallback<PreventAddictionResult> callback, bool refresh) {
            // Both tokens are signed as a body map, but the request is a GET that passes paras
            // with the token header.
            UserManager userManager = IOC.GetService<UserManager>();
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.REFRESHTOKEN, userManager.getRefreshToken());
            bodyMap.Add(RequestKeys.ACCESSTOKEN, userManager.getAccessToken());

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/prevent/addiction", paras);
            HttpRequestHelper.getJsonWithHeaders(url, sUnShowLoading, paras, callback);
        }

        /// <summary>
        /// pwd and captcha go into the body as passed, unlike findPassword and changePassword, so
        /// any encoding is up to the caller.
        /// </summary>
        public static void setAccount(String account, String pwd, String captcha, InnerCallback<string> callback) {
            
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            bodyMap.Add(RequestKeys.CAPTCHA, captcha);
            bodyMap.Add(RequestKeys.PWD, pwd);
            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/bind/mobile/account/set", paras);
            HttpRequestHelper.patchJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        /// <summary>
        /// Sends the password as UTF-8 Base64 over PATCH with the token header.
        /// </summary>
        public static void findPassword(String account, String password, String captcha, InnerCallback<string> callback) {
            
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            String temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            bodyMap.Add(RequestKeys.PWD, temp);
            bodyMap.Add(RequestKeys.CAPTCHA, captcha);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/find/pwd", paras);
            HttpRequestHelper.patchJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        public static void changePassword(String password, InnerCallback<string> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            string temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            bodyMap.Add(RequestKeys.PWD, temp);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl( "profile/change/pwd", paras);
            HttpRequestHelper.patchJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        /// <summary>
        /// The mobile number is Base64-encoded and the request is a PATCH with the token header.
        /// </summary>
        public static void bingMobile(String mobile, String captcha, bool isCustumerRegister, InnerCallback<string> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            String temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(mobile));
            bodyMap.Add(RequestKeys.MOBILE, temp);
            bodyMap.Add(RequestKeys.CAPTCHA, captcha);
            bodyMap.Add(RequestKeys.ISCUSTUMER_REGISTER, isCustumerRegister);

            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("profile/bind/mobile", paras);
            HttpRequestHelper.patchJsonWithHeaders(url, sShowLoading, bodyMap, callback);
        }

        /// <summary>
        /// The token is sent as given. isBind chooses whether the token header is sent.
        /// </summary>
        public static void quicklyMobile(String token, bool isBind, InnerCallback<LoginEntity> callback) {

            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.TOKEN, token);
            bodyMap.Add(RequestKeys.ISBIND, isBind);
            
            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("accounts/action/login/quickly", paras);
            if(isBind) {
                HttpRequestHelper.postJsonWithHeaders(url, sShowLoading, bodyMap, callback);
            } else {
                HttpRequestHelper.postJson(url, sShowLoading, bodyMap, callback);
            }
        }

        /**
         * 校验验证码
         * @param account
         * @param captcha
         * @param captchaType "0,默认; 1,注册; 2,重设密码邮箱; 3,绑定新账号, 4, 重设密码手机, 5, 重设密码邮箱 6,一键登录图片校验"
         * @param callback
         */
        public static void checkCaptcha(String account, String captcha, int captchaType, InnerCallback<string> callback) {
            
            Dictionary<string, object> bodyMap = new Dictionary<string, object>();
            bodyMap.Add(RequestKeys.ACCOUNT, account);
            bodyMap.Add(RequestKeys.CAPTCHA, captcha);
            bodyMap.Add(RequestKeys.CAPTCHATYPE, captchaType);
            Dictionary<string, object> paras = getPublicParams();
            putSignParams(paras, bodyMap);
            String url = wrapperUrl("captchas/action/check", paras);
            HttpRequestHelper.postJson(url, sShowLoading, bodyMap, callback);
        }

        /// <summary>
        /// Each sender below wraps the caller's InnerCallback into a ResponseCallback with its URL,
        /// loading flag, method label and paras. Only the WithHeaders variants and this PATCH pass
        /// mHeaders.
        /// </summary>
        public static void patchJsonWithHeaders<T>(string url, bool isShowLoding, Dictionary<String, Object> paras, InnerCallback<T> callback) {
            WinSDK.Common.Def.Utils.HttpUtils.patchJson(url, paras, mHeaders, getDefaultResponseCallback<T>(url, isShowLoding, "patch", paras, callback));
        }

        public static void postJson<T>(string url, bool isShowLoding, Dictionary<String, Object> paras, InnerCallback<T> callback) {
            WinSDK.Common.Def.Utils.HttpUtils.postJson(url, paras, getDefaultResponseCallback<T>(url, isShowLoding, "post", paras, callback));
        }

        public static void postJsonWithHeaders<T>(string url, bool isShowLoding, Dictionary<String, Object> paras, InnerCallback<T> callback) {
            WinSDK.Common.Def.Utils.HttpUtils.postJson(url, paras, mHeaders, getDefaultResponseCallback<T>(url, isShowLoding, "post", paras, callback));
        }

        public static void getJson<T>(string url, bool isShowLoding, Dictionary<String, Object> paras, InnerCallback<T> callback) {
            WinSDK.Common.Def.Utils.HttpUtils.get(url, paras, getDefaultResponseCallback<T>(url, isShowLoding, "get", paras, callback));
        }

        public static void getJsonWithHeaders<T>(string url, bool isShowLoading, Dictionary<String, Object> paras, InnerCallback<T> callback) {
            TRACE.DebugLog("getJsonWithHeaders to url:" + url + ", mHeaders: " + mHeaders.ToString());
            WinSDK.Common.Def.Utils.HttpUtils.get(url, paras, mHeaders, getDefaultResponseCallback<T>(url, isShowLoading, "get", paras, callback));
        }

        /// <summary>
        /// The method string is only a label stored in the Builder. The HTTP verb itself comes from
        /// which HttpUtils call is made.
        /// </summary>
        private static ResponseCallback<T> getDefaultResponseCallback<T>(string url, bool isShowLoading, string method, Dictionary<string, object> paras, InnerCallback<T> callback) {
            return new Builder<T>().SetUrl(url).SetIsShowLoading(isShowLoading).SetMethod(method).SetCallback(callback).SetParas(paras).builder();
        }
    }
}
