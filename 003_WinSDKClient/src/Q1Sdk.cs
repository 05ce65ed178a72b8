/*
 * Central entry point of the client SDK, exposed as a singleton. init creates the trace module and
 * registers services, and it can start BugTrace on a background thread. It then loads stored prefs
 * and resolves managers through IOC, setting mInit only when an app id is configured. Most public
 * calls return early while mInit is false; otherwise they delegate to the user, view, online-time,
 * channel or config managers. The login-UI flag decides which of those managers exist. Exit tears
 * everything down, and logout clears the shared-parameter dictionary that pay writes into.
 */
using System;
using System.Collections.Generic;
using System.Net;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class Q1Sdk  : Singleton<Q1Sdk>
    {
        /// <summary>
        /// Prefix used in setEnvironment's log line.
        /// </summary>
        private string TAG = "Q1SDK";
        /// <summary>
        /// Stays null until initManager creates it. putSharedParams therefore needs init to have
        /// reached initManager, while the get and remove methods tolerate null.
        /// </summary>
        private Dictionary<string, object> mSharedParams = null;

        private Context mApplicationContext;
        private ViewManager mViewManager;
        private ChannelManager mChannelService;
        private DeviceManager mDeviceManager;
        private UserManager mUserManager;
        private Q1Configuration mConfiguration;
        private OnlineTimeManager mOnlineTimeManager;
        private PermissionManager mPermissionManager;
        private FloatBallManger mFloatBallManger;
        private SdkConfig mConfig;
        /// <summary>
        /// Set true only once init has found an app id. It guards most public methods and is reset
        /// by Exit and by any exception caught in init.
        /// </summary>
        private bool mInit = false;

        private CTraceModule m_trace = null;
        /// <summary>
        /// Volatile, so a value written on one thread is seen by readers on another. logout and
        /// Exit clear it.
        /// </summary>
        private volatile bool mIsRoleLogin;

        private static volatile Q1Sdk sInstance;
        private ConfigManager mConfigManager;

        /// <summary>
        /// Held only in memory. GetUUID returns null until SetUUID is called, and each SetUUID
        /// overwrites it and logs the new value.
        /// </summary>
        private string _uuid;

        public void SetUUID(string uuid)
        {
            _uuid = uuid;
            TRACE.DebugLog("the new UUID is :" + _uuid);
        }

        public string GetUUID()
        {
            return _uuid;
        }
        /// <summary>
        /// Returns the instance provided by the Singleton base class.
        /// </summary>
        public static Q1Sdk sharedInstance()
        {
            return Q1Sdk.instance;
        }

        /**
         * 检查SDK是否初始化(仅供测试使用)
         * @return 返回true表示已经初始化成功，返回false表示没有初始化成功
         */
        public bool isInit()
        {
            return mInit;
        }

        public SdkConfig getConfig()
        {
            return mConfig;
        }

        public Q1Callback getCallback()
        {
            return getConfig().getCallback();
        }

        /// <summary>
        /// User, view and config managers are resolved only when login UI is on; otherwise those
        /// fields stay null. Methods that reach mViewManager, mUserManager or mConfigManager
        /// therefore need login UI enabled at init. The online-time and channel managers are always
        /// resolved.
        /// </summary>
        private void initManager()
        {
            if (mConfig.getLoginUI())
            {
                mUserManager = IOC.GetService<UserManager>();
                mViewManager = IOC.GetService<ViewManager>();
                mConfigManager = IOC.GetService<ConfigManager>();
            }
            mOnlineTimeManager = IOC.GetService<OnlineTimeManager>();
            mChannelService = IOC.GetService<ChannelManager>();
            mSharedParams = new Dictionary<string, object>();
        }

        /// <summary>
        /// After a successful init, a second call only tracks a restart event and returns. A failed
        /// call leaves mInit false, so init runs its full sequence again on the next call.
        /// </summary>
        public void init(SdkConfig config)
        {
            try
            {
                if (mInit)
                {
                    //重复初始化
                    ReportHelper.track(ReportConstants.Q1_RESTART);
                    TRACE.DebugLog("Q1SDK has already initialized.");
                    return;
                }

                // A null config becomes a default SdkConfig, which has environment 4 and login UI
                // off.
                if (config == null)
                {
                    config = new SdkConfig();
                }
                mConfig = config;

                // Created before the remaining steps and kept in m_trace until Exit releases it.
                m_trace = new CTraceModule();
                m_trace.Create(null);
                TRACE.DebugLog("m_trace has already initialized.");

                // 业务配置
                Startup.ConfigureServices(Startup.Instance);

                // BugTrace starts on its own thread, so this method does not wait for it.
                // IsBackground means that thread does not hold the process open. The completion
                // callback only logs a failure and never touches mInit.
                if (mConfig.getBugTrace())
                {
                    System.Threading.Thread thTrace = new System.Threading.Thread(delegate ()
                    {
                        BugTrace.BugTraceSDK.Init((BugTrace.BugTraceConfig traceSdkConfig) =>
                        {
                            traceSdkConfig.AppID = Q1MetaUtils.appId();
                            traceSdkConfig.UUID = Q1MetaUtils.uuid();
                            traceSdkConfig.ServerUrl = null;
                            traceSdkConfig.SDKEnvironment = config.getEnvironment();
                            traceSdkConfig.EnableStackTrace = true;
                            traceSdkConfig.EnableSystemEventLog = false;
                            // Falls back to BugTraceTemp.txt in the work directory when the config
                            // holds no path.
                            traceSdkConfig.DurableDirectoryPath = (string.IsNullOrEmpty(config.getDurableDirectoryPath())) ? Api.GetWorkDir() + "BugTraceTemp.txt" : config.getDurableDirectoryPath();
                            traceSdkConfig.EnableConsoleInput = true;
                            traceSdkConfig.MaxCacheItems = config.getMaxCacheCount();
                            traceSdkConfig.EnableDurable = true;
                            traceSdkConfig.MaxQueueItems = 30;
                            traceSdkConfig.MinimumLevel = config.getMinimumTraceLevel();
                            traceSdkConfig.IsStartSDKCheckAndSendTempFileTrace = config.getIsStartSDKCheckAndSendTempFileTrace();
                            traceSdkConfig.IsAppendTempFile = config.getIsAppendTempFile();
                            traceSdkConfig.IsDeleteTempFileWhenExit = config.getIsDeleteTempFileWhenExit();
                            traceSdkConfig.Suffix = config.getSuffix();
                        }, (bool isInit) =>
                        {
                            if (isInit != true)
                            {
                                TRACE.DebugLog("BugTraceSDK hasn't already initialized.");
                                return;
                            }
                        });
                    });
                    thTrace.IsBackground = true;
                    thTrace.Name = "BugTraceThread";
                    thTrace.Start();
                }

                // Raises the process-wide limit on concurrent HTTP connections per host, for
                // ServicePointManager-based requests, to 64.
                System.Net.ServicePointManager.DefaultConnectionLimit = 64;
                StreamPrefs.Load(Api.GetWorkDir() + "q1sdk", "config.Prefs", false);
                // A manifest environment other than -1 overrides the one the SdkConfig carried.
                // For example, config environment 4 with manifest value 1 ends as 1.
                int env = Q1MetaUtils.getEnvironment();
                if (env != -1)
                {
                    TRACE.DebugLog("set environment by config in manifest");
                    mConfig.setEnvironment(env);
                }
                // Resolves the managers through IOC after ConfigureServices has run above.
                initManager();

                ReportHelper.init();
                // A failed Reporter init is only logged, and init continues.
                if (Reporter.Instance.init(null, null) == false)
                {
                     TRACE.ErrorLn("Reporter init Fail!");
                }

                // Without an app id, init stops here with mInit false, even though managers and
                // reporting were already set up above.
                if (TextUtils.isEmpty(Q1MetaUtils.appId()))
                {
                    TRACE.DebugLog("Init failed, please set your app id in SdkConfig.xml");
                    mInit = false;
                    return;
                }

                mInit = true;

                // The config fetch happens only in login-UI mode, the only mode in which
                // mConfigManager is set.
                if (mConfig.getLoginUI())
                {
                    mConfigManager.getConfigAsync();
                }
                // Downloader mode skips the Reporter lifecycle calls, the online-time start and
                // the init event.
                if (!mConfig.getIsDownloader())
                {
                    Reporter.Instance.onCreate();
                    mOnlineTimeManager.onResume();
                    Reporter.Instance.openSdk();
                    ReportHelper.track(ReportConstants.Q1_INIT_SDK);
                }

                TRACE.DebugLog("Init succeed, environment: " + getConfig().getEnvironment());
            }
            catch (Exception ex)
            {
                //不抛出异常 上报异常，并计入启动失败数
                TRACE.DebugLog("Init failed, " + ex.Message + ex.StackTrace);
                // The exception is swallowed. The failure is reported both as a tracked event
                // carrying the message and through Reporter.openSdkError.
                ReportHelper.track(ReportConstants.Q1_INIT_SDK_ERROR, ParamsHelper.createParams(ReportConstants.MSG, ex.Message));
                Reporter.Instance.openSdkError("msg=" + ex.Message);
                mInit = false;
            }
        }

        public void hideFloatBall()
        {
        }

        public void createFloatBall()
        {
            if (!mInit) return;
            // Uses mViewManager, which is set only when login UI was enabled at init.
            mViewManager.showFloatBall();
        }

        public Context getApplicationContext()
        {
            return mApplicationContext;
        }

        public void onStart()
        {
            Reporter.Instance.onStart();
        }

        public void onRestart()
        {
            Reporter.Instance.onRestart();
        }

        public void onResume()
        {
            // Each resume replaces the network configuration, so device ids and meta values are
            // read again.
            this.mConfiguration = new Q1Configuration();
            mOnlineTimeManager.onResume();
            Reporter.Instance.onResume();
            ReportHelper.track(ReportConstants.Q1_RESUME);
        }

        /// <summary>
        /// Mirrors onResume: pauses online-time counting, then notifies Reporter and tracks a pause
        /// event.
        /// </summary>
        public void onPause()
        {
            mOnlineTimeManager.onPause();
            Reporter.Instance.onPause();
            ReportHelper.track(ReportConstants.Q1_PAUSE);
        }

        public void onStop()
        {
            Reporter.Instance.onStop();
        }

        public void onDestroy()
        {
            Reporter.Instance.onDestroy();
        }

        public void onWindowFocusChanged(bool hasFocus)
        {
        }

        /**
         * 渠道登录
         */
        public void login()
        {
            if (!mInit) return;
                            
            // With login UI off, this does nothing beyond the init check.
            if (mConfig.getLoginUI())
            {
                mUserManager.login();
            }
        }

        /// <summary>
        /// Tears down the SDK and releases the trace module init created, whose threads would keep
        /// the game's process alive. Afterwards mConfig is null, so methods that read it without
        /// checking mInit will throw.
        /// </summary>
        public void Exit()
        {
            if (!mInit) return;
            TRACE.DebugLog("q1sdk Exit");

            try
            {
                //退出总结在线时长
                mOnlineTimeManager.reportOnlineTimeInternal();
                mIsRoleLogin = false;
                if (mConfig.getLoginUI())
                {
                    mViewManager.Release();
                }
                Reporter.Instance.logout();
                onDestroy();
            }
            finally
            {
                // Runs even when the teardown above throws, so BugTrace is still released. An
                // exception then continues past this block, and the lines after it do not run.
                if (mConfig.getBugTrace())
                {
                    BugTrace.BugTraceSDK.Release();
                }
            }
            mConfig = null;
            mInit = false;
            m_trace.Release();
            m_trace = null;
        }

        /**
         * 切换或退出账户
         */
        public void logout()
        {
            if (!mInit) return;
            TRACE.DebugLog("q1sdk logout");

            // Any exception in this block is swallowed, and a step that throws skips everything
            // after it, including clearing the shared params.
            try
            {
                mOnlineTimeManager.reportOnlineTimeInternal();
                //退出总结在线时长
                mIsRoleLogin = false;
                if (mConfig.getLoginUI())
                {
                    mUserManager.logout();
                }
                // Drops every shared parameter, including the payment parameters that pay stored
                // under reportFreeParamsInfo.
                mSharedParams.Clear();
            }
            catch
            {

            }
        }

        /**
         * 注册
         */
        public void register()
        {
            if (!mInit) return;
            mViewManager.showAccountRegister();
        }

        /**
         * 实名认证
         */
        public void authentication()
        {
            if (!mInit) return;
            mViewManager.showAuthentication();
        }

        /**
         * 找回密码
         */
        public void RetrievePassWord()
        {
            if (!mInit) return;
            mViewManager.showRetrievePassword("");
        }

        /**
         * 绑定手机号
         */
        public void BindingPhone()
        {
            if (!mInit) return;
            mViewManager.showBindingPhone();
        }

        public void pay(PayParams paras)
        {
            // Stores the payment parameters under reportFreeParamsInfo, where they stay until
            // overwritten or cleared by logout, then passes them to FreeManager.
            if (!mInit) return;
            // 存储参数
            this.putSharedParams("reportFreeParamsInfo", paras);
            IOC.GetService<FreeManager>().free(paras);
        }

        public void switchAccount()
        {
            // Like login, this acts only in login-UI mode.
            if (!mInit) return;
            if (mConfig.getLoginUI())
            {
                mUserManager.switchAccount();
            }
        }

        /// <summary>
        /// Has no mInit check, so it needs mViewManager to have been set by an init with login UI
        /// on.
        /// </summary>
        public void openLink(string url)
        {
            mViewManager.showOpenLink(url);
        }

        /// <summary>
        /// Returns -1 before init and 0 when login UI is off.
        /// </summary>
        public int getIdAuth()
        {
            if (!mInit) return -1;
            if (mConfig.getLoginUI())
            {
                return mUserManager.getIdAuth();
            }
            else
            {
                return 0;
            }
        }

        /**
         * 网络配置
         **/
        public Q1Configuration getConfiguration()
        {
            // Before the first onResume, every call builds a new instance and does not store it,
            // so each call reads the device values afresh.
            return this.mConfiguration == null ? new Q1Configuration() : this.mConfiguration;
        }


        /**
         * 用于运行时切换环境，release不同渠道的sdk，切换后需要重启程序生效(仅供开发和测试使用)
         * @param environment 环境值，一定要保证游戏最终发布时渠道打包配置为正式环境。
         */
        public void setEnvironment(int environment)
        {
            // Later reads of the config see the new value. With login UI on, the server config is
            // fetched again for the new environment.
            if (!mInit) return;
            TRACE.DebugLog(TAG + ":setEnvironment: " + environment);
            mConfig.setEnvironment(environment);
            if (mConfig.getLoginUI())
            {
                mConfigManager.getConfigAsync();
            }
        }

        /**
         *
         * (综合研发设置RadID RSID)
         * @param radid 召唤兽活动投放ID
         * @param rsid 召唤兽对应的区ID
         */
        public void setRaidAndRsid(string radid, string rsid)
        {
            if (!mInit) return;
            TRACE.DebugLog("setRaidAndRsid, radid:  " + radid + ", rsid: " + rsid);
            // Forwards to the channel manager, which init always resolves.
            mChannelService.setRadidAndRsid(radid, rsid);
        }

        /**
         * 是否是debug模式
         * @return
         */
        public bool isDebug()
        {
            // mConfig is null before init and after Exit, so this returns false instead of
            // throwing.
            if (mConfig == null)
            {
                return false;
            }

            return mConfig.getEnvironment() == SdkEnvironment.ENV_DEBUG;
        }

        /**
         * 检查是否需要显示隐私政策
         *
         * @return
         */
        public bool shouldShowPrivacyPolicy()
        {
            // Needs both conditions: the config manager asks for the policy and the user has not
            // agreed. ConfigManager is resolved through IOC rather than read from the field, which
            // is set only with login UI on.
            bool hasAgreePrivacyPolicy = Q1SpUtils.hasAgreePrivacyPolicy();
            if (IOC.GetService<ConfigManager>().needShowPrivacyPolicy() && !hasAgreePrivacyPolicy)
            {
                return true;
            }
            return false;
        }

        /**
        * 检查是否已同意隐私政策
        *
        * @return
        */
        public bool IsAgreePrivacyPolicy()
        {
            return Q1SpUtils.hasAgreePrivacyPolicy();
        }


        /**
        * 显示隐私政策
        */
        public void showPrivacyPolicy()
        {
            if (!mInit) return;
            // When nothing needs showing, the agree callback fires at once with true.
            if (shouldShowPrivacyPolicy())
            {
                mViewManager.showPrivacyPolicy();
            }
            else
            {
                CallbackManager.getInstance().onAgreeResult(true);
            }
        }

        /**
         * 游戏是否已经登录角色（渠道要求的参数）
         *
         * @return
         */
        public bool isRoleLogin()
        {
            return mIsRoleLogin;
        }

        /**
         * 设置游戏已登录当前角色
         *
         * @param roleLogin
         */
        public void setRoleLogin(bool roleLogin)
        {
            // Set by the caller. init never sets it, while logout and Exit reset it to false.
            mIsRoleLogin = roleLogin;
        }

        /// <summary>
        /// Overwrites an existing key. Throws while mSharedParams is still null, that is, before
        /// initManager has run.
        /// </summary>
        public void putSharedParams<T>(String key, T value)
        {
            mSharedParams[key] = value;
        }

        /// <summary>
        /// Before init, returns default(T) and ignores defaultValue. A stored value or defaultValue
        /// that is not a T throws InvalidCastException, and a null defaultValue with a value-type T
        /// throws. For example, getSharedParams&lt;int&gt;("k", 5) with no "k" returns 5.
        /// </summary>
        public T getSharedParams<T>(String key, object defaultValue)
        {
            if (mSharedParams == null)
            {
                return default(T);
            }

            if (mSharedParams.ContainsKey(key))
            {
                return (T)mSharedParams[key];
            }
            return (T)defaultValue;
        }

        /// <summary>
        /// A missing key or an uninitialised dictionary is a no-op.
        /// </summary>
        public void removeSharedParams(String key)
        {
            if (mSharedParams == null)
            {
                return;
            }

            if (!mSharedParams.ContainsKey(key))
            {
                return;
            }

            mSharedParams.Remove(key);
        }

        /// <summary>
        /// BugTrace对外接口,使用举例:Q1Sdk.sharedInstance().Trace(TraceLevel.Error, "OnGUI Exception: {0}", ex);
        /// </summary>
        /// <param name="level">警报级别</param>
        /// <param name="szFormat">消息内容</param>
        public void Trace(BugTrace.TraceLevel level, string szFormat)
        {
            // The trace type from the meta config chooses the sink: 0 for the local log, 1 for
            // BugTrace only, 2 for both. Any other value drops the message.
            int traceType = Q1MetaUtils.getTraceType();
            switch (traceType)
            {
                case 0:
                    CacheLocal(level, szFormat);
                    break;
                case 1:
                    ReportRemote(level, szFormat);
                    break;
                case 2:
                    CacheLocal(level, szFormat);
                    ReportRemote(level, szFormat);
                    break;
            }
        }

        // 缓存Log至本地
        private void CacheLocal(BugTrace.TraceLevel level, string szFormat)
        {
            // Crash is written with ErrorLn, the same as Error.
            switch (level)
            {
                case BugTrace.TraceLevel.Debug:
                    TRACE.DebugLog(szFormat);
                    break;
                case BugTrace.TraceLevel.Warning:
                    TRACE.WarningLn(szFormat);
                    break;
                case BugTrace.TraceLevel.Error:
                    TRACE.ErrorLn(szFormat);
                    break;
                case BugTrace.TraceLevel.Crash:
                    TRACE.ErrorLn(szFormat);
                    break;
            }
        }

        // 上报Log至BugTrace
        private void ReportRemote(BugTrace.TraceLevel level, string szFormat)
        {
            // Each level goes to the matching BugTraceSDK report method, always with the same
            // fixed first two arguments.
            switch (level)
            {
                case BugTrace.TraceLevel.Debug:
                    BugTrace.BugTraceSDK.ReportInfo<Q1Sdk>(1, "SDK", szFormat);
                    break;
                case BugTrace.TraceLevel.Warning:
                    BugTrace.BugTraceSDK.ReportWarning<Q1Sdk>(1, "SDK", szFormat);
                    break;
                case BugTrace.TraceLevel.Error:
                    BugTrace.BugTraceSDK.ReportError<Q1Sdk>(1, "SDK", szFormat);
                    break;
                case BugTrace.TraceLevel.Crash:
                    BugTrace.BugTraceSDK.ReportCrash<Q1Sdk>(1, "SDK", szFormat);
                    break;
            }
        }
    }
}
