using DGlobalEvent = global::Common.Def.DGlobalEvent;

namespace WinSDK.Common.Def
{
    // The names the UI subscribes to the event engine with. Main ids are DGlobalEvent's; source
    // types and source ids are the numbers that the firing side (HttpRequestReturnCallback,
    // DefaultLoginCallback, DefaultCodeCallback, ViewManagerImpl) passes, 1 success, 2 failure.

    /// <summary>
    /// Main ids of the phone login panel.
    /// </summary>
    public enum MainCmdID
    {
        CMD_TCP_ACCOUNTS = DGlobalEvent.EVENT_ACCOUNT,
        CMD_TCP_ASSIST = DGlobalEvent.EVENT_GETCAPTCHA,
    }

    public enum SubCmdID
    {
        /// <summary>
        /// Phone login result (DefaultLoginCallback, TYPE_PHONE).
        /// </summary>
        SUB_C_CHECK_CELLPHONE = 6,
        /// <summary>
        /// Login captcha sent (DefaultCodeCallback, captcha type 1).
        /// </summary>
        SUB_S_REGISTER_INPUTTED = 11,
    }

    /// <summary>
    /// Main ids of the bind-phone panel.
    /// </summary>
    public enum MessageIdentifier
    {
        TYPE_ACCOUNT_MOBILE = DGlobalEvent.EVENT_GETCAPTCHA,
        TYPE_BIND = DGlobalEvent.EVENT_ACCOUNT_BIND,
    }

    public enum EnumAccount
    {
        /// <summary>
        /// Bind captcha sent (DefaultCodeCallback, captcha type 5).
        /// </summary>
        AccountRegisterCheckExist = 9,
    }

    public enum EnumBind
    {
        /// <summary>
        /// Phone bound (UCBindPhone's own request).
        /// </summary>
        BINDING_PHONE = 16,
    }

    /// <summary>
    /// Main ids of the guest-upgrade panel.
    /// </summary>
    public static class EventMainTypes
    {
        public const int MAIN_REQUEST_CHECK = DGlobalEvent.EVENT_ACCOUNT;
        public const int MAIN_REQUEST_LOGIN = DGlobalEvent.EVENT_ACCOUNT_BIND;
    }

    public static class CommonRequestServerType
    {
        /// <summary>
        /// Account name exists (checkUserNameExist).
        /// </summary>
        public const int SERVER_REQUEST_CHECK = 1;
        /// <summary>
        /// Guest upgraded by registering (DefaultLoginCallback, TYPE_UPGRADE_REGISTER_ACCOUNT).
        /// </summary>
        public const int SERVER_REQUEST_ACCOUNTLOGIN_REGISTER = 12;
    }

    public static class EventConstants
    {
        public const int ACCOUNT_REGISTER_CHECK_EXIST_SUC = 1;
        public const int ACCOUNT_REGISTER_CHECK_EXIST_FAILED = 2;
        public const int ACCOUNT_LOGIN_REGISTER_SUC = 1;
        public const int ACCOUNT_LOGIN_REGISTER_FAILED = 2;
    }

    /// <summary>
    /// Main id of the old-account bind panel's captcha request.
    /// </summary>
    public enum ENUM_EVENT
    {
        LPN_CMD_ACCOUNT_REGISTER = 5,
    }

    public enum EventSessionType
    {
        LP_SRC_HTTP_SEND_CAPTCHA = 1,
    }

    public enum REQUESTCODE
    {
        CAPTCHAREGISTER = 1,
        ACCOUNTCHECK = 2,
    }

    /// <summary>
    /// Main id and source type of the find-password captcha request.
    /// </summary>
    public enum EventMainID
    {
        EVENT_MAIN_REQUEST = DGlobalEvent.EVENT_ACCOUNT,
    }

    public enum EventBaseDef
    {
        REQUEST_EVENT_SRC_FORGET_PW = 21,
    }

    /// <summary>
    /// The loading dialog's event: ViewManager.dismissLoading fires (EventLoading, LoadingHide, 0).
    /// </summary>
    public enum EventObserver
    {
        EventLoading = DGlobalEvent.EVENT_LOADING,
    }

    public enum EventLoadingType
    {
        LoadingHide = 1,
    }
}
