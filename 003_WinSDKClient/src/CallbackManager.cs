/*
 * Forwards SDK results to the Q1Callback registered with Q1Sdk: login, account binding, payment,
 * real-name authentication and privacy agreement. The callback is fetched from Q1Sdk again on
 * every call, and a single instance is created lazily by getInstance. Every result except the
 * agreement is queued through IThreadExecuteHelper.AddMethod, so the consumer runs when that
 * helper executes the delegate rather than inside the caller. The delegate captures the callback
 * and arguments as they were at the time of the call. When no callback is registered, the result
 * is dropped after any local bookkeeping.
 */
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class CallbackManager
    {
        private static volatile CallbackManager sInstance;

        private CallbackManager()
        {
        }

        public static CallbackManager getInstance()
        {
            if (sInstance == null)
            {
                sInstance = new CallbackManager();
            }
            return sInstance;
        }
        /// <summary>
        /// 登录回调consumer
        /// </summary>
        public void onLoginResult(int code, UserInfo info, string msg)
        {
            // A null info becomes an empty UserInfo, so the consumer always receives a user
            // object, even for failures that pass null.
            if (info == null)
            {
                info = new UserInfo();
            }
            // 登陆状态设置
            IOC.GetService<UserManager>().loginStateChange(code);
            // The login state above is updated before this check, so it changes even when no
            // consumer is registered.
            Q1Callback callback = getCallback();
            if (callback == null) return;
            TRACE.DebugLog("CallbackManager onLoginResult" + info.ToString());
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                LoginResult result = new LoginResult();
                result.setResult(code);
                result.setMessage(msg);
                // The consumer gets a new UserInfo built from info inside the queued delegate, not
                // the instance that was passed in.
                UserInfo _info = new UserInfo(info);
                result.setUserInfo(_info);
                callback.onLoginCallback(result);

            });

        }

        private Q1Callback getCallback()
        {
            Q1Callback callback = Q1Sdk.sharedInstance().getCallback();
            if (callback == null)
            {
                return null;
            }
            return callback;
        }

        /// <summary>
        /// 绑定
        /// </summary>
        public void onBindAccountResult(BindingResult result)
        {
            if (result == null)
            {
                return;
            }
            Q1Callback callback = Q1Sdk.sharedInstance().getCallback();
            if (callback == null) return;
            TRACE.DebugLog("CallbackManager onBindingCallback" + result.ToString());
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                callback.onBindingCallback(result);
            });
        }

        /// <summary>
        ///支付回调consumer
        /// </summary>
        public void onPayCallback(bool isSuccess)
        {
            Q1Callback callback = Q1Sdk.sharedInstance().getCallback();
            if (callback == null) return;
            TRACE.DebugLog("CallbackManager onBindingCallback" + isSuccess.ToString());
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                callback.onPayCallback(isSuccess);
            });
        }


        /// <summary>
        /// 实名认证回调consumer
        /// </summary>
        public void onAuthResult(AuthResult authResult)
        {
            if (authResult == null)
            {
                return;
            }

            Q1Callback callback = Q1Sdk.sharedInstance().getCallback();
            if (callback == null) return;
            TRACE.DebugLog("CallbackManager onAuthCallback" + authResult.ToString());
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                AuthResult result = new AuthResult(authResult);
                callback.onAuthCallback(result);
            });
        }
        public void onAgreeResult(bool agree)
        {
            Q1Callback callback = Q1Sdk.sharedInstance().getCallback();
            if (callback == null) return;
            TRACE.DebugLog("CallbackManager onAgreeResult" + agree.ToString());
            // Unlike the other results, the agreement is delivered directly on the calling thread
            // and is not queued.
            callback.onAgreePriCallback(agree);
        }
    }
}
