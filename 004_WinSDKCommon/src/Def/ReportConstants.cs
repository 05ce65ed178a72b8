/*
 * Defines the string keys and event names used for reporting. The first block, up to IS_NEW_USER,
 * holds camelCase field keys such as "resultCode" and "orderNo". After it come lowercase,
 * underscore-separated event names, grouped by flow: statistics, login, privacy agreement, one-key
 * login, upgrade and binding, phone and account login, registration, password recovery, phone
 * binding, password setting, real-name verification, account binding and anti-addiction. Every
 * member is a public static String rather than a const, so none of them can be used as a switch
 * case label. The string value, not the field name, is the data, and several values are spelled
 * differently from their field names.
 */
using System;

namespace WinSDK.Common.Def
{
	/// <summary>
	/// Only static fields are declared here, so members are reached as ReportConstants.NAME without
	/// creating an instance.
	/// </summary>
	public class ReportConstants
	{
		/// <summary>
		/// No field is readonly, so any code can assign a new string, and every later read anywhere
		/// in the process sees that string; treat these as fixed.
		/// </summary>
		public static String MSG = "msg";
		public static String RESULT_CODE = "resultCode";
		public static String URL = "url";
		public static String ACCOUNT = "account";
		public static String USERID = "userId";
		public static String CAPTCHA = "captcha";  // 验证码
		public static String MOBILE = "mobile"; // 手机号
		public static String ORDER_NO = "orderNo";  // 订单号
		public static String ORDER_ITEM = "orderItem";  // 订单项
		public static String ORDER_SIGN = "orderSign";  // 订单签名结果
		/// <summary>
		/// ORDER_NUM holds "payNum", not "orderNum", so anything reading this key has to look for
		/// "payNum".
		/// </summary>
		public static String ORDER_NUM= "payNum";  // 充值数量-米币
		  
		/// <summary>
		/// IS_NEW_USER is the camelCase "isNewUser" and belongs with the keys above, not with the
		/// underscore-separated events below.
		/// </summary>
		public static String IS_NEW_USER = "isNewUser";
		//统计开始
		public static String Q1_SELECT_SERVER = "q1_select_server";  // 选择服务器
		/// <summary>
		/// This group and the login-start group carry a "q1_" prefix that the later groups lack,
		/// and that prefix is part of the value.
		/// </summary>
		public static String Q1_CREATE_ROLE = "q1_create_role";  // 创建角色
		public static String Q1_ROLE_LOGIN = "q1_role_login";  // 角色登錄
		public static String Q1_PAY_BEGIN = "q1_pay_begin";   // 支付开始
		public static String Q1_ROLE_LEVEL_UP = "q1_role_level_up"; // 等级提升
		public static String Q1_GET_USER_INFO_SUC = "q1_get_user_info_suc"; // 获取用户信息
		/// <summary>
		/// The success and failure events share the user-info stem and differ only in the "_suc" or
		/// "_failed" suffix, a pattern most paired request events below follow.
		/// </summary>
		public static String Q1_GET_USER_INFO_FAILED = "q1_get_user_info_failed"; // 获取用户信息
		public static String Q1_GAME_START = "q1_game_start"; // 游戏开始
		//统计开始结束
		//登录开始
		public static String Q1_INIT_SDK = "q1_init_sdk";  // 初始化
		public static String Q1_CALL_LOGIN = "q1_call_login";  // 点击登录
		public static String Q1_AUTO_LOGIN = "q1_auto_login";  // 自动登录
		public static String Q1_RESTART = "q1_restart";  //游戏重启
		public static String Q1_USER_LOGIN_SUC="q1_user_login_suc";
		/// <summary>
		/// Q1_USER_AUTO_SUC holds "q1_auto_login_suc", so trace it by its value rather than its
		/// field name.
		/// </summary>
		public static String Q1_USER_AUTO_SUC="q1_auto_login_suc";
		public static String Q1_USER_REGISTER_SUC="q1_user_register_suc";
		/// <summary>
		/// The session-refresh pair carries a "request_" prefix without "q1_", even though it sits
		/// among the q1_ login events.
		/// </summary>
		public static String REQUEST_REFRESH_SESSION_SUC = "request_refresh_session_suc";
		public static String REQUEST_REFRESH_SESSION_FAILED = "request_refresh_session_failed";
		/// <summary>
		/// These use the underscore form "prevent_addiction_", whereas the anti-addiction group at
		/// the end uses "preventAddiction_"; the two prefixes are different strings.
		/// </summary>
		public static String PREVENT_ADDICTION_SUC="prevent_addiction_suc";
		public static String PREVENT_ADDICTION_FAILED="prevent_addiction_failed";
		public static String PREVENT_ADDICTION_KILL_PROC="prevent_addiction_kill_proc";
		//登录开始
		//登录结束
		public static String SHOW_ONEKEY_LOGIN_UI = "show_onekey_login_ui";  // 使用一键登录界面
		public static String SHOW_PHONE_LOGIN_UI = "show_phone_login_ui";  // 使用手机登录界面
		public static String SHOW_ACCOUNT_LOGIN_UI = "show_account_login_ui";  // 使用账号登录界面
		/// <summary>
		/// "q1_init_sdk" is a prefix of "q1_init_sdk_error", so a StartsWith match on Q1_INIT_SDK
		/// would also match this error event, while an exact comparison would not.
		/// </summary>
		public static String Q1_INIT_SDK_ERROR = "q1_init_sdk_error";  // 初始化 sdk 失败
		public static String Q1_RESUME = "q1_resume"; // 游戏回到前台时触发
		public static String Q1_PAUSE = "q1_pause";   // 游戏回到后台时触发
		//登录结束
		//隐私协议开始
		//请求配置相关
		public static String REQUEST_GET_CONFIG_SUC = "request_get_config_suc";  // 获取配置成功
		/// <summary>
		/// The config-request pair follows the request_…_suc / request_…_failed shape, so a failure
		/// is a separate string, not a flag on the success event.
		/// </summary>
		public static String REQUEST_GET_CONFIG_FAILED = "request_get_config_failed";  // 获取配置失败
		//请求配置相关结束
		public static String SHOW_FIRST_PRI_UI = "show_first_pri_ui";  // 使用首次启动隱私協議面板
		public static String SHOW_USER_AGREEMENT_UI = "show_user_agreement_ui";  // 跳转到 用户服务协议
		/// <summary>
		/// SHOW_CHILDREN_UI holds "show_children_privacy_ui", which is longer than its field name.
		/// </summary>
		public static String SHOW_CHILDREN_UI = "show_children_privacy_ui"; // 跳转到儿童隐私政策
		public static String SHOW_PRIVACY_POLICY_UI = "show_privacy_policy_ui";  // 跳转到隱私協議
		public static String PRI_CLICK_USER_AGREEMENT = "pri_click_user_agreement";  // 首次启动点击用户协议
		/// <summary>
		/// PRI_CLICK_CHILDREN_POLICY holds "pri_click_children_privacy"; the onekey_, regeist_ and
		/// login_ children-policy fields end in the same "_children_privacy".
		/// </summary>
		public static String PRI_CLICK_CHILDREN_POLICY = "pri_click_children_privacy";  // 首次启动点击儿童账户隐私
		public static String PRI_CLICK_PRIVACY_POLICY = "pri_click_privacy_policy";  // 首次启动点击用隐私政策
		public static String PRI_CLICK_AGREEMENT_REFUSE = "pri_click_agreement_refuse";  // 首次启动点击不同意
		public static String PRI_CLICK_AGREEMENT_AGREE = "pri_click_agreement_agree";  // 首次启动点击同意
		//隐私协议结束
		//一键登录开始
		public static String ONEKEY_CLICK_ACCOUNT_LOGIN = "onekey_click_account_login";  // 一键点击账号登录
		public static String ONEKEY_CLICK_MOBILE_LOGIN = "onekey_click_mobile_login";  // 一键点击手机登录
		public static String ONEKEY_CLICK_ONEKEY_LOGIN = "onekey_click_onekey_login";  // 一键点击一键登录
		public static String ONEKEY_CLICK_USER_AGREEMENT = "onekey_click_user_agreement";  // 跳转到 一键登录的用户协议
		public static String ONEKEY_CLICK_PRIVACY_POLICY = "onekey_click_privacy_policy"; // 跳转到 一键登录的隱私協議
		public static String ONEKEY_CLICK_CHILDREN_POLICY = "onekey_click_children_privacy";  // 跳转到 一键登录的儿童隐私政策
		public static String ONEKEY_CLICK_VISITOR_LOGIN = "onekey_click_visitor_login";//一键登录游客登录
		public static String ONEKEY_CLICK_OPERATOR_AGREEMENT="onekey_click_operator_agreement"; // 本机号码协议
		public static String REQUEST_SHANYAN_INIT_SUC="request_shanyan_init_suc"; // 创建闪验实例成功
		public static String REQUEST_SHANYAN_INIT_FAILED="request_shanyan_init_failed"; // 创建闪验实例失败
		/// <summary>
		/// Both PERGET fields hold "preget" in their values, not "perget".
		/// </summary>
		public static String REQUEST_SHANYAN_PERGET_SUC="request_shanyan_preget_suc";  // 预取号成功
		public static String REQUEST_SHANYAN_PERGET_FAILED="request_shanyan_preget_failed";  // 预取号失败
		public static String REQUEST_SHANYAN_GETAUTH_SUC="request_shanyan_getauth_suc";  // 授权成功
		public static String REQUEST_SHANYAN_GETAUTH_FAILED="request_shanyan_getauth_failed";  // 授权失败
		public static String ONEKEY_CLICK_CLOSE_UI = "onekey_click_close_ui";  // 一键登录关闭
		public static String REQUEST_ONE_KEY_LOGIN_SUC = "request_onekey_login_suc";  // 一键登录成功
		public static String REQUEST_ONE_KEY_LOGIN_FAILED = "request_onekey_login_failed";  // 一键登录失敗
		public static String REQUEST_VISITOR_LOGIN_SUC = "request_visitor_login_suc";  // 游客登录ok
		public static String REQUEST_VISITOR_LOGIN_FAILED = "request_visitor_login_failed";  // 游客登录失败
		//一键登录结束
		//升级开始
		public static String SHOW_UPGRADE_UI = "show_upgrade_ui";   // 游戏内跳转 账号升级 界面
		public static String UPGRADE_CLICK_BIND_ACCOUNT = "upgrade_click_bind_account"; // 账号升级点击账号绑定 
		public static String UPGRADE_CLICK_BIND_PHONE = "upgrade_click_bind_phone";  // 账号升级点击手机绑定
		public static String SHOW_UPGRADE_BIND_PHONE_UI = "show_upgrade_bind_phone_ui"; // 游戏内跳转 手机绑定 界面
		public static String UPGRADE_BIND_PHONE_CLICK_CAPTCHA = "upgrade_bind_phone_click_captcha";  // 手机绑定点击获取验证码
		public static String REQUEST_UPGRADE_BIND_CAPTCHA_SUC = "request_upgrade_bind_captcha_suc";  // 手机号获取短信成功
		public static String REQUEST_UPGRADE_BIND_CAPTCHA_FAILED = "request_upgrade_bind_captcha_failed"; // 手机号获取短信失败
		public static String REQUEST_UPGRADE_BIND_PHONE_SUC = "request_upgrade_bind_phone_suc";  // 手机绑定 成功
		public static String REQUEST_UPGRADE_BIND_PHONE_FAILED = "request_upgrade_bind_phone_failed";  // 手机绑定 失败
		public static String SHOW_UPGRADE_REGISTER_ACCOUNT_UI = "show_upgrade_register_account_ui"; // 游戏内跳转 账号升级注册界面
		public static String UPGRADE_REGISTER_CLICK_REG_BIND = "upgrade_register_click_regbind";  // 账户注册点击账号绑定
		public static String REQUEST_UPGRADE_REGISTER_ACCOUNT_SUC = "request_upgrade_register_account_suc"; // 账号升级 注册成功
		public static String REQUEST_UPGRADE_REGISTER_ACCOUNT_FAILED = "request_upgrade_register_account_failed";  // 账号升级 注册失败
		public static String UPGRADE_BIND_PHONE_CLICK_NEXT_TIME = "upgrade_bind_phone_click_next_time"; // 手机绑定点击 以后再说
		public static String UPGRADE_BIND_PHONE_CLICK_BIND = "upgrade_bind_phone_click_bind"; // 手机绑定点击绑定
		public static String SHOW_SET_ACCOUNT_UI = "show_set_account_ui";  // 游戏内跳转 设置账号界面
		public static String SET_ACCOUNT_CLICK_CONFIRM = "set_account_click_confirm";  // 设置账号点击确认
		public static String REQUEST_SET_ACCOUNT_SUC = "request_set_account_suc";  // 设置账号成功
		public static String REQUEST_SET_ACCOUNT_FAILED = "request_set_account_failed";  // 设置账号失败
		public static String UPGRADE_CLICK_NEXT_TIME = "upgrade_click_next_time";  // 账号升级点击 以后再说
		/// <summary>
		/// SHOW_BIND_ACCOUNT_UI holds "show_bindaccount_ui", joined without the underscore that its
		/// field name has.
		/// </summary>
		public static String SHOW_BIND_ACCOUNT_UI = "show_bindaccount_ui";  // 游戏内跳转 账号绑定界面
		public static String BIND_CLICK_NEXT_STEP = "bind_click_next_step";  // 绑定点击下一步
		public static String BIND_CLICK_NEXT_TIME = "bind_click_next_time";  // 绑定点击 以后再说
		public static String REQUEST_BIND_SUBMIT_SUC = "request_bind_submit_suc";  // 绑定提交成功
		public static String REQUEST_BIND_SUBMIT_FAILED = "request_bind_submit_failed";  // 绑定提交失败
		/// <summary>
		/// Both LOCALMOBLIE fields hold "localmobile" in their values.
		/// </summary>
		public static String REQUEST_CHECK_LOCALMOBLIE_SUC = "request_check_localmobile_suc";  // 校验本机号码成功
		public static String REQUEST_CHECK_LOCALMOBLIE_FAILED = "request_check_localmobile_failed";  // 校验本机号码失败
		/// <summary>
		/// REQUEST_CLICK_ACCOUNT_EXIST holds "register_click_account_exist", a register_ click
		/// string rather than a request_ one.
		/// </summary>
		public static String REQUEST_CLICK_ACCOUNT_EXIST = "register_click_account_exist";  // 注册点击账号已存在
		public static String REQUEST_CHECK_ACCOUNT_EXIST_SUC = "request_check_accountexist_suc";  // 检查账号是否存在成功
		public static String REQUEST_CHECK_ACCOUNT_EXIST_FAILED = "request_check_accountexist_failed";  // 检查账号是否存在失败
		/// <summary>
		/// The REGEISt fields and the three "regeist_click_" fields below use "regeist" in their
		/// values, so matching on "register" would miss them.
		/// </summary>
		public static String SHOW_REGEISt_RESULT_MOBILE_ALERT = "show_regeist_result_mobile_alert";  // 注册结果手机号提示
		public static String SHOW_REGEISt_RESULT_LOCALMOBILE_ALERT = "show_regeist_result_localmobile_alert";  // 注册结果本机号码提示
		public static String REGEIST_CLICK_PRIVACY_POLICY = "regeist_click_privacy_policy";  // 跳转到 注册的隱私協議
		public static String REGEIST_CLICK_CHILDREN_POLICY = "regeist_click_children_privacy";  // 跳转到 注册的儿童隐私政策
		public static String REGEIST_CLICK_USER_AGREEMENT = "regeist_click_user_agreement";  // 跳转到 注册的用户协议
		//升级结束
		//手机登录开始
		public static String PHONE_LOGIN_CLICK_VISITOR_LOGIN = "phone_login_click_visitor_login";  // 手机登录游客登录
		public static String PHONE_CLICK_LOGIN = "phone_click_login";  //手动登录
		public static String PHONE_CLICK_CAPTCHA = "phone_click_captcha"; // 手机登录获取验证码
		public static String REQUEST_PHONE_CAPTCHA_SUC = "request_phone_captcha_suc"; // 手机登录获取验证码成功
		public static String REQUEST_PHONE_CAPTCHA_FAILED = "request_phone_captcha_failed"; // 手机登录获取验证码失败
		/// <summary>
		/// The values read "bingphone" and "nobing" where the field names say BINDPHONE and NOBIND;
		/// only the value is compared.
		/// </summary>
		public static String SHOW_MOBILE_DIFF_BINDPHONE_ALERT="show_mobile_diff_bingphone_alert";  // 选择的号码非绑定号码---在不同意协议后出现
		public static String SHOW_NOBIND_PHONE_ALERT="show_nobing_phone_alert";  // 非绑定号码提示绑定
		public static String PHONE_CLICK_BACK_ONEKEY= "phone_click_back_onekey"; // 点击返回一键登录
		public static String PHONE_CLICK_ACCOUNT_LOGIN = "phone_click_account_login"; // 手机登录界面点击 账号登录
		public static String PHONE_CLICK_CLOSE = "phone_click_close"; // 手机登陆点击关闭
		public static String REQUEST_PHONE_LOGIN_SUC = "request_phone_login_suc"; // 手机登录成功
		public static String REQUEST_PHONE_LOGIN_FAILED = "request_phone_login_failed";  // 手机登录失败
		//手机登录结束
		//账号登录开始
		public static String ACCOUNT_CLICK_PHONE_LOGIN = "account_click_phone_login";  // 账号登录点击手机登录
		public static String ACCOUNT_CLICK_REGISTER = "account_click_register";   // 账号登录点击 注册账户
		/// <summary>
		/// ACCOUNT_CLICK_FORGER_PW holds "account_click_forget_pw".
		/// </summary>
		public static String ACCOUNT_CLICK_FORGER_PW = "account_click_forget_pw"; // 账号登录点击 忘记密码
		public static String ACCOUNT_CLICK_LOGIN = "account_click_login";  // 账户页面-手动登录
		public static String ACCOUNT_CLICK_BACK_ONEKEY="account_click_back_onekey"; // 返回一键登录
		public static String ACCOUNT_CLICK_CLOSE="account_click_close";  // 账户点击关闭
		public static String REQUEST_ACCOUNT_LOGIN_SUC = "request_account_login_suc"; // 账户登录成功
		public static String REQUEST_ACCOUNT_LOGIN_FAILED = "request_account_login_failed"; // 账户登录失败
		//账号登录结束
		//隐私协议开始
		public static String LOGIN_CLICK_USER_AGREEMENT = "login_click_user_agreement";  // 跳转到 登录的用户协议
		public static String LOGIN_CLICK_PRIVACY_POLICY = "login_click_privacy_policy";   // 跳转到 登录的隱私協議
		public static String LOGIN_CLICK_CHILDREN_POLICY="login_click_children_privacy";    // 跳转到 登录的儿童隐私政策
		//隐私协议结束
		//账户注册开始
		public static String SHOW_REGISTER_UI = "show_register_ui";  // 游戏内跳转 注册界面
		public static String REGISTER_CLICK_REGISTER = "register_click_register";  // 注册界面点击 注册
		public static String REQUEST_REGISTER_SUC = "request_register_suc"; // 注册成功
		public static String REQUEST_REGISTER_FAILED = "request_register_failed";  // 注册失败
		//账户注册结束
		//找回密码开始
		public static String SHOW_FORGOT_PASSWORD_UI = "show_forgot_password_ui";  // 跳转到 找回密码界面
		public static String REQUEST_FINDPW_CAPTCHA_SUC = "request_findpw_captcha_suc";  // 找回密码获取验证码成功
		public static String REQUEST_FINDPW_CAPTCHA_FAILED = "request_findpw_captcha_failed";  // 找回密码获取验证码失败
		public static String FINDPW_CLICK_GETCAPTCHA = "findpw_click_get_captcha";  // 找回密码获取验证码
		public static String FINDPW_CLICK_CONFIRM = "findpw_click_confirm";  // 找回密码点击确认
		public static String REQUEST_FINDPW_SUC = "request_findpw_suc";  // 找回密码成功
		public static String REQUEST_FINDPW_FAILED = "request_findpw_failed";  // 找回密码失败
		public static String FINDPW_CLICK_NEED_HELP = "findpw_click_need_help";  // 账号找回点击需要帮助
		/// <summary>
		/// All RESTPWD fields use "resetpw" in their values.
		/// </summary>
		public static String SHOW_RESTPWD_UI = "show_resetpw_ui";  // 游戏内跳转 重置密码界面
		public static String REQUEST_RESTPWD_CONFIRM_SUC = "request_resetpw_confirm_suc";  // 重置密码成功
		public static String REQUEST_RESTPWD_CONFIRM_FAILED = "request_resetpw_confirm_failed";  // 重置密码失败
		public static String RESTPWD_CLICK_CONFIRM = "resetpw_click_confirm";  // 重置密码点击确认
		//找回密码结束
		//绑定手机开始
		public static String SHOW_BIND_PHONE_UI = "show_bind_phone_ui";  // 跳转到 游戏内绑定手机界面
		public static String BIND_PHONE_CLICK_GET_CAPTCHA = "bind_phone_click_get_captcha";  // 点击获取验证码
		public static String REQUEST_BIND_GET_CAPTCHA_SUC = "request_bind_get_captcha_suc";  // 绑定密保获取验证码成功
		public static String REQUEST_BIND_GET_CAPTCHA_FAILED = "request_bind_get_captcha_failed";  // 绑定密保获取验证码失败
		public static String BIND_PHONE_CLICK_NEXT_TIME = "bind_phone_click_next_time";  // 绑定密保界面点击 以后再说
		public static String BIND_PHONE_CLICK_CONFIRM = "bind_phone_click_confirm"; // 绑定手机界面点击确认
		public static String REQUEST_BIND_SECURITY_PHONE_SUC = "request_bind_security_phone_suc"; // 绑定密保成功
		public static String REQUEST_BIND_SECURITY_PHONE_FAILED = "request_bind_security_phone_failed"; // 绑定密保失败
		//绑定手机结束
		//设置密码开始
		public static String SHOW_SET_PW_UI = "show_set_password_ui";  // 游戏内跳转 设置密码界面
		/// <summary>
		/// SETTING_PW_NEXT_TIME lacks the "_click_" segment that other next-time events, such as
		/// "bind_phone_click_next_time", carry.
		/// </summary>
		public static String SETTING_PW_NEXT_TIME = "setting_pw_next_time"; // 设置密码界面点击 以后再说
		public static String SETTING_PW_CLICK_SUBMIT = "setting_pw_click_submit"; // 设置密码界面点击确认
		public static String REQUEST_SETTING_PW_SUC = "request_setting_pw_suc"; // 设置密码成功
		public static String REQUEST_SETTING_PW_FAILED = "request_setting_pw_failed"; // 设置密码失败
		//设置密码结束
		//实名认证开始
		public static String SHOW_AUTH_UI = "show_auth_ui"; // 游戏内跳转 实名认证界面
		public static String AUTH_CLICK_NEXT_TIME = "auth_click_next_time"; // 实名认证界面点击 以后再说
		public static String AUTH_CLICK_AUTH_CONFIRM = "auth_click_auth_confirm"; // 实名认证界面点击确认
		/// <summary>
		/// The result events use "real_auth", while the screen and click events use plain "auth_".
		/// </summary>
		public static String REQUEST_REAL_AUTH_SUC = "request_real_auth_suc"; // 实名认证成功
		public static String REQUEST_REAL_AUTH_FAILED = "request_real_auth_failed"; // 实名认证失败
		//实名认证结束
		//账号绑定开始
		public static String SHOW_BIND_ACCOUNT_CAPTCHA_UI = "show_bind_account_captcha_ui";  // 游戏内跳转短信确认界面
		/// <summary>
		/// In this group the click events use "bindaccount" as one word, while the show_ and
		/// request_ events use "bind_account" with an underscore.
		/// </summary>
		public static String BIND_ACCOUNT_CAPTCHA_CLICK_CAPTCHA = "bindaccount_captcha_click_captcha";  // 账号绑定点击验证码
		/// <summary>
		/// Both GETECAPTCHA fields hold "getcaptcha" in their values.
		/// </summary>
		public static String REQUEST_BIND_ACCOUNT_GETECAPTCHA_SUC = "request_bind_account_getcaptcha_suc";  // 账号绑定点击获取验证码成功
		public static String REQUEST_BIND_ACCOUNT_GETECAPTCHA_FAILED = "request_bind_account_getcaptcha_failed";  // 账号绑定点击获取验证码失败
		public static String REQUEST_BIND_ACCOUNT_CAPTCHA_SUC = "request_bind_account_captcha_suc";  // 验证码输入正确验证成功
		public static String REQUEST_BIND_ACCOUNT_CAPTCHA_FAILED = "request_bind_account_captcha_failed";  // 验证码输入正确验证失败
		/// <summary>
		/// BIND_ACCOUNT_CAPTCHA_CLICK_IND holds "bindaccount_captcha_click_bind".
		/// </summary>
		public static String BIND_ACCOUNT_CAPTCHA_CLICK_IND = "bindaccount_captcha_click_bind";  // 验证码界面点击绑定
		public static String SHOW_BIND_ACCOUNT_PW_UI = "show_bind_account_pw_ui";   // 游戏内跳转 账号绑定设置密码界面
		public static String REQUEST_BIND_ACCOUNT_PW_SUC = "request_bind_account_pw_suc";  // 账号绑定设置密码成功
		public static String REQUEST_BIND_ACCOUNT_PW_FAILED = "request_bind_account_pw_failed";  // 账号绑定设置密码失败
		public static String BIND_ACCOUNT_PW_CLICK_BIND = "bindaccount_pw_click_bind";  // 账号绑定设置密码点击绑定
		//账号绑定结束
		//防沉迷开始
		public static String PREVENT_ADDICTION_USER_LIMITED_TRUE="preventAddiction_user_limited_true";  // 用户的身份为限制用户，继续游戏
		public static String PREVENT_ADDICTION_USER_LIMITED_FALSE="preventAddiction_user_limited_false";  // 用户的身份为非限制用户，不用再处理
		public static String PREVENT_ADDICTION_REQUEST="preventAddiction_request";  // 请求是否限制用户
		public static String PREVENT_ADDICTION_TIME_LIMIT="preventAddiction_time_limit";  // 游戏时长超过限制
		public static String PREVENT_ADDICTION_TIME_NOT_ALLOWED="preventAddiction_time_not_allowed";  // 游戏时间段不允许
		/// <summary>
		/// "preventAddiction_time_rest_hour" is not a prefix of
		/// "preventAddiction_time_rest_halfhour", so even prefix matching keeps the two apart.
		/// </summary>
		public static String PREVENT_ADDICTION_TIME_REST_HALF_HOUR="preventAddiction_time_rest_halfhour";  // 剩余时间少于半小时
		public static String PREVENT_ADDICTION_TIME_REST_HOUR="preventAddiction_time_rest_hour";  // 剩余时间少于一小时
		public static String PREVENT_ADDICTION_REQUEST_FAILED= "preventAddiction_request_failed";  // 请求是否限制用户失败
		public static String PREVENT_ADDICTION_USER_ENSURE_EXIT="preventAddiction_user_ensure_exit";  // 点击再次确认退出
		//防沉迷结束
	}
}
