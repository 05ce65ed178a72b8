/*
 * Handles the result of a login request. On success it clears stored temporary state, publishes
 * events and reports chosen by the login and report types, and closes or hides the login UI. It
 * then refreshes the session, shows the register-success dialog for a quick-check login, or
 * refreshes the user, saves the account and completes the login. On failure it hides loading, may
 * prompt for phone binding, forwards the error to CallbackManager.onLoginResult and sends one
 * failure report. The nested Builder carries the credentials and flags, and the constructor copies
 * them once.
 */
using System;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class DefaultLoginCallback : InnerCallback<LoginEntity>
    {
        /// <summary>
        /// A fluent carrier for the constructor's inputs; each setter returns the builder for
        /// chaining, and isAuth becomes the callback's session-refresh flag.
        /// </summary>
        public class Builder
        {
            private string userName;
            private string passWord;
            private int loginType;
            private bool isAuth;
            private int reportType;
            private bool isStorage = false;
            public Builder() { }
            public string GetUserName() { return userName; }
            public Builder SetUserName(string username) { userName = username; return this; }
            public string GetPassWord() { return passWord; }
            public Builder SetPassWord(string password) { passWord = password; return this; }

            public int GetLoginType() { return loginType; }
            public Builder SetLoginType(int loginType) { this.loginType = loginType; return this; }
            public bool GetIsAuth() { return isAuth; }
            public Builder SetIsAuth(bool isAuth) { this.isAuth = isAuth; return this; }
            public int GetReportType() { return reportType; }
            public Builder SetReportType(int reportType) { this.reportType = reportType; return this; }
            public bool GetIsStorage() { return isStorage; }
            public Builder SetIsStorage(bool isStorage) { this.isStorage = isStorage; return this; }
            public DefaultLoginCallback build()
            {
                return new DefaultLoginCallback(this);
            }

            /// <summary>
            /// The password shows as six asterisks when set and as an empty string when null or
            /// empty, so the constructor can log this text.
            /// </summary>
            public override string ToString()
            {
                return "Builder{" +
                        "userName='" + userName + '\'' +
                        ", passWord='" + (string.IsNullOrEmpty(passWord) ? "" : "******") + '\'' +
                        ", loginType=" + loginType +
                        ", isAuth=" + isAuth +
                        ", reportType=" + reportType +
                        ", isStorage=" + isStorage +
                        '}';
            }
        }

        private String username;
        private String password;
        private int loginType;
        private int reportType;

        /// <summary>
        /// Field initializers run for both constructors, so the LoginManager and its isSupport
        /// result are fixed when the callback is created, not when a response arrives.
        /// </summary>
        private LoginManager manager = IOC.GetService<LoginManager>();
        private bool support = IOC.GetService<LoginManager>().isSupport();
        private bool isRefreshSession = false;
        private bool isStorage = false;
        public DefaultLoginCallback(Builder builder)
        {
            username = builder.GetUserName();
            password = builder.GetPassWord();
            loginType = builder.GetLoginType();
            reportType = builder.GetReportType();
            isRefreshSession = builder.GetIsAuth();
            isStorage = builder.GetIsStorage();
            TRACE.DebugLog("login builder:" + builder.ToString());
        }
        /// <summary>
        /// Leaves the credentials null and loginType and reportType at 0, and loginType 0 fails the
        /// positive check in onSuccess, so no account is ever saved through this instance.
        /// </summary>
        public DefaultLoginCallback()
        {

        }

        public  void onSuccess(Response<LoginEntity> response)
        {
            LoginEntity result = response.getResult();
            string message = response.getMessage();
            // This local UserManager shadows the LoginManager field named manager, so below plain
            // manager means the UserManager and this.manager means the LoginManager.
            UserManager manager = IOC.GetService<UserManager>();
            // On every success, before any branching, the saved random-account credentials and the
            // edit flag are cleared and the shared isBind parameter is reset.
            manager.saveRandomAccount("", "");
            SpUtils.putBoolean(SpConstants.SP_SAVE_EDIT, false);
            Q1Sdk.sharedInstance().putSharedParams<Boolean>("isBind", false);
            TRACE.DebugLog("login success" + result.ToString());
            switch (loginType)
            {
                case LoginType.TYPE_VISITOR:
                    ReportHelper.setReport(ReportConstants.REQUEST_ONE_KEY_LOGIN_SUC, message, 0);
                    break;
                case LoginType.TYPE_REGISTER:
                    IOC.GetService<IEventEngine>().FireExecute((ushort)1, (byte)2, (uint)1, (object)response);
                    ReportHelper.setReport(ReportConstants.REQUEST_REGISTER_SUC, message, 0);
                    break;
                case LoginType.TYPE_PHONE:
                    IOC.GetService<IEventEngine>().FireExecute((ushort)1, (byte)6, (uint)1, (object)response);
                    ReportHelper.setReport(ReportConstants.REQUEST_PHONE_LOGIN_SUC, message, 0);
                    break;
                case LoginType.TYPE_DEFAULT:
                    IOC.GetService<IEventEngine>().FireExecute((ushort)1, (byte)4, (uint)1, (object)response);
                    ReportHelper.setReport(ReportConstants.REQUEST_ACCOUNT_LOGIN_SUC, message, 0);
                    break;
                case LoginType.TYPE_DUST:
                    ReportHelper.setReport(ReportConstants.REQUEST_VISITOR_LOGIN_SUC, message, 0);
                    break;
            }
            // This switch runs independently of the one above, so an upgrade-register report type
            // adds its own event and report on top of the login-type ones.
            switch (reportType)
            {
                case LoginType.TYPE_UPGRADE_REGISTER_ACCOUNT:
                    IOC.GetService<IEventEngine>().FireExecute((ushort)3, (byte)12, (uint)1, (object)response);
                    ReportHelper.setReport(ReportConstants.REQUEST_UPGRADE_REGISTER_ACCOUNT_SUC, message, 0);
                    break;
            }

            // 是否系统支持
            if (support)
            {
                // 关闭登录窗口
                this.manager.finishAuthActivity();
            }
            else
            {
                // 隐藏框框
                this.manager.hideCustomLoadingView();
            }
            // 刷新会话
            if (isRefreshSession)
            {
                // 更新用户信息
                manager.refreshUserInfo(result);
                // 上报
                ReportHelper.track(ReportConstants.REQUEST_REFRESH_SESSION_SUC, ReportHelper.getPropertiesMap(message, 0));

            }
            else
            {
                // A quick-check login neither refreshes the user nor completes the login here; it
                // only passes the account, password, storage permission and login entity to the
                // register-success dialog.
                if(loginType== LoginType.TYPE_QUICK_CHECK)
                {
                    RandomRegisterEntity entity = new RandomRegisterEntity();
                    entity.setAccount(username);
                    entity.setPass(password);
                    entity.setStoragePermission(isStorage);
                    entity.setLoginEntity(result);
                    IOC.GetService<ViewManager>().showRegisterSuccessDialog(entity);
                }
                else
                {
                    // 刷新用户信息
                    UserInfo userInfo = manager.refreshUserInfo(result);


                    // Accounts are saved only for positive login types, and the saved type is
                    // normalized first: a register login is stored as TYPE_DEFAULT and a dust
                    // login as TYPE_PHONE.
                    if (loginType > 0)
                    {
                        // 创建账号登录 需要保存为
                        if(loginType == LoginType.TYPE_REGISTER || loginType== LoginType.TYPE_QUICK_CHECK)
                        { 
                            // This reassigns the field itself, so the instance keeps the
                            // normalized type after this call.
                            loginType = LoginType.TYPE_DEFAULT;
                        }
                        // 静默注册登录为手机号码登录
                        if(loginType==LoginType.TYPE_DUST)
                        {
                            loginType = LoginType.TYPE_PHONE;
                        }
                        // 保存账户
                        AccountManager accountManager = IOC.GetService<AccountManager>();
                        // The saved user info is read back from the UserManager after the refresh
                        // above, together with the current time in milliseconds.
                        accountManager.saveAccountInfo(username, password, Api.currentTimeMillis(), loginType, manager.getUserInfo());
                        TRACE.DebugLog("saveLoginType:" + loginType + ",username：" + username);
                        // 保存登录类型
                        Q1SpUtils.saveLoginType(loginType);
                    }
                    // 处理登录成功逻辑
                    manager.handleLoginSuc(userInfo);
                }
            }
        }


        public  void onFailure(int errorCode, string msg)
        {
            Response<LoginEntity> res = new Response<LoginEntity>();
            res.setErrorCode(errorCode);
            res.setMessage(msg);
            // Loading is hidden in one of two ways, depending on whether the login manager
            // reported support when this callback was created.
            if (support)
            {
                manager.setLoadingViewVisibility(false);
            }
            else
            {
                manager.hideCustomLoadingView();
            }
            ViewManager viewManager = IOC.GetService<ViewManager>();

            // After loading is hidden and any phone-binding prompt is shown, every failure reaches
            // the SDK consumer through CallbackManager.onLoginResult, with null user info that
            // CallbackManager replaces by an empty UserInfo.
            TRACE.DebugLog("login onFailure errorCode:" + errorCode + ",msg:" + msg + "，username：" + username);
            // 绑定手机弹窗
            if (errorCode == 2 || errorCode == 3)
            {
                // Error codes 2 and 3 both store the username as the shared account parameter,
                // close the login window and show the phone-login prompt with that code; only the
                // tracked alert differs.
                Q1Sdk.sharedInstance().putSharedParams<string>("account", username);
                manager.finishAuthActivity();
                if (errorCode == 2)
                {
                    ReportHelper.track(ReportConstants.SHOW_NOBIND_PHONE_ALERT);
                }
                else
                {
                    ReportHelper.track(ReportConstants.SHOW_MOBILE_DIFF_BINDPHONE_ALERT);
                }
                viewManager.showPhoneLoginPrompt(errorCode);
            }
            // 登录回调
            CallbackManager.getInstance().onLoginResult(errorCode, null, msg);

            /**
             * 登录失败上报
             */
            if (isRefreshSession)
            {
                // Only the first matching condition reports, so a session refresh takes precedence
                // over every login type, and a visitor login is reported as such even with an
                // upgrade-register report type. Visitor, dust and refresh failures publish no
                // event.
                ReportHelper.setReport(ReportConstants.REQUEST_REFRESH_SESSION_FAILED, msg, errorCode);
            }
            else if (loginType == LoginType.TYPE_VISITOR)
            {
                ReportHelper.setReport(ReportConstants.REQUEST_ONE_KEY_LOGIN_FAILED, msg, errorCode);
            }
            else if (reportType == LoginType.TYPE_UPGRADE_REGISTER_ACCOUNT)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)3, (byte)12, (uint)2, (object)res);
                ReportHelper.setReport(ReportConstants.REQUEST_UPGRADE_REGISTER_ACCOUNT_FAILED, msg, errorCode);
            }
            else if (loginType == LoginType.TYPE_DEFAULT)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)1, (byte)4, (uint)2, (object)res);
                ReportHelper.setReport(ReportConstants.REQUEST_ACCOUNT_LOGIN_FAILED, msg, errorCode);
            }
            else if (loginType == LoginType.TYPE_PHONE)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)1, (byte)6, (uint)2, (object)res);
                ReportHelper.setReport(ReportConstants.REQUEST_PHONE_LOGIN_FAILED, msg, errorCode);
            }
            else if (loginType == LoginType.TYPE_REGISTER)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)1, (byte)2, (uint)2, (object)res);
                ReportHelper.setReport(ReportConstants.REQUEST_REGISTER_FAILED, msg, errorCode);
            }
            else if (loginType == LoginType.TYPE_DUST)
            {
                ReportHelper.setReport(ReportConstants.REQUEST_VISITOR_LOGIN_FAILED, msg, errorCode);
            }

        }
    }
}
