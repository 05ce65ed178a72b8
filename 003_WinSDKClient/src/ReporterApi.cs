/*
 * Sends game analytics through two independent channels. BcReporter builds flat key/value records
 * from Q1Utils device and app identifiers plus role fields, which come from the event or fall back
 * to values stored in ReportSpUtils. It signs a fixed subset of those values with an MD5 over
 * their underscore-joined text plus Q1Utils.appLogKey(), and posts each record as JSON through
 * HttpHelperRetry on a new thread. ThinkingReporter maps role and lifecycle callbacks onto
 * ThinkingAnalyticsAPI events and user-profile set, set-once and add calls, all addressed by the
 * appid of one static token. init must run before login or any report, because creating that token
 * needs the config init stores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using WinSDK.Client;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    /// <summary>
    /// 数据上报
    /// </summary>
    public class BcReporter : IBcReporter
    {
        /// <summary>
        /// One retrying HTTP helper per BcReporter, named after the class. Every post reuses it,
        /// and Release frees it, so no report should be sent after Release.
        /// </summary>
        private readonly HttpHelperRetry m_HttpHelperRetry;

        public BcReporter()
        {
            m_HttpHelperRetry = HttpHelperRetry.Create(typeof(BcReporter).Name);
        }

        //计算签名
        private static string sign(Dictionary<string, object> parameters)
        {
            // The ten values are joined with "_" in this fixed order with the key appended, then
            // MD5-hashed. With PID 7, APPID 9, OS "Windows" and empty MOD and VER, the plain text
            // starts "7_9_Windows___". The indexers throw KeyNotFoundException if a key is absent,
            // so call this only on a dictionary filled by getPublicProperties.
            string key = Q1Utils.appLogKey();

            var to_signs = new string[]{
                parameters["PID"].ToString(),
                parameters["APPID"].ToString(),
                parameters["OS"].ToString(),
                parameters["MOD"].ToString(),
                parameters["VER"].ToString(),
                parameters["MAC"].ToString(),
                parameters["UUID"].ToString(),
                parameters["RADID"].ToString(),
                parameters["RSID"].ToString(),
                parameters["StartTime"].ToString(),
                key.ToString()
            };
            string signPlain = string.Join("_", to_signs);
            return DigestUtils.getMD5(signPlain);
        }

        /// <summary>
        /// 获取公共参数
        /// </summary>
        private Dictionary<string, object> getPublicProperties()
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("APPID", Q1Utils.getAppId());
            parameters.Add("OS", "Windows");
            parameters.Add("MOD", "");
            parameters.Add("VER", "");
            parameters.Add("UUID", Q1Utils.uuid());
            parameters.Add("RADID", Q1Utils.radid());
            parameters.Add("RSID", Q1Utils.rsid());
            parameters.Add("PID", Q1Utils.getPid());
            // StartTime is read once here and is both sent and signed, so the signed value always
            // matches the one posted.
            parameters.Add("StartTime", TimeUtils.getNowTimeStamp());
            parameters.Add("MAC", Q1Utils.getLocalMac());
            parameters.Add("Location", Q1Utils.location());
            parameters.Add("ConnType", Q1Utils.connectionType());
            parameters.Add("oaid", Q1Utils.getOaid());
            parameters.Add("imei1", Q1Utils.imei());
            parameters.Add("ActorID", ReportSpUtils.id());
            return parameters;
        }

        //额外参数
        private void putExtra(Dictionary<string, object> parameters)
        {
            putExtra(parameters, null);
        }

        //额外参数
        private void putExtra(Dictionary<string, object> parameters, string sz_message)
        {
            // Parses "k=v;k=v" text into ExtInfo. "a=1;b=2;c=d=e;x;" keeps a="1" and b="2";
            // "c=d=e" splits into three parts, and "x" and the empty tail after the last ";" split
            // into one part, so all three are skipped.
            Dictionary<string, object> dictExtInfo = new Dictionary<string, object>();
            try
            {
                //传入的参数
                if (!TextUtils.isEmpty(sz_message))
                {
                    string[] results = sz_message.Split(';');
                    foreach (var element in results)
                    {
                        if (element == null)
                            continue;

                        string[] items = element.Split('=');
                        if (items.Length != 2)
                            continue;

                        string k = items[0];
                        string v = items[1];

                        if (k == null || v == null)
                            continue;

                        // Indexer assignment, not Add, so a key repeated in the message keeps its
                        // last value instead of throwing.
                        dictExtInfo[k] = v;
                    }
                }

                //目前是在透传数据
                dictExtInfo["isSimulator"] = Q1Utils.isSimulator();
                //gsc2.5新增字段，用于sdk区分自有渠道和第三方渠道
                dictExtInfo["sdkver"] = Q1Utils.getVersion();
                string packageName = "BcReporter-packageName";
                dictExtInfo["packageName"] = packageName;
                dictExtInfo["_WindwosID"] = Q1Utils.androidId();

                //新增userId
                dictExtInfo["userId"] = Q1Utils.getUserId();
            }
            catch (Newtonsoft.Json.JsonException)
            {
                TRACE.ErrorLn("BcReporter-putExtra-JsonException");
            }

            // ExtInfo is added after the try, so it is present even when a JsonException was
            // caught. Add throws if ExtInfo already exists, so each dictionary gets exactly one
            // putExtra call.
            parameters.Add("ExtInfo", JsonUtils.ObjectToJson(dictExtInfo));
        }

        //角色相关接口共用参数
        private Dictionary<string, object> getRoleParams(int serverId,
           string sz_roleId, string sz_actorName, int actorLevel, string sz_user, string sz_action, string sz_message)
        {
            // Each role field falls back to the stored snapshot when the event leaves it unset.
            // serverId 0 or negative becomes ReportSpUtils.serverId(), an empty role id becomes
            // ReportSpUtils.id(), and actorLevel 0 becomes ReportSpUtils.level().
            var parameters = new Dictionary<string, object>();
            parameters.Add("APPID", Q1Utils.getAppId());
            parameters.Add("ServerID", serverId > 0 ? serverId : ReportSpUtils.serverId());
            parameters.Add("ActorID", TextUtils.isEmpty(sz_roleId) ? ReportSpUtils.id() : sz_roleId);
            parameters.Add("ActorName", TextUtils.isEmpty(sz_actorName) ? ReportSpUtils.name() : sz_actorName);
            parameters.Add("ActorLevel", actorLevel > 0 ? actorLevel : ReportSpUtils.level());
            parameters.Add("User", TextUtils.isEmpty(sz_user) ? Q1Utils.getUserId() : sz_user);
            parameters.Add("PID", Q1Utils.getPid());
            parameters.Add("IP", Q1Utils.getIpAddress(true));
            parameters.Add("MAC", Q1Utils.getLocalMac());
            parameters.Add("UUID", Q1Utils.uuid());
            parameters.Add("RADID", Q1Utils.radid());
            parameters.Add("RSID", Q1Utils.rsid());
            parameters.Add("LoginTime", TimeUtils.getNowTimeStamp());
            parameters.Add("Action", sz_action);

            //额外数据
            putExtra(parameters, sz_message);
            return parameters;
        }

        private void reportAppData(string sz_cmd, Dictionary<string, object> parameters)
        {
            // Every report starts its own thread, which builds the URL and posts, so the caller
            // never waits on the network. The dictionary is handed to that thread, so it must not
            // be changed after this call.
            Thread thread = new Thread(() =>
            {
                string url = Router.makeUrl(sz_cmd);
                reportAppDataInternal(url, parameters);
            });
            thread.Start();
        }

        /// <summary>
        /// 游戏开始相关
        /// </summary>
        public void trackStartEvent(EventParams eventParams)
        {
            string sz_action = eventParams.getAction();
            Dictionary<string, object> parameters = getPublicProperties();
            // The lowercase "action" key marks start logs; role logs use "Action" from
            // getRoleParams. reportAppDataInternal checks both keys to find the action for its
            // failure log.
            parameters.Add("action", sz_action); //标识收集时间
            // sign reads only its ten keys, so neither action nor the ExtInfo added afterwards is
            // covered by the signature.
            parameters.Add("Sign", sign(parameters));
            StringBuilder sb = new StringBuilder();
            // For onCreate the start count is prepended. With a count of 3 and extra "k=v",
            // putExtra receives "startNum=3;k=v", and both pairs land in ExtInfo.
            if ("onCreate".Equals(sz_action))
            {
                sb.Append("startNum=" + Q1SpUtils.getStartNum() + ";");
            }
            sb.Append(eventParams.getExtra());
            putExtra(parameters, sb.ToString());
            reportAppData("AppLog/AddAppStartLog", parameters);
        }

        /// <summary>
        /// 游戏角色相关接口
        /// </summary>
        public void trackUserEvent(EventParams eventParams)
        {
            // The parameters are built before the logout branch below wipes the stored role.
            // Fallback fields therefore still describe the role that is logging out.
            Dictionary<string, object> parameters = getRoleParams(eventParams.getServerId(), eventParams.getRoleId(), eventParams.getRoleName(),
                    eventParams.getRoleLevel(), eventParams.getUserId(), eventParams.getAction(), eventParams.getExtra());
            string sz_action = eventParams.getAction();
            // An empty action sends nothing and tracks nothing, although the parameters above were
            // already built.
            if (TextUtils.isEmpty(eventParams.getAction()))
            {
                return;
            }
            //事件统计
            if (eventParams.getAction().Equals("selectServer"))
            {
                //选择区服
                ReportHelper.track(ReportConstants.Q1_SELECT_SERVER);
            }
            // The checks are independent ifs using case-sensitive Equals, so "Login" matches none
            // of them. A matched action fires its ReportHelper.track before the shared post below.
            if (eventParams.getAction().Equals("create"))
            {
                //创建角色
                ReportHelper.track(ReportConstants.Q1_CREATE_ROLE);
            }
            // On logout, online time is reported first, then the role-login flag is cleared and
            // the stored role info removed. Later role reports fall back to whatever ReportSpUtils
            // still holds.
            if (eventParams.getAction().Equals("logout"))
            {
                //就上报在线时长
                IOC.GetService<OnlineTimeManager>().reportOnlineTimeInternal();
                Q1Sdk.sharedInstance().setRoleLogin(false);
                ReportSpUtils.clearRoleInfo();
            }
            if (eventParams.getAction().Equals("login"))
            {
                //角色登录
                ReportHelper.track(ReportConstants.Q1_ROLE_LOGIN);
                Q1Sdk.sharedInstance().setRoleLogin(true);
            }
            if (eventParams.getAction().Equals("upgrade"))
            {
                //角色升级
                ReportHelper.track(ReportConstants.Q1_ROLE_LEVEL_UP);
            }
            if (eventParams.getAction().Equals("userLogin"))
            {
                //SDK用户登录成功
                ReportHelper.track(ReportConstants.Q1_GET_USER_INFO_SUC);
            }
            if (eventParams.getAction().Equals("userLoginError"))
            {
                //SDK用户登录失败
                ReportHelper.track(ReportConstants.Q1_GET_USER_INFO_FAILED);
            }
            // The signature is computed only after every field, including any fallback ServerID,
            // is in place, so it covers the values actually posted.
            string sign = signRoleParams(parameters);
            parameters.Add("Sign", sign);
            reportAppData("AppLog/AddAppLoginLog", parameters);
        }

        private void reportAppDataInternal(string sz_url, Dictionary<string, object> parameters)
        {
            // Start logs carry "action" and role logs carry "Action". The value is used only to
            // label the failure log below.
            string sz_actionkey = "action";
            object obj_action = null;
            if (parameters.ContainsKey(sz_actionkey))
            {
                obj_action = parameters[sz_actionkey];
            }
            else
            {
                obj_action = parameters["Action"];
            }
            string sz_parameters = JsonUtils.ObjectToJson(parameters);
            TRACE.DebugLog("BcReporter reportAppDataInternal sz_parameters:" + JsonUtils.ConvertJsonString(sz_parameters));
            try
            {
                TRACE.DebugLog("BcReporter reportAppDataInternal url: " + sz_url);

                // A non-OK status is logged and not retried here. Exceptions are caught and logged
                // because an unhandled exception on a plain Thread would end the process.
                System.Net.HttpStatusCode code = m_HttpHelperRetry.SendPost<string>(sz_url , sz_parameters, "" , null);
                if (!code.Equals(System.Net.HttpStatusCode.OK))
                {
                    TRACE.DebugLog("数据上报失败, " + code + " , " + (obj_action != null ? obj_action.ToString() : null));
                }
            }
            catch (Exception e)
            {
                TRACE.ErrorLn(e.StackTrace);
                TRACE.ErrorLn(e.Message);
            }
        }

        /// <summary>
        /// 角色相关接口生成签名串
        /// 签名字符串格式为： 字段1值_字段2值_字段3值_应用APPKEY
        /// </summary>
        private static string signRoleParams(Dictionary<string, object> parameters)
        {
            // Yields APPID_MAC_UUID_RADID_RSID_LoginTime_ServerID_key. LoginTime and ServerID are
            // the exact values getRoleParams put in the dictionary, fallback server id included.
            string key = Q1Utils.appLogKey();
            var to_signs = new string[]{
                parameters["APPID"].ToString(),
                parameters["MAC"].ToString(),
                parameters["UUID"].ToString(),
                parameters["RADID"].ToString(),
                parameters["RSID"].ToString(),
                parameters["LoginTime"].ToString(),
                parameters["ServerID"].ToString(),
                key.ToString()
            };
            string signPlain = string.Join("_", to_signs);
            return DigestUtils.getMD5(signPlain);
        }

        public void Release()
        {
            m_HttpHelperRetry.Release();
        }
    }


    public class ThinkingReporter : IReporter
    {
        private Context m_Context;
        private InitConfig m_Config;
        //通过静态类存储TA初始化时，实例化的唯一一个TA处理类
        static WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token sm_token = null;
        private static string m_acconutid = "";
        private static string m_distinctid = "";
        /// <summary>
        /// Each ThinkingReporter entry point that checks this flag returns at once when it is
        /// false.
        /// </summary>
        private bool m_Init = true;

        public void init(InitConfig config = null, Context context = null)
        {
            // The config is stored before the token is fetched because getThinkingToken reads
            // m_Config when it creates the token. sm_token is static and made only once, so a
            // second init with another config keeps the first token.
            this.m_Config = config;
            // 新建全局唯一TA实例
            sm_token = getThinkingToken();
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.tokens[0] = sm_token;  // 用于托管在BindGameobject上的TA组件依次取得token发送数据,非必须
            // Awake runs after slot 0 holds the token, so the API starts with it available.
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Awake();
        }

        /// <summary>
        /// 获取TD的token对象，动态创建（只生成一次）
        /// </summary>
        /// <returns></returns>
        private ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token getThinkingToken()
        {
            // Lazy, one-time creation with NORMAL mode and the UTC time zone. Every later call
            // returns the same static token.
            if (sm_token == null)
            {
                sm_token = new ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token(m_Config.thinking_appid, m_Config.serverUrl,
                    ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.TAMode.NORMAL, WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.TATimeZone.UTC, null);
            }
            return sm_token;
        }

        /// <summary>
        /// 设置SDK的公共属性
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> getPublicProperties()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Every field comes from stored state rather than from the event. roleLogin,
            // createRole, levelUp and vipLevelUp therefore report whatever ReportSpUtils holds at
            // call time.
            properties["PID"] = Q1MetaUtils.pid();
            properties["area_id"] = CommConstants.AREA_ID; //暂定逻辑只有一个分区
            string sz_roldId = ReportSpUtils.id();
            // int.Parse throws when the stored id is not a whole number. The calling method's
            // catch then drops its whole event.
            properties["role_id"] = int.Parse(sz_roldId);
            properties["role_level"] = ReportSpUtils.level();
            properties["role_vip_level"] = ReportSpUtils.vipLevel();
            properties["server_id"] = ReportSpUtils.serverId();
            // long 类型 在todc 会被当成string 上报
            // todc 会做bigInt 转string 处理
            string gameUserId = ReportSpUtils.gameUserId();        
            // Convert.ToInt64 throws on a value outside the Int64 range, and that event is lost
            // too.
            properties["game_user_id"] = System.Convert.ToInt64(gameUserId);
            return properties;
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="accountId"></param>
        public void login(string accountId)
        {
            if (!m_Init)
                return;
            TRACE.DebugLog("thinking login id: " + accountId);    // 更新当前用户ID
            // This line reads sm_token directly rather than through getThinkingToken, so init must
            // have run first or it throws NullReferenceException.
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Login(accountId, sm_token.appid);
        }

        /// <summary>
        /// 第一次角色登陆时，存储角色信息
        /// </summary>
        /// <param name="parameters"></param>
        public void roleLogin(EventParams parameters)
        {
            if (!m_Init)
                return;
            try
            {
                // The login event is sent before the latest_* profile update and the total_login
                // increment. An exception in any step skips the steps after it.
                var dictRoleLogin = getPublicProperties();
                dictRoleLogin["role_name"] = parameters.getRoleName(); ;
                dictRoleLogin["uuid"] = Q1Utils.uuid();
                dictRoleLogin["rsid"] = Q1Utils.rsid();
                dictRoleLogin["radid"] = Q1Utils.radid();
                trackEventInternal("login", dictRoleLogin);

                //更新latest信息
                var latestProfile = new Dictionary<string, object>();
                latestProfile["latest_role_name"] = parameters.getRoleName();
                latestProfile["latest_level"] = parameters.getRoleLevel();
                latestProfile["latest_vip_level"] = parameters.getVipLevel();
                latestProfile["latest_login_time"] = TimeUtils.currentTime();
                latestProfile["latest_uuid"] = Q1Utils.uuid();
                latestProfile["latest_imei_idfa"] = Q1Utils.imeiMD5();
                profileSetInternal(latestProfile);
                //用户属性模块中记录用户登录次数
                profileIncrement("total_login", 1);
            }
            catch (Exception e)
            {
                TRACE.DebugLog(e.Message);
            }
        }

        /// <summary>
        /// 接入创建角色接口，获取角色信息
        /// </summary>
        /// <param name="parameters"></param>
        public void createRole(EventParams parameters)
        {
            if (!m_Init)
                return;
            try
            {
                //存储用户第一次创建角色的信息
                var profile = new Dictionary<string, object>();
                // These first_* fields go through set-once, so only the first createRole for a
                // user fixes them and later roles leave them as they are.
                profile["first_pid"] = Q1MetaUtils.pid();
                profile["first_server_id"] = parameters.getServerId();
                profile["first_server_name"] = parameters.getServerName();
                // Convert.ToInt32 parses the string id set by ReportDataHelper.createRole. An id
                // outside the Int32 range throws and the whole method is caught.
                profile["first_role_id"] = System.Convert.ToInt32(parameters.getRoleId());
                profile["first_create_time"] = TimeUtils.currentTime();
                profile["first_area_id"] = CommConstants.AREA_ID; //暂定逻辑只有一个分区
                profile["first_user_id"] = parameters.getGameUserId();
                profile["first_user"] = parameters.getUserId();
                profile["first_game_id"] = Q1MetaUtils.appId();
                profile["first_radid"] = Q1Utils.radid();
                profile["first_rsid"] = Q1Utils.rsid();
                profileSetOnceInternal(profile); //不覆盖用户属性，每个用户只有第一次创建角色时属性才会被设置

                //累积充值金额
                updateTotalRevenue(parameters.getTotalRevenue());

                // total_pay has already been incremented above. Unlike the set-once fields, a
                // second createRole with totalRevenue 100 adds another 100.
                var dictCreate = getPublicProperties();
                dictCreate["create_time"] = TimeUtils.currentTime();
                dictCreate["uuid"] = Q1Utils.uuid();
                dictCreate["imei_idfa"] = Q1Utils.imeiMD5();
                dictCreate["radid"] = Q1Utils.radid();
                dictCreate["rsid"] = Q1Utils.rsid();
                trackEventInternal("create_role", dictCreate); //记录角色创建事件
            }
            catch (Exception)
            {
                TRACE.DebugLog("thinking createRole failed");
            }
        }

        /// <summary>
        /// 角色升级
        /// </summary>
        /// <param name="level"></param>
        public void levelUp(int level)
        {
            if (!m_Init)
                return;
            try
            {
                // The old level is read before anything else. ReportDataHelper.levelUp saves the
                // new level only after this returns, so old_level is the previous stored level.
                int oldLevel = ReportSpUtils.level();
                var dictLevelUp = getPublicProperties();
                dictLevelUp["old_level"] = oldLevel;
                dictLevelUp["current_level"] = level;
                trackEventInternal("levelup", dictLevelUp);
                //记录最新角色等级
                var latestProfile = new Dictionary<string, object>();
                // Only latest_level is updated here; other latest_* properties are left as
                // roleLogin set them.
                latestProfile["latest_level"] = level;
                profileSetInternal(latestProfile);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// vip等级提升
        /// </summary>
        /// <param name="vipLevel"></param>
        public void vipLevelUp(int vipLevel)
        {
            if (!m_Init)
                return;
            try
            {
                int oldVipLevel = ReportSpUtils.vipLevel();
                var dictVipLevelUp = getPublicProperties();
                // The event gets its own copy of the public properties with old_vip_level and
                // current_vip_level added.
                var dictAnother = new Dictionary<string, object>(dictVipLevelUp);
                dictAnother["old_vip_level"] = oldVipLevel;
                dictAnother["current_vip_level"] = vipLevel;
                trackEventInternal("vip_levelup", dictAnother);
                //记录最新角色VIP等级
                var latestProfile = new Dictionary<string, object>();
                latestProfile["latest_vip_level"] = vipLevel;
                profileSetInternal(latestProfile);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        /// <summary>
        /// 累积充值金额
        /// </summary>
        /// <param name="totalRevenue"></param>
        public void updateTotalRevenue(long totalRevenue)
        {
            // An add, not a set: with total_pay at 300, calling this with 50 leaves 350.
            profileIncrement("total_pay", totalRevenue);
        }

        public void trackEvent(string eventName, string properties)
        {
            try
            {
                // properties must be a JSON object string. Invalid JSON is logged and no event is
                // sent.
                var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(properties);
                trackEventInternal(eventName, dict);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        // 事件上传接口
        // eventName  事件名称
        // properties 事件属性
        private void trackEventInternal(string eventName, Dictionary<string, object> properties)
        {
            // Callers such as trackEvent do no gating of their own, so this check keeps a disabled
            // reporter from sending.
            if (!m_Init)
                return;
            try
            {
                TRACE.DebugLog("thinking eventName: " + eventName);
                WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token token = getThinkingToken();
                WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Track(eventName, properties, token.appid);
            }
            catch (Exception e)
            {
                TRACE.DebugLog("thinking report: " + eventName + " error , " + e.Message);
                TRACE.DebugLog("thinking report: " + e.StackTrace);
            }
        }

        public void profileAppend(string propertyName, object propertyValue)
        {
            return;
        }

        /// <summary>
        /// There is no catch here, so a failure propagates to the caller, whose own catch (as in
        /// roleLogin) handles it.
        /// </summary>
        public void profileIncrement(string propertyName, long propertyValue)
        {
            if (!m_Init)
                return;
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token token = getThinkingToken();
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.UserAdd(propertyName, propertyValue, token.appid);
        }

        public void profileSet(string propertyName, object propertyValue)
        {
            if (!m_Init)
                return;
            try
            {
                Dictionary<string, object> profile = new Dictionary<string, object>();
                // A single name/value pair is wrapped into a one-entry dictionary so it goes
                // through the same UserSet path as batched updates.
                profile[propertyName] = (object)propertyValue;
                profileSetInternal(profile);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        public void profileSet(string properties)
        {
            try
            {
                // This overload has no gate of its own and relies on profileSetInternal to skip
                // sending when m_Init is false.
                var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(properties);
                profileSetInternal(dict);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        private void profileSetInternal(Dictionary<string, object> setObj)
        {
            if (!m_Init)
                return;
            TRACE.DebugLog("thinking profileSet:" + setObj.ToString());
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token token = getThinkingToken();
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.UserSet(setObj, token.appid);
        }

        public void profileSetOnce(string properties)
        {
            if (!m_Init)
                return;
            try
            {
                // The JSON object's keys become set-once properties in one call.
                var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(properties);
                profileSetOnceInternal(dict);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        public void profileSetOnce(string propertyName, object propertyValue)
        {
            if (!m_Init)
                return;
            try
            {
                var dict = new Dictionary<string, object>();
                dict[propertyName] = propertyValue;
                profileSetOnceInternal(dict);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        private void profileSetOnceInternal(Dictionary<string, object> properties)
        {
            if (!m_Init)
                return;
            TRACE.DebugLog("thinking profileSet:" + properties.ToString());
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token token = getThinkingToken();
            WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.UserSetOnce(properties, token.appid);
        }

        /// <summary>
        /// 上报游戏启动事件
        /// </summary>
        public void onCreate()
        {
            if (!m_Init)
                return;
            try
            {
                var dict_onCreate = new Dictionary<string, object>();
                dict_onCreate["PID"] = Q1MetaUtils.pid();
                dict_onCreate["imei_idfa"] = Q1Utils.imeiMD5();
                dict_onCreate["radid"] = Q1Utils.radid();
                dict_onCreate["rsid"] = Q1Utils.rsid();
                dict_onCreate["uuid"] = Q1Utils.uuid();
                // Only the start event carries isFirst; the resume and pause events send the same
                // fields without it.
                dict_onCreate["isFirst"] = ReportSpUtils.isFirst();  //上报是否第一次打开游戏
                trackEventInternal("on_start", dict_onCreate);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        //组合resume事件
        public void onResume()
        {
            if (!m_Init)
                return;
            try
            {
                var dict_onresume = new Dictionary<string, object>();
                dict_onresume["PID"] = Q1MetaUtils.pid();
                dict_onresume["imei_idfa"] = Q1Utils.imeiMD5();
                dict_onresume["radid"] = Q1Utils.radid();
                dict_onresume["rsid"] = Q1Utils.rsid();
                dict_onresume["uuid"] = Q1Utils.uuid();
                trackEventInternal("on_resume", dict_onresume);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        //组合pause事件
        public void onPause()
        {
            if (!m_Init)
                return;
            try
            {
                var dict_onpause = new Dictionary<string, object>();
                dict_onpause["PID"] = Q1MetaUtils.pid();
                dict_onpause["imei_idfa"] = Q1Utils.imeiMD5();
                dict_onpause["radid"] = Q1Utils.radid();
                dict_onpause["rsid"] = Q1Utils.rsid();
                dict_onpause["uuid"] = Q1Utils.uuid();
                trackEventInternal("on_pause", dict_onpause);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }

        public void registerSuperProperties(string properties)
        {
            if (!m_Init)
                return;
            try
            {
                WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token token = getThinkingToken();
                // The JSON object string becomes super properties for this token's appid. Invalid
                // JSON or any other failure logs a fixed message and changes nothing.
                WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.SetSuperProperties(Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(properties), token.appid);
            }
            catch (Exception)
            {
                TRACE.DebugLog("thinking registerSuperProperties: Exception");
            }
        }

        public void clearSuperProperties()
        {
            if (!m_Init)
                return;
            try
            {
                WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.Token token = getThinkingToken();
                // Clears the super properties registered for this token's appid.
                WinSDK.Client.ThinkingAnalytics.Utils.ThinkingAnalyticsAPI.ClearSuperProperties(token.appid);
            }
            catch (Exception)
            {
                TRACE.DebugLog("thinking clearSuperProperties: Exception");
            }
        }

        /// <summary>
        /// 玩家更名接口
        /// </summary>
        /// <param name="newName">新角色名</param>
        public void updateName(string newName)
        {
            if (!m_Init)
                return;
            try
            {
                //设置用户属性
                profileSet("latest_role_name", (object)newName);
                //记录角色更名事件
                var dictUpdateName = new Dictionary<string, object>();
                dictUpdateName["old_role_name"] = ReportSpUtils.name();
                dictUpdateName["new_role_name"] = newName;
                trackEventInternal("update_name", dictUpdateName);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn(e.Message);
            }
        }
    }
}
