/*
 * Defines result codes for login, binding, payment, permission requests, registration, red packets
 * and addiction checks. Zero is success, and -1 and -2 mark missing bind or login data. Codes 1 to
 * 3 are permission refusals, and 1000 to 1004 cover login cancel and payment outcomes.
 */
namespace WinSDK.Common.Def
{
    public class CommResultCode
    {
        /**
        * 成功
        * CODE : 0
        */
        public const int RESULT_OK = 0;
        /**
         * 无绑定信息, 取消绑定信息
         * CODE : -1
         */
        public const int RESULT_NO_BIND = -1;
        /**
         * 无登录信息, 取消登录信息
         * CODE : -2
         */
        public const int RESULT_NO_LOGIN = -2;
        /**
         * 登录取消
         * CODE : 1000
         */
        public const int RESULT_LOGIN_CANCEL = 1000;
        /**
         * 取消支付
         * CODE : 1001
         */
        public const int RESULT_FREE_CANCEL = 1001;
        /**
         * 支付失败
         * CODE ：1002
         */
        public const int RESULT_FREE_ERROR = 1002;
        /**
         * 订单签名出错
         * CODE ：1003
         */
        public const int RESULT_FREE_ORDER_SIGN_ERROR = 1003;
        /**
         * 支付成功
         * CODE ：1004
         */
        public const int RESULT_FREE_FINISH = 1004;

        /**
         * 用户不同意权限
         * CODE ：1
         */
        public const int RESULT_REFUSE = 1;

        /**
         * 拒绝后不再提示,需要手动去设置页打开
         * CODE : 2
         */
        public const int RESULT_REFUSE_FOREVER = 2;

        /**
         * 用户放弃权限
         * CODE : 3
         */
        public const int RESULT_REFUSE_CANCEL_PERMISSION = 3;

        /// <summary>
        /// Password errors use 10001 here, while CommConstants uses 7 for the same case, so check
        /// which table a caller reads before comparing.
        /// </summary>
        public const int RESULT_LOGIN_PASSWORD_ERROR = 10001;

        public const int RESULT_SUPPORT_REGISTER = 1006;

        /**
         * code 账号不存在，提示跳转到注册页面
         */
        public const int RESULT_ACCOUNT_NOT_EXIST = -1051;

        /**
         * 未绑定手机号
         */
        public const int RESULT_NOT_BIND_ACCOUNT = -1056;

        //红包领取
        public const int RESULT_REDPACKET_EXIST = 1073;
        /// <summary>
        /// A red packet that exists is 1073 and one that does not is 1072, the reverse of the order
        /// of the fields.
        /// </summary>
        public const int RESULT_REDPACKET_NOEXIST = 1072;

        //实名反指
        public const int RESULT_ADDICTION_GRAND_TOTAL = 1080;
        public const int RESULT_ADDICTION_NOT_GAME = 1081;
    }
}
