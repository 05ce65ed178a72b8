using System.Collections.Generic;
using WinSDK.Client.Interface.Service;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    /// <summary>
    /// The signed-in user and the session: tokens, the login dialog, the timers that refresh the
    /// session and check the play time, and the game's login callback.
    /// </summary>
    public class UserManagerImpl : UserManager
    {
        public const string TAG = "UserManager";

        /// <summary>
        /// The anti-addiction check runs every 5 minutes, the token check every 10.
        /// </summary>
        private const int PREVENT_ADDICTION_PERIOD = 5 * 60 * 1000;
        private const int REFRESH_TOKEN_PERIOD = 10 * 60 * 1000;

        private readonly UserService mUserService;
        private readonly ViewManager mViewManager;
        private readonly ConfigManager mConfigManager;
        private readonly List<LoginStateCallback> mLoginCallbacks = new List<LoginStateCallback>();
        private UserInfo mUserInfo;
        private TimerHelper mPreventAddictionTimer;
        private TimerHelper mRefreshTokenTimer;

        public UserManagerImpl(UserService userService, ViewManager viewManager, ConfigManager configManager)
        {
            mUserService = userService;
            mViewManager = viewManager;
            mConfigManager = configManager;
        }

        /// <summary>
        /// With a saved session, signs in again by refreshing it (its failure shows the login
        /// dialog); otherwise shows the login dialog on the way last used.
        /// </summary>
        public void login()
        {
            UserInfo cached = mUserService.getCacheUserInfo();
            if (cached != null && !TextUtils.isEmpty(getRefreshToken()))
            {
                mUserInfo = cached;
                HttpRequestHelper.refreshSession(new RefreshSessionCallback(), false);
                return;
            }
            mViewManager.showLoginWay(Q1SpUtils.getLoginType());
        }

        public void logout()
        {
            StopRefreshToken();
            if (mPreventAddictionTimer != null && mPreventAddictionTimer.stateTimer != null)
            {
                mPreventAddictionTimer.Release();
            }
            mPreventAddictionTimer = null;
            Q1SpUtils.saveAccessToken("");
            Q1SpUtils.saveRefreshToken("");
            mUserService.deleteUserInfo();
            mUserInfo = null;
            HttpRequestHelper.setHeaders("");
            loginStateChange(CommResultCode.RESULT_NO_LOGIN);
        }

        /// <summary>
        /// 0 not verified, 1 minor, 2 adult (Q1Sdk answers -1 before init).
        /// </summary>
        public int getIdAuth()
        {
            if (mUserInfo == null || mUserInfo.getRealNameStatus() == CommConstants.NOT_AUTHENTICATION)
            {
                return 0;
            }
            return mUserInfo.getNoneKid() == (int)NoneKidEnum.Kid ? 1 : 2;
        }

        public void switchAccount()
        {
            logout();
            mViewManager.showLoginWay(Q1SpUtils.getLoginType());
        }

        public void register()
        {
            mViewManager.showAccountRegister();
        }

        /// <summary>
        /// Keeps the session, tells the game, starts the session timers (once) and shows what the
        /// config asks after a login: the guest hint or the real-name hint.
        /// </summary>
        public void handleLoginSuc(UserInfo entity)
        {
            mUserInfo = entity;
            HttpRequestHelper.setHeaders(getAccessToken());
            mUserService.saveUserInfo(entity);
            Q1SpUtils.saveUserId(entity.getUserId());
            ReportHelper.login(entity.getUserId());
            CallbackManager.getInstance().onLoginResult(CommResultCode.RESULT_OK, entity, "登录成功");

            if (mPreventAddictionTimer == null)
            {
                mPreventAddictionTimer = new TimerHelper(TimerType.PreventAddiction);
                mPreventAddictionTimer.TimerTask(0, PREVENT_ADDICTION_PERIOD);
            }
            if (mRefreshTokenTimer == null)
            {
                mRefreshTokenTimer = new TimerHelper(TimerType.RefreshToken);
                mRefreshTokenTimer.TimerTask(REFRESH_TOKEN_PERIOD, REFRESH_TOKEN_PERIOD);
            }

            if (entity.isVisitor() && mConfigManager.needVisitorHint())
            {
                mViewManager.showVisitorLoginHint(entity);
            }
            else if (mConfigManager.needAuth() && entity.getRealNameStatus() == CommConstants.NOT_AUTHENTICATION)
            {
                mViewManager.showAuthenticationHint(entity);
            }
        }

        public UserInfo getUserInfo()
        {
            return mUserInfo;
        }

        /// <summary>
        /// Keeps the tokens of a login and reads the user from the access token.
        /// </summary>
        public UserInfo refreshUserInfo(LoginEntity data)
        {
            Q1SpUtils.saveAccessToken(data.getAccessToken());
            Q1SpUtils.saveRefreshToken(data.getRefreshToken());
            UserInfo info = mUserService.parseAccessToken(data.getAccessToken());
            info.setRealName(data.getRealName());
            info.setMobile(data.getMobile());
            mUserInfo = info;
            return info;
        }

        public string getRefreshToken()
        {
            return Q1SpUtils.getRefreshToken();
        }

        public void StopRefreshToken()
        {
            if (mRefreshTokenTimer != null && mRefreshTokenTimer.stateTimer != null)
            {
                mRefreshTokenTimer.Release();
            }
            mRefreshTokenTimer = null;
        }

        public string getAccessToken()
        {
            return Q1SpUtils.getAccessToken();
        }

        public void registerLoginCallback(LoginStateCallback callback)
        {
            lock (mLoginCallbacks)
            {
                if (!mLoginCallbacks.Contains(callback))
                {
                    mLoginCallbacks.Add(callback);
                }
            }
        }

        public void unregisterLoginCallback(LoginStateCallback callback)
        {
            lock (mLoginCallbacks)
            {
                mLoginCallbacks.Remove(callback);
            }
        }

        public void loginStateChange(int code)
        {
            LoginStateCallback[] callbacks;
            lock (mLoginCallbacks)
            {
                callbacks = mLoginCallbacks.ToArray();
            }
            foreach (LoginStateCallback callback in callbacks)
            {
                callback.loginStateChanged(code);
            }
        }

        /// <summary>
        /// Keeps the account and password of a quick registration until the next login.
        /// </summary>
        public void saveRandomAccount(string account, string pass)
        {
            SpUtils.putString(SpConstants.SP_REG_ACCOUNT, account);
            SpUtils.putString(SpConstants.SP_REG_PASS, pass);
        }
    }
}
