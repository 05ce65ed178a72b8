namespace WinSDK.Common.Def
{
    /// <summary>
    /// Login kinds that DefaultLoginCallback tells apart; the numbers are the login entry types of
    /// CommConstants (1 phone, 2 account, 3 one-key, 4 guest, 5 register, 6 random register,
    /// 8 register-bind).
    /// </summary>
    public static class LoginType
    {
        public const int TYPE_PHONE = CommConstants.LOGIN_FOR_PHONE;
        public const int TYPE_DEFAULT = CommConstants.LOGIN_FOR_ACCOUNT;
        public const int TYPE_DUST = CommConstants.LOGIN_FOR_ONE_KEY;
        public const int TYPE_VISITOR = CommConstants.LOGIN_FOR_GUEST_LOGIN;
        public const int TYPE_REGISTER = CommConstants.LOGIN_FOR_REGISTER;
        public const int TYPE_QUICK_CHECK = CommConstants.LOGIN_FOR_RANDOM_REGISTER;
        public const int TYPE_UPGRADE_REGISTER_ACCOUNT = CommConstants.LOGIN_CALLBACK_REGISTER_BIND;

        public const int PHONE = TYPE_PHONE;
        public const int GUEST = TYPE_VISITOR;
        public const int PASSWORD = TYPE_REGISTER;
    }

    /// <summary>
    /// What a password registration reports as: a new account or the binding of a guest.
    /// </summary>
    public enum ReportType
    {
        REGISTER_BY_PASSWORD = LoginType.TYPE_REGISTER,
        BIND_BY_PASSWORD = LoginType.TYPE_UPGRADE_REGISTER_ACCOUNT,
    }

    public enum ReportErrorCode
    {
        correct = 0,
    }

    /// <summary>
    /// Error codes of the account server that the UI acts on.
    /// </summary>
    public enum Code
    {
        /// <summary>
        /// The phone number is already bound to another account.
        /// </summary>
        PHONE_MAIL_EXIST = 1004,
    }

    public enum WEB_RESULT
    {
        /// <summary>
        /// The account exists: binding it asks for its password.
        /// </summary>
        RESULT_ACCOUNT_ISEXIST = 1003,
    }

    /// <summary>
    /// Buttons of a tip, as ViewManager.ShowTip takes them.
    /// </summary>
    public static class WinSDKMessageBoxButtons
    {
        public const int OK = 0;
    }

    public enum CategoryType
    {
        GameUI = 1,
    }

    public enum GameUIType
    {
        LoadingUI = 1,
        RetrievePassUI = 2,
    }
}
