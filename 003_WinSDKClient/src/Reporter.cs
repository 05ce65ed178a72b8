/*
 * Fans SDK reporting calls out to several back ends held by one singleton. init puts a
 * ThinkingReporter into mReporters. It also adds an IThirdPartyReporter, keyed by channel number,
 * for each channel that Q1MetaUtils.GetThirdParty lists. Start and lifecycle events go to the BC
 * reporter alone; user events go to the BC reporter and the 360 channel; analytics and profile
 * calls go to each entry of mReporters; trackLog goes to every third-party reporter. init must run
 * before the role calls, and logout empties every collection until init runs again.
 */
using System;
using System.Collections.Generic;
using Client.Report.impl;
using WinSDK.Client.Interface;

using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    /// <summary>
    /// Reporter聚合类
    /// </summary>
    public class Reporter : Singleton<Reporter>
    {
        private static Reporter sReporterSdk;
        /// <summary>
        /// Not read anywhere in this class; the fan-out methods reach reporters only through
        /// mReporters.
        /// </summary>
        private IReporter mSensorsReporter;
        /// <summary>
        /// Assigned only in init and used directly by loginInternal, so createRole and roleLogin
        /// need init to have run first, or this is still null.
        /// </summary>
        private IReporter mThinkingReporter;
        /// <summary>
        /// Built in the constructor rather than in init, so trackStartEvent and the lifecycle
        /// events work even before init or after a failed init.
        /// </summary>
        private IBcReporter mBcReporter;
        /// <summary>
        /// Also stored in mThirdPartyReporters once its Init succeeds; the field is set back to
        /// null when Init fails.
        /// </summary>
        private IThirdPartyReporter mTencentLogReporter;
        private IThirdPartyReporter m_pYouyiwanReporter;

        /// <summary>
        /// 数数的上报类初始化需要先调用Init方法
        /// </summary>
        private List<IReporter> mReporters;

        /// <summary>
        /// 第三方上报类初始化需要先调用Init方法
        /// </summary>
        private Dictionary<int, IThirdPartyReporter> mThirdPartyReporters;
        private Context mApplicationContext;

        public Reporter()
        {
            // The collections exist from construction, so the fan-out methods are safe to call
            // before init; they simply reach no reporter.
            mReporters = new List<IReporter>();
            mThirdPartyReporters = new Dictionary<int, IThirdPartyReporter>();
            mBcReporter = new BcReporter();
        }

        /// <summary>
        /// Returns false when the Thinking config lacks appId or serverUrl, or when any listed
        /// third-party reporter fails Init. Calling it twice without logout adds a second
        /// ThinkingReporter and throws on the repeated channel key.
        /// </summary>
        public bool init(InitConfig config = null, Context applicationContext = null)
        {
            mApplicationContext = applicationContext;

            mThinkingReporter = new ThinkingReporter();
            // A fresh config filled by its own init() is passed to the ThinkingReporter, rather
            // than the config argument.
            InitConfig thinkingConfig = new InitConfig();
            thinkingConfig.init();
            mThinkingReporter.init(thinkingConfig, null);
            // The reporter is added before appId and serverUrl are checked, so it stays in
            // mReporters even when init returns false.
            mReporters.Add(mThinkingReporter);

            if (string.IsNullOrEmpty(thinkingConfig.appId))
            {
                TRACE.ErrorLn("Reporter init:thinkingConfig.appId null");
                return false;
            }

            if (string.IsNullOrEmpty(thinkingConfig.serverUrl))
            {
                TRACE.ErrorLn("Reporter init:thinkingConfig.serverUrl null");
                return false;
            }
            
            // A null channel map counts as success: the Thinking reporter is set up and no
            // third-party reporter is added.
            Dictionary<EMThirdPartyChannel, int> thirdPartyChannelList = Q1MetaUtils.GetThirdParty();
            if (thirdPartyChannelList == null)
            {
                TRACE.ErrorLn("Reporter init:ThirdPartyChannelList null");
                return true;
            }

            // Channels are tried in a fixed order: Youyiwan, then Tencent, then 360. A failure
            // returns at once, so the later channels are not created.
            if (thirdPartyChannelList.ContainsKey(EMThirdPartyChannel.CHANNEL_YOUYIWAN))
            {
                m_pYouyiwanReporter = new YouyiwanReporter();
                if (!m_pYouyiwanReporter.Init())
                {
                    m_pYouyiwanReporter = null;
                    TRACE.ErrorLn("Reporter init:m_pYouyiwanReporter init");
                    return false;
                }

                mThirdPartyReporters.Add((int)EMThirdPartyChannel.CHANNEL_YOUYIWAN, m_pYouyiwanReporter);
            }

            if (thirdPartyChannelList.ContainsKey(EMThirdPartyChannel.CHANNEL_TENCENT))
            {
                mTencentLogReporter = new TencentLogReporter();
                if (!mTencentLogReporter.Init())
                {
                    mTencentLogReporter = null;
                    TRACE.ErrorLn("Reporter init:mTencentLogReporter init");
                    return false;
                }

                mThirdPartyReporters.Add((int)EMThirdPartyChannel.CHANNEL_TENCENT, mTencentLogReporter);
            }

            if (thirdPartyChannelList.ContainsKey(EMThirdPartyChannel.CHANNEL_360))
            {
                // Unlike the other two channels, this reporter is kept only in the dictionary;
                // trackUserEvent and trackLog find it there by key.
                IThirdPartyReporter pAoChuang360Reporter = new AoChuang360Reporter();
                if (!pAoChuang360Reporter.Init())
                {
                    pAoChuang360Reporter = null;
                    TRACE.ErrorLn("Reporter init:AoChuang360Reporter init");
                    return false;
                }
                mThirdPartyReporters.Add((int)EMThirdPartyChannel.CHANNEL_360, pAoChuang360Reporter);
            }
            return true;
        }

        public Context getApplicationContext()
        {
            return mApplicationContext;
        }

        /// <summary>
        /// Start events reach only the BC reporter, not mReporters or any third-party channel.
        /// </summary>
        public void trackStartEvent(EventParams parameters)
        {
            mBcReporter.trackStartEvent(parameters);
        }

        /// <summary>
        /// The event is saved, then sent to the BC reporter, then sent to the 360 channel if it is
        /// registered. Youyiwan and Tencent get nothing here; they receive events only through
        /// trackLog.
        /// </summary>
        public void trackUserEvent(EventParams parameters)
        {
            ReportSpUtils.save(parameters);

            mBcReporter.trackUserEvent(parameters);

            if (mThirdPartyReporters != null && mThirdPartyReporters.ContainsKey((int)EMThirdPartyChannel.CHANNEL_360))
            {
                try
                {
                    Dictionary<string, string> extraStrMap = parameters.getThirdPartyChannelextra(EMThirdPartyChannel.CHANNEL_360);
                    // When the event has no 360 extra, a placeholder is written. It is a JSON
                    // object keyed by the channel's int value, whose inner map is {"temp":"temp"}.
                    // The 360 reporter then always sees an entry for its channel.
                    if (extraStrMap == null)
                    {
                        Dictionary<int, Dictionary<string, string>> extraMap = new Dictionary<int, Dictionary<string, string>>();
                        Dictionary<string, string> innerMap = new Dictionary<string, string>();
                        innerMap.Add("temp", "temp");
                        extraMap.Add((int)EMThirdPartyChannel.CHANNEL_360, innerMap);
                        string extraValue = JsonUtils.ObjectToJson(extraMap);

                        parameters.setThirdPartyChannelextra(extraValue);
                    }
                    
                    mThirdPartyReporters[(int)EMThirdPartyChannel.CHANNEL_360].trackLog(parameters);
                }
                finally
                {

                }
            }
        }

        /// <summary>
        /// Builds a new EventParams with the action set and the given extra, and sends it as a
        /// start event. The same pattern is used for updateBegin, updateEnd, adCheck, openSDK and
        /// openSdkError.
        /// </summary>
        public void trackUpdateError(string extra)
        {
            EventParams eventParams = new EventParams.Builder().action("updateError").extra(extra).build();
            trackStartEvent(eventParams);
        }

        public void trackUpdateBegin(string extra)
        {
            EventParams eventParams = new EventParams.Builder().action("updateBegin").extra(extra).build();
            trackStartEvent(eventParams);
        }

        public void trackUpdateEnd(string extra)
        {
            EventParams eventParams = new EventParams.Builder().action("updateEnd").extra(extra).build();
            trackStartEvent(eventParams);
        }

        /// <summary>
        /// Overwrites the action on the caller's own EventParams object, so reusing that object
        /// later carries the new action. Every track* wrapper taking EventParams behaves this way.
        /// </summary>
        public void trackSdkLogin(EventParams parameters)
        {
            parameters.setAction("sdkLogin");
            trackUserEvent(parameters);
        }

        public void trackSdkLoginError(EventParams parameters)
        {
            parameters.setAction("sdkLoginError");
            trackUserEvent(parameters);
        }

        public void trackLevelUp(EventParams parameters)
        {
            parameters.setAction("upgrade");
            trackUserEvent(parameters);
        }

        public void trackRoleLogin(EventParams parameters)
        {
            parameters.setAction("login");
            trackUserEvent(parameters);
        }

        public void trackRoleLogout(EventParams parameters)
        {
            parameters.setAction("logout");
            trackUserEvent(parameters);
        }

        public void trackCreateRole(EventParams parameters)
        {
            parameters.setAction("create");
            trackUserEvent(parameters);
        }

        public void trackRoleLoginError(EventParams parameters)
        {
            parameters.setAction("loginError");
            trackUserEvent(parameters);
        }

        public void trackSelectServer(EventParams parameters)
        {
            parameters.setAction("selectServer");
            trackUserEvent(parameters);
        }

        public void trackUserLogin(EventParams parameters)
        {
            parameters.setAction("userLogin");
            trackUserEvent(parameters);
        }

        public void trackUserLoginError(EventParams parameters)
        {
            parameters.setAction("userLoginError");
            trackUserEvent(parameters);
        }


        /// <summary>
        /// One "payBegin" user event (the role log, and the 360 channel when registered) and one
        /// Q1_PAY_BEGIN analytics event.
        /// </summary>
        public void trackPayBegin(PayParams parameters)
        {
            // The pay parameters are wrapped into an extra string, which then builds the
            // EventParams sent as the user event.
            string extra = Q1Utils.wrapperPayExtra(parameters);

            EventParams payParams = Q1Utils.getPaymentEventParams(parameters, extra);
            payParams.setAction("payBegin");
            trackUserEvent(payParams);

            // A separate analytics call; the order number, item, sign and money go as named
            // properties through ReportHelper, not through mReporters.
            ReportHelper.track(ReportConstants.Q1_PAY_BEGIN, 
                ParamsHelper.createParams()
                    .put(ReportConstants.ORDER_NO, parameters.orderNo)
                    .put(ReportConstants.ORDER_ITEM, parameters.orderItem)
                    .put(ReportConstants.ORDER_SIGN, parameters.orderSign)
                    .put(ReportConstants.ORDER_NUM, parameters.money)
                    .build());
        }

        public void trackPayEnd(EventParams parameters)
        {
            parameters.setAction("payEnd");
            trackUserEvent(parameters);
        }

        public void trackPayCancel(EventParams parameters)
        {
            parameters.setAction("payCancel");
            trackUserEvent(parameters);
        }

        public void trackPayError(EventParams parameters)
        {
            parameters.setAction("payError");
            trackUserEvent(parameters);
        }

        /// <summary>
        /// Sends the resume start event first, then forwards onResume to each reporter in
        /// mReporters.
        /// </summary>
        public void onResume()
        {
            EventParams eventParams = new EventParams.Builder().action("onResume").build();
            trackStartEvent(eventParams);

            if (mReporters == null)
            {
                
            }
            else
            {
                foreach (IReporter r in mReporters)
                {
                    r.onResume();
                }
            }
        }

        private static readonly object padlock = new object();

        public void onCreate()
        {
            EventParams eventParams = new EventParams.Builder().action("onCreate").build();
            trackStartEvent(eventParams);

            // This counter in Q1SpUtils is bumped before the null check, so it always moves,
            // separately from the ReportSpUtils counter below.
            Q1SpUtils.incrementStartNum();

            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.onCreate();
            }

            ReportSpUtils.saveFirst(0);
            // Reads, increments and stores the start count, then reads it back for the event. For
            // example, a stored 4 becomes 5 and the Q1_GAME_START event carries startNum 5.
            int startNum = ReportSpUtils.getStartNum();
            ReportSpUtils.saveStartNum(++startNum);

            ReportHelper.track(ReportConstants.Q1_GAME_START, ParamsHelper.createParams("startNum", ReportSpUtils.getStartNum()));
        }

        /// <summary>
        /// The start event goes out first, then each reporter in mReporters gets onPause.
        /// </summary>
        public void onPause()
        {
            EventParams eventParams = new EventParams.Builder().action("onPause").build();
            trackStartEvent(eventParams);

            foreach (IReporter r in mReporters)
            {
                r.onPause();
            }
        }

        public void adCheck()
        {
            EventParams eventParams = new EventParams.Builder().action("adCheck").build();
            trackStartEvent(eventParams);
        }

        public void openSdk()
        {
            EventParams eventParams = new EventParams.Builder().action("openSDK").build();
            trackStartEvent(eventParams);
        }

        public void openSdkError(string extra)
        {
            EventParams eventParams = new EventParams.Builder().action("openSdkError").extra(extra).build();
            trackStartEvent(eventParams);
        }

        /// <summary>
        /// No event is sent for onStart, onRestart or onStop; only onCreate, onResume and onPause
        /// report.
        /// </summary>
        public void onStart()
        {
            
        }

        public void onRestart()
        {
            
        }

        public void onStop()
        {
            
        }

        /// <summary>
        /// Releases the BC reporter and every non-null third-party reporter, but not the entries of
        /// mReporters. An exception is only logged, and it stops the loop, so reporters after the
        /// failing one are not released.
        /// </summary>
        public void onDestroy()
        {
            if (mThirdPartyReporters == null)
            {
                return;
            }

            try
            {
                mBcReporter.Release();
                
                foreach (var kvp in mThirdPartyReporters)
                {
                    if (kvp.Value == null)
                    {
                        continue;
                    }

                    kvp.Value.Release();
                }
            }
            catch (Exception e)
            {
                TRACE.DebugLog("Report onDestroy:" + e.Message);
            }
        }

        /// <summary>
        /// This and the methods below forward the call unchanged to each entry of mReporters; with
        /// an empty list they do nothing.
        /// </summary>
        public void updateName(string newName)
        {
            if (mReporters == null)
            {
                return;
            }
            foreach (IReporter r in mReporters)
            {
                r.updateName(newName);
            }
        }

        public void levelUp(int level)
        {
            if (mReporters == null)
            {
                return;
            }
            foreach (IReporter r in mReporters)
            {
                r.levelUp(level);
            }
        }

        public void vipLevelUp(int vipLevel)
        {
            if (mReporters == null)
            {
                return;
            }
            foreach (IReporter r in mReporters)
            {
                r.vipLevelUp(vipLevel);
            }
        }

        public void updateTotalRevenue(long totalRevenue)
        {
            if (mReporters == null)
            {
                return;
            }
            foreach (IReporter r in mReporters)
            {
                r.updateTotalRevenue(totalRevenue);
            }
        }

        public void createRole(EventParams parameters)
        {
            if (mReporters == null)
            {
                return;
            }

            // Sets the Thinking reporter's login identity before createRole is forwarded, so the
            // role event is attributed to that role.
            loginInternal(parameters);

            foreach (IReporter r in mReporters)
            {
                r.createRole(parameters);
            }
        }

        private void loginInternal(EventParams parameters)
        {
            // Ids are the app id, then "_100_", then the game value. For app id "A" and role id
            // "7", the role id becomes "A_100_7". Only the role id is passed to login.
            string accountUniqueId = Q1MetaUtils.appId() + "_100_" + parameters.getGameUserId();

            string roleUniqueId = Q1MetaUtils.appId() + "_100_" + parameters.getRoleId();
            mThinkingReporter.login(roleUniqueId);
        }

        /// <summary>
        /// Goes to mReporters only, not to the BC reporter or the third-party channels.
        /// </summary>
        public void track(string eventName, string properties)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.trackEvent(eventName, properties);
            }
        }

        public void registerSuperProperties(string properties)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.registerSuperProperties(properties);
            }
        }

        public void clearSuperProperties()
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.clearSuperProperties();
            }
        }

        public void profileAppend(string propertyName, string propertyValue)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.profileAppend(propertyName, propertyValue);
            }
        }

        public void profileIncrement(string propertyName, long propertyValue)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.profileIncrement(propertyName, propertyValue);
            }
        }

        public void profileSet(string propertyName, object propertyValue)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.profileSet(propertyName, propertyValue);
            }
        }

        public void profileSet(string properties)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.profileSet(properties);
            }
        }

        public void profileSetOnce(string properties)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.profileSetOnce(properties);
            }
        }

        public void profileSetOnce(string propertyName, object propertyValue)
        {
            if (mReporters == null)
            {
                return;
            }

            foreach (IReporter r in mReporters)
            {
                r.profileSetOnce(propertyName, propertyValue);
            }
        }

        public void roleLogin(EventParams parameters)
        {
            if (mReporters == null)
            {
                return;
            }

            // Same ordering as createRole: the Thinking identity is set first, then roleLogin is
            // forwarded.
            loginInternal(parameters);

            foreach (IReporter r in mReporters)
            {
                r.roleLogin(parameters);
            }
        }

        /// <summary>
        /// Sends the event to every registered third-party reporter, including 360, skipping null
        /// entries. It is the only path that reaches Youyiwan and Tencent.
        /// </summary>
        public void trackLog(EventParams parameters)
        {
            if (parameters == null)
            {
                TRACE.ErrorLn("Reporter trackLog:parameters == null");
                return;
            }

            if (mThirdPartyReporters == null)
            {
                TRACE.ErrorLn("Reporter trackLog:mThirdPartyReporters == null");
                return;
            }

            foreach (var kvp in mThirdPartyReporters)
            {
                if (kvp.Value == null)
                {
                    continue;
                }

                kvp.Value.trackLog(parameters);
            }
        }

        /// <summary>
        /// Replaces the collections and the BC reporter with empty or fresh ones, without calling
        /// Release on the old ones. mThinkingReporter keeps its old instance, so loginInternal
        /// still works, but fan-out reaches nothing until init runs again.
        /// </summary>
        public void logout()
        {
            mReporters = new List<IReporter>();
            mThirdPartyReporters = new Dictionary<int, IThirdPartyReporter>();

            mBcReporter = new BcReporter();
        }

    }
}
