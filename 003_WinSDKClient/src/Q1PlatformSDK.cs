/*
 * A static front door that holds no state and only forwards each call. Lifecycle, account,
 * payment, link and configuration calls go to the object returned by Q1Sdk.sharedInstance(). Every
 * track* method goes to Singleton<Reporter>.Instance. setUserId writes through Q1Utils into the
 * GameIni-backed store, and BugTrace reaches Q1Sdk through Singleton<Q1Sdk>.Instance rather than
 * sharedInstance().
 */
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.BugTrace;

namespace WinSDK.Client
{
    public class Q1PlatformSDK
    {
        /// <summary>
        /// The config defaults to null, and a null is passed unchanged to Q1Sdk.init, so how a
        /// missing config is handled is decided there, not here.
        /// </summary>
        public static void init(SdkConfig config = null)
        {
            Q1Sdk.sharedInstance().init(config);
        }

        /// <summary>
        /// Reports whatever initialised state Q1Sdk keeps; this class records nothing of its own.
        /// </summary>
        public static bool isInit()
        {
            return Q1Sdk.sharedInstance().isInit();
        }

        public static bool IsAgreePrivacyPolicy()
        {
            return Q1Sdk.sharedInstance().IsAgreePrivacyPolicy();
        }

        public static void onResume()
        {
            Q1Sdk.sharedInstance().onResume();
        }

        public static void onPause()
        {
            Q1Sdk.sharedInstance().onPause();
        }

        public static void login()
        {
            Q1Sdk.sharedInstance().login();
        }

        public static void switchAccount()
        {
            Q1Sdk.sharedInstance().switchAccount();
        }

        public static void register()
        {
            Q1Sdk.sharedInstance().register();
        }

        public static void authentication()
        {
            Q1Sdk.sharedInstance().authentication();
        }

        public static void RetrievePassWord()
        {
            Q1Sdk.sharedInstance().RetrievePassWord();
        }

        public static void BindingPhone()
        {
            Q1Sdk.sharedInstance().BindingPhone();
        }
        /// <summary>
        /// The public name differs from the target: ShowFloatBall calls Q1Sdk.createFloatBall.
        /// </summary>
        public static void ShowFloatBall()
        {
            Q1Sdk.sharedInstance().createFloatBall();
        }

        public static void Exit()
        {
            Q1Sdk.sharedInstance().Exit();
        }

        public static void logout()
        {
            Q1Sdk.sharedInstance().logout();
        }

        public static void pay(WinSDK.Common.Def.Params.PayParams payParams)
        {
            Q1Sdk.sharedInstance().pay(payParams);
        }

        public static void openLink(string url)
        {
            Q1Sdk.sharedInstance().openLink(url);
        }

        /// <summary>
        /// The int is returned exactly as Q1Sdk gives it; the meaning of its values is defined
        /// inside Q1Sdk.
        /// </summary>
        public static int getIdAuth() { return Q1Sdk.sharedInstance().getIdAuth(); }

        public static void showPrivacyPolicyView()
        {
            Q1Sdk.sharedInstance().showPrivacyPolicy();
        }

        public static SdkConfig getConfig()
        {
            return Q1Sdk.sharedInstance().getConfig();
        }

        public static Q1Configuration getConfiguration()
        {
            return Q1Sdk.sharedInstance().getConfiguration();
        }

        public static void setEnvironment(int environment)
        {
            Q1Sdk.sharedInstance().setEnvironment(environment);
        }

        /// <summary>
        /// Forwards to Q1Sdk.setRaidAndRsid, whose name is spelled differently, keeping the order
        /// radid first and rsid second.
        /// </summary>
        public static void setRadidAndRsid(string radid, string rsid)
        {
            Q1Sdk.sharedInstance().setRaidAndRsid(radid, rsid);
        }

        /// <summary>
        /// From here down, tracking calls bypass Q1Sdk and go to the Reporter singleton. Each
        /// passes its argument through unchanged.
        /// </summary>
        public static void trackUpdateBegin(string extra)
        {
            Singleton<Reporter>.Instance.trackUpdateBegin(extra);
        }

        public static void trackUpdateEnd(string extra)
        {
            Singleton<Reporter>.Instance.trackUpdateEnd(extra);
        }

        public static void trackUpdateError(string extra)
        {
            Singleton<Reporter>.Instance.trackUpdateError(extra);
        }
        public static void trackUserLogin(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackUserLogin(parameters);
        }

        public static void trackUserLoginError(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackUserLoginError(parameters);
        }

        public static void trackSelectServer(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackSelectServer(parameters);
        }

        public static void trackCreateRole(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackCreateRole(parameters);
        }

        public static void trackSdkLogin(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackSdkLogin(parameters);
        }
        public static void trackSdkLoginError(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackSdkLoginError(parameters);
        }

        
        public static void trackRoleLogin(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackRoleLogin(parameters);
        }

        public static void trackRoleLogout(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackRoleLogout(parameters);
        }

        public static void trackRoleLoginError(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackRoleLoginError(parameters);
        }

        public static void trackLevelUp(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackLevelUp(parameters);
        }

        public static void trackStartEvent(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackStartEvent(parameters);
        }

        public static void trackUserEvent(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackUserEvent(parameters);
        }

        /// <summary>
        /// Forwards to Reporter.track, with the event name and a single properties string passed as
        /// given.
        /// </summary>
        public static void trackEvent(string eventName, string properties)
        {
            Singleton<Reporter>.Instance.track(eventName, properties);
        }

        /// <summary>
        /// Unlike the other payment trackers this one takes PayParams.
        /// Q1Utils.getPaymentEventParams shows how PayParams can be turned into the EventParams
        /// that trackPayEnd, trackPayCancel and trackPayError expect.
        /// </summary>
        public static void trackPayBegin(PayParams parameters)
        {
            Singleton<Reporter>.Instance.trackPayBegin(parameters);
        }

        public static void trackPayEnd(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackPayEnd(parameters);
        }

        public static void trackPayCancel(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackPayCancel(parameters);
        }

        public static void trackPayError(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackPayError(parameters);
        }

        public static void trackLog(EventParams parameters)
        {
            Singleton<Reporter>.Instance.trackLog(parameters);
        }

        /// <summary>
        /// The id is stored under "q1_user_id" in the GameIni store via Q1Utils and Q1SpUtils.
        /// ReportSpUtils.save writes the same key when an EventParams carries a user id.
        /// </summary>
        public static void setUserId(string szUserId)
        {
            Q1Utils.setUserId(szUserId);
        }

        /// <summary>
        /// szFormat is handed to Trace as is, together with the level.
        /// </summary>
        public static void BugTrace(TraceLevel level, string szFormat)
        {
            Singleton<Q1Sdk>.Instance.Trace(level, szFormat);
        }
        
        /// <summary>
        /// Sends a GET; the answer goes to the log.
        /// </summary>
        public static void TestUrl(string szUrl)
        {
            // The request uses HttpHelper.SendGet<string> with an empty second argument and a null
            // third argument.
            HttpHelper.Create().SendGet<string>(szUrl, "", null);
        }
    }
}
