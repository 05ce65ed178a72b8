/*
 * Event identifiers 1 to 4 for account switch, captcha callback, bind screen and loading, plus
 * EVENT_MAX at 9999.
 */
namespace Common.Def
{
    public class DGlobalEvent
    {
        public const int EVENT_ACCOUNT = 1; // 切换账号
        public const int EVENT_GETCAPTCHA = 2;// 获取手机验证码回调
        public const int EVENT_ACCOUNT_BIND = 3;// 切换到账号绑定界面
        //刷新界面
        public const int EVENT_LOADING = 4;

        public const int EVENT_MAX = 9999;
    }
}
