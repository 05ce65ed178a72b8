/*
 * Gathers the SDK's shared constants: file names, stored-setting keys, login and verification mode
 * codes, request and error codes, one-key login callback values, payment and permission codes,
 * encryption flags and bit-mask switches. Values repeat across groups, so 1 means phone login in
 * one group and a user-agreement click in another. Compare a value only with constants of its own
 * group. Every field is const, so C# copies each value into the calling code at compile time, and
 * a changed value reaches other assemblies only once they are rebuilt.
 */
namespace WinSDK.Common.Def
{
    public class CommConstants
    {
        public const string USER_PREFS_FILE = "config.Prefs";
        /**
        * userinfo.cache
        * 此文件需要需要外放，解决APP升级用户信息不能保存的问题
        */
        public const string USER_INFO_FILE = "userinfo.cache";
        /**
         * account.cache
         * 此问题存放历史登录记录
         */
        public const string FILE_NAME_ACCOUNT_HISTORY = "account.cache";

        /**
          * config.cache
          * 此文件中用来存储用户配置信息，hideOrDel存储只是否低版本
          * 目前用于存储云端控制信息
          */
        public const string FILE_NAME_CONFIG = "config.cache";

        /**
         * q1sdk.properties这个文件内容如下；
             q1sdk_enable_track_log=true
             q1sdk_log_level=ALL
         */
        public const string FILE_NAME_LOG_LECEL = "q1sdk.properties";

        /**
         * 存储当前从网页接收到的URL内容，以便于在游戏切前台时重新对接
         */
        public const string KEY_FREE_URL = "q1_free_url";
        public const string KEY_FREE_BO = "q1_free_bo";

        /// <summary>
        /// Keep codes 1 to 8 distinct from one another; a duplicate would make two login modes
        /// compare equal.
        /// </summary>
        public const int LOGIN_FOR_PHONE = 1;
        public const int LOGIN_FOR_ACCOUNT = 2;
        public const int LOGIN_FOR_ONE_KEY = 3;
        public const int LOGIN_FOR_GUEST_LOGIN = 4;
        public const int LOGIN_FOR_REGISTER = 5;
        public const int LOGIN_FOR_RANDOM_REGISTER = 6;//注册界面快速进入
        public const int LOGIN_CALLBACK_REGISTER = 7;//回调的注册登录
        public const int LOGIN_CALLBACK_REGISTER_BIND = 8;//回调的注册绑定

        //实名认证的状态：0为未认证实名，2为已经能玩一小时，1为已经实名认证
        public const int NOT_AUTHENTICATION = 0;
        /// <summary>
        /// Full verification is 1 and the one-hour limited state is 2, so a check for verified
        /// status must compare with AUTHENTICATION_PASSED exactly; a test such as status &gt; 0
        /// would also accept the limited state.
        /// </summary>
        public const int AUTHENTICATION_PASSED = 1;
        public const int AUTHENTICATION_IMMATURITY = 2;


        /**飘窗展示规则-不展示*/
        public const int NONE = 1;
        /**飘窗展示规则-选择展示*/
        public const int OPTION = 2;
        /**飘窗展示规则-强制展示*/
        public const int FORCE = 3;

        /**
         * 服务端云端控制关闭
         */
        public const int CONFIG_CLOSE = 0;
        /**
         * 服务端云端控制开启
         */
        public const int CONFIG_OPEN = 1;

        /**
         * 手机登录
         */
        public const int PHONE_LOGIN = 1;
        /**
         * 注册
         */
        public const int ACCOUNT_REGISTER = 2;
        /**
         * 绑定账户
         */
        public const int BIND_ACCOUNT = 3;
        /**
         * 找回密码
         */
        public const int FIND_PASSWORD = 4;
        /**
         * 绑定手机号码
         */
        public const int BIND_PHONE = 5;
        /**
         * 防沉迷验证码
         */
        public const int SECURITY_VERIFICARION = 6;


        /**
         * 协议类型
         */
        public const int GLACIER_AGREEMENT = 1;
        /**
         * 隐私政策
         */
        public const int PRIVACY_AGREEMENT = 0;

        /**
         * 协议类型。与CBSDK兼容
         */
        public const int PROTOCOL_CODE_RENTADEX = 0;
        /**
         * 隐私政策,V4和CBSDK兼容，未启用
         */
        public const int PROTOCOL_CODE_PRIVACY = 1;
        /**
         * 用户协议
         */
        public const int PROTOCOL_CODE_USER_PRIVACY = 2;
        /**
         * 儿童隐私政策
         */
        public const int PROTOCOL_CODE_CHILD_PRIVACY = 3;

        /**
         * 未绑定手机号
         */
        public const int NO_BING_PHONE = -1;



        /// <summary>
        /// Success here is 0, which is also the default of an int, so a code left unset reads as
        /// success.
        /// </summary>
        public const int REQUEST_CODE_SUCCESS = 0;
        /**
         * SDK账户按照游戏账户不存在
         */
        public const int REQUEST_ERROR_NOT_BIND_PHONE = 2;

        /**
         * SDK账户按照与本地不符合，尝试合服
         */
        public const int REQUEST_ERROR_ACCOUNT_BIND_PHONE_NOT_MATCH = 3;


        /// <summary>
        /// Login and bind failures run from 1001 to 1004. CommResultCode keeps a separate table in
        /// which 1001 means payment cancel, so know which table a code came from before comparing
        /// it.
        /// </summary>
        public const int CODE_LOGIN_CANCEL = 1001;
        public const int CODE_LOGIN_FAILURE = 1002;
        public const int CODE_BIND_ACCOUNT_FAILURE = 1003;
        public const int CODE_BIND_AUTH_FAILURE = 1004;
        public const int RESULTS_ERROR_CODE = -1;
        public const int CODE_SERVER_ERR = 500;
        //refresh_session
        public const int CODE_REFRESH_SESSION = 403;
        /// <summary>
        /// 401 and 403 are separate outcomes, expired login and session refresh, so they need
        /// distinct branches rather than one range check.
        /// </summary>
        public const int CODE_LOGIN_EXPIRED = 401;
        public const int REQUEST_CODE_PERMISSION = 1024;

        /// <summary>
        /// Password error is 7 here but 10001 in CommResultCode.RESULT_LOGIN_PASSWORD_ERROR; the
        /// two are not interchangeable.
        /// </summary>
        public const int CODE_LOGIN_PASSWORD_ERROR = 7;


        //区服id
        public const int AREA_ID = 100;


        /// <summary>
        /// Holds the same file name as FILE_NAME_LOG_LECEL. The two key names below are the keys
        /// shown in that field's comment, q1sdk_log_level and q1sdk_enable_track_log.
        /// </summary>
        public const string FILE_NAME_PROPERTIES = "q1sdk.properties";
        public const string PROPERTIES_LOG_LEVEL = "q1sdk_log_level";
        public const string PROPERTIES_ENABLE_TRACK_LOG = "q1sdk_enable_track_log";
        public const string PROPERTIES_DEFAULT_LOG_LEVEL = "";

        public const string FREE_EVENT = "pay";

        public const string PRIVATE_FILE_NAME = "q1sdk";

        /// <summary>
        /// Both values use one unit, with 1000 as one second, so a full countdown is 60000 / 1000 =
        /// 60 one-second steps; change them together to keep the step size.
        /// </summary>
        public const long TOTAL_COUNTDOWN_TIME = 60000;//倒计时时间
        public const long TOTAL_COUNTDOWN_SECOND = 1000;// 1秒钟

        /// <summary>
        /// The two pairs are opposite. Here own number is 0 and not-own is 1, while below
        /// CODE_OWN_NUMBER is 1 and CODE_NOT_OWN_NUMBER is 0, so never pass a value from one pair
        /// where the other is expected.
        /// </summary>
        public const int OWN_NUMBER = 0;  //本机号码
        public const int NOT_OWN_NUMBER = 1;  //非本机号码

        public const int CODE_NOT_OWN_NUMBER = 0;  //秒验失败后操作：非本机长适配
        public const int CODE_OWN_NUMBER = 1; //秒验失败后操作：本机

        public const int GET_TOKEN_SUCCESS = 2000;
        //手机登录的时候部分版本需要ob置灰的问题做处理
        public const int PHONE_REGISTER_LOGIN = 1;//手机注册
        /// <summary>
        /// These reuse 1 and 2, the same numbers as LOGIN_FOR_PHONE and LOGIN_FOR_ACCOUNT, so the
        /// meaning comes from which group a value is compared against.
        /// </summary>
        public const int GO_ONE_KEY_LOGIN = 2;//一键登录
        //切换手机登录的时候跳转之前的账户跳转还是手机登录
        public const int PHONE_LOGIN_JUMP_ACCOUNT_CENTER = 1;//账户中心
        /// <summary>
        /// Account login is 0, which is also the default of an int, so a jump target left unset
        /// reads as account login.
        /// </summary>
        public const int PHONE_LOGIN_JUMP_ACCOUNT_LOGIN = 0;//账户登录

        /**
     * 复选框ID
     */
        public const int SHANYAN_ACTION_ID_CHECKBOX = 2;
        /**
         * 复选框未选中
         */
        public const int SHANYAN_ACTION_CHECKBOX_UNSELECTED = 0;

        /**
         * code : 1018 事件回调参数
         */
        public const int SHANYAN_CLICK_TYPE = 1;

        /**
         * 授权成功
         */
        public const int SHANYAN_AUTH_SUCCESS = 1000;


        /**
         * 运营商协议点击
         */
        public const int SHANYAN_CLICK_OPERATOR_AGREEMENT = 0;

        /**
         * 用户协议点击
         */
        public const int SHANYAN_CLICK_USER_AGREEMENT = 1;

        /**
         * 隐私协议点击
         */
        public const int SHANYAN_CLICK_PROTOCOL_PRIVACY = 2;

        /**
         * 儿童协议点击
         */
        public const int SHANYAN_CLICK_CHILD_AGREEMENT = 3;

        /**
         * 详见开发文档返回码
         */
        public const int SHANYAN_BACK_CODE = 1011;

        /**
         * 获取手机show动效
         */
        public const int SHANYAN_GET_PHONE_INFO = 1022;


        public const int SAVE_MAX_LOGCAT_LINE = 10000;


        public const int PAY_WEIXIN = 1;
        public const int PAY_ALIPAY = 2;
        /**
    *是否加密AES
    */
        public const int FLAG_ENCRYPT_AES = 0x4;
        /**
         * 模拟器或异常机器判断加密
         */
        public const int FLAG_ENCRYPT_Base64 = 0x10;
        /**
         *是否AES和SHA256
         */
        public const int FLAG_ENCRYPT_AES_AND_SHA256 = 0x20;
        /**
         * SDK类型 全支持
         * CODE : 4
         */
        public const int CLIENT_TYPE = 4;

        /**
         * 绑定状态，绑定手机时判断是否绑定了账号
         */
        public const string KEY_SHARED_PARAMS_BIND = "isBind";

        /**
         * 账号
         */
        public const string KEY_SHARED_PARAMS_ACCOUNT = "account";

        /**
        * 支付参数是否发生改变
        */
        public const string KEY_SHARED_PARAMS_FREE = "freeParams";

        /**
        * 是否上报支付参数信息
        */
        public const string KEY_SHARED_PARAMS_REPORT_FREE_INFO = "reportFreeParamsInfo";

        /// <summary>
        /// Permission request codes 10 to 13 are separate from REQUEST_CODE_PERMISSION, which is
        /// 1024.
        /// </summary>
        public const int PERMISSION_SDCARD = 10;
        public const int PERMISSION_RECORD = 11;
        public const int PERMISSION_READ_PHONE_STATE = 12;
        public const int PERMISSION_CAMERA = 13;

        /**
         * 缓存中是否拒绝过权限
         */
        public const string KEY_SHARED_REJECT_PERMISSION = "reject_permission";

        /**
         * 缓存中首次和非首次都使用此字段如果大于2次就认定为不在提示了
         */
        public const int PERMISSION_REJECT_TIME = 2;
        /**
         *单例注册（1：通过账号密码允许注册，2：账号管理允许注册，4：切换账号入口允许注册
         */
        public const int CONFIG_PASS = 0x1;
        /// <summary>
        /// From CONFIG_PASS at 0x1 to CONFIG_FIND_PASS at 0x200, each switch is one distinct bit,
        /// so switches combine with OR and are tested with AND. For example, a mask of 0x5 holds
        /// CONFIG_PASS and CONFIG_SWITCH_ACCOUNT, and (0x5 &amp; CONFIG_MANGER) is 0, so that
        /// switch is off. The 0 and 1 in the comments above say whether a bit is clear or set. Some
        /// of these bits share values with the FLAG_ENCRYPT_ flags, such as 0x4 and 0x10, so keep
        /// the two masks apart.
        /// </summary>
        public const int CONFIG_MANGER = 0x2;
        public const int CONFIG_SWITCH_ACCOUNT = 0x4;

        /**
         * 隐私政策（8：是否业务开启隐私政策，0：不开启，1：开启
         */
        public const int CONFIG_PHONE = 0x8;
        /**
         * 实名认证 (16: 是否业务允许开启实名认证，0：不开启，1：开启
         */
        public const int CONFIG_AUTH = 0x10;
        /**
         * 游戏服务协议 (32 ：是否业务允许开启游戏服务协议，0：不开启，1：开启
         */
        public const int CONFIG_SERVER = 0x20;
        /**
         * 用户协议上账户中心入口（64 ：是否业务允许开启,用户协议，0：不开启，1：开启
         */
        public const int CONFIG_SERVER_CENTER = 0x40;

        /**
         * 账号设置开关
         */
        public const int CONFIG_SETTING = 0x80;
        /**
         * 游客登录开关
         */
        public const int CONFIG_GUEST = 0x100;
        /**
         * 找回密码开关
         */
        public const int CONFIG_FIND_PASS = 0x200;


        public const int STATUS_AGREE = 1;

        public const string THINKING_APP_ID = "";
        public const string THINKING_SERVER_URL = "";

        public const int BIND_ACCOUNT_FOR_CAPTCHA = 0;
        public const int BIND_ACCOUNT_FOR_PW = 1;

        public const int LOG_LEVEL_NONE = 0;

        /// <summary>
        /// AUTO_SCREEN is 2, a third mode of its own; it is not LANDSCAPE | PORTRAIT, which would
        /// be 1.
        /// </summary>
        public const int LANDSCAPE = 0;
        public const int PORTRAIT = 1;
        public const int AUTO_SCREEN = 2;

        /// <summary>
        /// Method names are lower case, so matching them against upper-case forms such as POST
        /// needs a case-insensitive comparison.
        /// </summary>
        public const string METHOD_POST = "post";
        public const string METHOD_GET = "get";
        public const string METHOD_PATCH = "patch";

        /**
         * 注册可选项
         */
        public const int CONFIG_REG_PHONE_PAGE = 0x01;
        public const int CONFIG_REG_ACCOUNT_PAGE = 0x02;
        /// <summary>
        /// CONFIG_REG_ALL equals CONFIG_REG_PHONE_PAGE | CONFIG_REG_ACCOUNT_PAGE, since 0x01 | 0x02
        /// = 0x03. A test such as (value &amp; CONFIG_REG_ACCOUNT_PAGE) != 0 is therefore true for
        /// both the account-only setting and the all setting.
        /// </summary>
        public const int CONFIG_REG_ALL = 0x03;//手机和账号都开启
    }
}
