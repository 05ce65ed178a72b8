/*
 * Handles a session-refresh request. Success refreshes the stored user from the login entity,
 * completes the login, passes the user name to ReportHelper.autoLogin and tracks success. Failure
 * tracks the error and shows the login window.
 */
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class RefreshSessionCallback : InnerCallback<LoginEntity>
    {
        public void onFailure(int errorCode,string msg)
        {
            // 上报
            ReportHelper.track(ReportConstants.REQUEST_REFRESH_SESSION_FAILED, ReportHelper.getPropertiesMap(msg, errorCode));
            // 弹出登录窗口
            IOC.GetService<ViewManager>().showLogin();
        }

        public void onSuccess(Response<LoginEntity> data)
        {
            UserManager manager = IOC.GetService<UserManager>();
            UserInfo _info = manager.refreshUserInfo(data.result);
            // 保存会话信息
            manager.handleLoginSuc(_info);
            // 刷新基础服务身份
            UserInfo info = manager.getUserInfo();

            // The user name is read back from the UserManager after handleLoginSuc, not taken from
            // the refreshed info.
            ReportHelper.autoLogin(info.getUserName());
            // 上报
            ReportHelper.track(ReportConstants.REQUEST_REFRESH_SESSION_SUC, ReportHelper.getPropertiesMap(data.message, 0));
        }
    }
}
