using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Web;
using System.Windows.Forms;
using WinSDK.Common;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Client.SDKUI;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Client.ThinkingSDK.Config;
using WinSDK.Client.ThinkingSDK.Constant;
using WinSDK.Client.ThinkingSDK.Main;
using WinSDK.Client.ThinkingSDK.Request;
using WinSDK.Client.ThinkingSDK.Time;

namespace WinSDK.Client
{
    /// <summary>
    /// None takes the implicit value 0, which leaves 1 and 2 as the only named timer kinds.
    /// </summary>
    public enum TimerType
    {
        None,
        PreventAddiction = 1,		// 防成年沉迷
        RefreshToken = 2
    }
    /// <summary>
    /// Explicit numbers keep each kind's value fixed even if members are reordered.
    /// </summary>
    public enum SdkTypeEnum
    {
        Glacier = 0,
        // 渠道SDK
        Channel = 1,
        Vest = 2,
    }
    /// <summary>
    /// None = 0 is the default for an unset field; PC is 4.
    /// </summary>
    public enum ClientTypeEnum
    {
        None = 0,
        IOS = 1,
        Android = 2,
        Web = 3,
        PC = 4
    }

    /// <summary>
    /// The underlying type is byte, so only values 0–255 fit. Values above 2 have no named member
    /// here.
    /// </summary>
    public enum NoneKidEnum : byte
    {
        None = 0,
        Audit = 1,
        Kid = 2
    }

    /// <summary>
    /// 渠道管理接口
    /// </summary>
    public interface ChannelManager
    {
        /// <summary>
        /// 检测系统剪贴板，是否带有闪电cp投放参数
        /// </summary>
        void checkClipboard(Context context);

        /// <summary>
        /// 获取闪电标识广告计划ID，如果没有则返回null
        /// </summary>
        string getRadid();

        /// <summary>
        /// 获取闪电标识广告主ID，如果没有则返回null
        /// </summary>
        string getRsid();
        /// <summary>
        /// 设置闪电标识广告计划ID
        /// </summary>
        void setRadidAndRsid(string radid, string rsid);
    }

    /// <summary>
    /// 配置管理接口
    /// </summary>
    public interface ConfigManager
    {
        /// <summary>
        /// 获取所有业务线的实际配置
        /// </summary>
        ConfigEntity getCurrentConfig();

        /// <summary>
        /// 获取远程配置
        /// </summary>
        void getConfigAsync();

        /// <summary>
        /// 是否显示防沉迷认证提示
        ///  0-不启用实名认证(不提示实名认证) 1-实名认证登录(必须认证才能登录) 2-实名认证支付(登录不认证可以认证之后支付) 3-游客不主动提示身份认证(不提示实名认证否则提示实名认证)
        /// </summary>
        bool needAuth();

        /// <summary>
        /// 是否需要强制用户进行实名认证
        /// 0-不启用实名认证(不提示实名认证) 1-实名认证登录(必须认证才能登录) 2-实名认证支付(登录不认证可以认证之后支付) 3-游客不主动提示身份认证(不提示实名认证否则提示实名认证)
        /// </summary>
        bool shouldForceAuth();

        /// <summary>
        ///  是否需要强制绑定手机号
        ///   0-不启用(不拦截) 1- 强制绑定(绑定或弹窗一次跳过才能继续)-游戏可自定义文案 2-弹窗一次跳过，半小时后再弹再跳过退出游戏复现强制绑定手机
        /// </summary>
        bool needBindMobile();

        /// <summary>
        /// 强制绑定手机号码
        /// 0-不启用(不拦截) 1- 强制绑定(绑定或弹窗一次跳过才能继续)-游戏可自定义文案 2-弹窗一次跳过，半小时后再弹再跳过退出游戏复现强制绑定手机
        /// </summary>
        int getBindMobileState();

        /// <summary>
        /// 描述：获取是否需要游客提示
        /// </summary>
        /// <returns>是否需要提示</returns>
        bool needVisitorHint();

        /// <summary>
        /// 是否需要启动注册登录
        /// </summary>
        bool needShowRegistration();

        /// <summary>
        /// 是否需要启动隐私协议
        /// </summary>
        bool needShowPrivacyPolicy();

        /// <summary>
        /// 首次登录弹窗是否支持游客登录（询问是否账号登录弹窗）
        /// </summary>
        bool needVisitorLogin();

        /// <summary>
        /// 是否需要设置密码(游客登录成功)
        /// 0-不提示(如果游客登录永久不提示) 1-必须设置  2-可以跳过
        /// </summary>
        int getSetPasswordHint();

        /// <summary>
        /// 是否需要账号密码登录
        /// </summary>
        bool needAccountLogin();

        /// <summary>
        /// 描述：是否需要显示手机号快捷登录
        /// </summary>
        /// <returns>是否需要显示手机号快捷登录</returns>
        bool needMobileLogin();

        /// <summary>
        /// 描述：获取是否需要一键登录
        /// </summary>
        /// <returns>是否需要一键登录</returns>
        bool needOneKeyLogin();
        /// <summary>
        /// 登录首页模式
        /// 0-登录登录界面(可以选择后续页) 1.直接进入快捷登录弹窗(若不符合则逃生门切换) 2..直接进入一键登录弹窗(若本机号码21都不符合如：电信广电本机不能一键登录则逃生门切换) 3-直接进入注册登录弹窗 4-直接进入游客登录
        /// </summary>
        int getLoginMainPage();

        /// <summary>
        /// 描述：服务中心链接
        /// </summary>
        /// <returns>服务中心链接</returns>
        string getUserCenterUrl();



        /// <summary>
        /// 描述：隐私政策链接
        /// </summary>
        /// <returns>隐私政策链接</returns>
        string getPrivacyPolicy();

        /// <summary>
        /// 描述：用户协议链接
        /// </summary>
        /// <returns>用户协议链接</returns>
        string getUserProtocal();


        string getPrivacyChildren();

        /// <summary>
        /// 描述：获取是游客（不记录）0: 不启用 1: 启用不充值 2: 启用
        /// </summary>
        /// <returns>游客（不记录）0: 不启用 1: 启用不充值 2: 启用</returns>
        int getVisitorPay();

        /// <summary>
        /// 文案：归属公司名称
        /// </summary>
        string getCompany();

        /// <summary>
        /// 描述：是否显示未成年保护政策按钮
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowChildPolicy();

        /// <summary>
        /// 描述： 页面底部浮动球模式 0-不开启 1-sdk保留位置 2-游戏自定义位置
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenter();

        /// <summary>
        /// 描述： 是否显示设置界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterPassSetting();

        /// <summary>
        /// 描述： 是否显示设备管理界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterDeviceManger();

        /// <summary>
        /// 描述： 是否显示切换账号界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterSwitchAccount();

        /// <summary>
        /// 描述： 是否显示绑定手机界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterBindMobile();

        /// <summary>
        /// 描述： 是否显示实名认证界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterRealAuth();

        /// <summary>
        /// 描述： 是否显示服务条款界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterTermsService();

        /// <summary>
        /// 描述：  是否显示服务中心界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterServiceCenter();

        /// <summary>
        /// 描述：  是否显示设置界面
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterSetting();

        /// <summary>
        /// 描述： 是否显示游客登录
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterGuest();

        /// <summary>
        /// 描述： 是否显示忘记密码
        /// </summary>
        /// <returns>是否显示</returns>
        bool needShowUserCenterForgetPass();

        /// <summary>
        /// 获取友文代码 
        /// 0-展示外链  1-不展示链  2-不展示外链 显示[归属公司]
        /// </summary>
        int getCompanyLogo();

        /// <summary>
        /// 获取用户中心入口模式 0-默认图标 1-自定义图片 2-渠道自己的用户中心
        /// </summary>
        int getUserCenterEntrance();

        /// <summary>
        /// 获取修改密码跳转地址
        /// </summary>
        string getChangePwdPath();

        string getRealNamePath();

        string getCustomerServicePath();

        string getSecurityMobilePath();

        string getFindPwdPath();

        string getDeviceManagerPath();

        string getDestroyAccountPath();

        /// <summary>
        /// Returns an int mode rather than a bool.
        /// </summary>
        int getPayAuthenticate();

        void saveConfigEntity(ConfigEntity data);

        bool needReport();

        /// <summary>
        /// Returns a string even though the name starts with "set".
        /// </summary>
        string setAppId();

        string getCustomerServiceContact();

        bool needPolicyAgreement();

        /// <summary>
        /// 描述：实名认证是否选择认同协议
        /// </summary>
        bool needShowAddiction();

        /// <summary>
        /// 获取域名
        /// </summary>
        string getDomain();
    }

    /// <summary>
    /// 设备管理接口
    /// </summary>
    public interface DeviceManager
    {
        /// <summary>
        /// 是否为模拟器
        /// </summary>
        bool isSimulator();

        /// <summary>
        /// The result is returned synchronously as a string.
        /// </summary>
        string getOaidSync();

        string getUuid();

        string getImei();

        void exit();

        /// <summary>
        /// 判断是否为全面屏手机
        /// </summary>
        bool isFullScreenWithNotch();

        /// <summary>
        /// 屏幕的宽度
        /// </summary>
        int getScreenWidth();

        /// <summary>
        /// Returns the id as a string.
        /// </summary>
        string getAndroidId();

    }

    /// <summary>
    /// 免密支付接口
    /// </summary>
    public interface FreeManager
    {

        /// <summary>
        /// 打开免密支付
        /// </summary>
        void free(PayParams paras);
    }

    public interface IBcReporter
    {
        /// <summary>
        /// Start events and user events are reported through separate methods.
        /// </summary>
        void trackStartEvent(EventParams parameters);

        void trackUserEvent(EventParams parameters);

        /// <summary>
        /// Shuts down this reporter.
        /// </summary>
        void Release();
    }

    /// <summary>
    /// 运营研发数据上报接口
    /// </summary>
    public interface IReporter
    {
        /// <summary>
        /// Both parameters default to null, so init() with no arguments is a valid call.
        /// </summary>
        void init(InitConfig config = null, Context context = null);

        void login(string id);

        void roleLogin(EventParams parameters);

        void createRole(EventParams parameters);

        void levelUp(int level);

        void vipLevelUp(int vipLevel);

        /// <summary>
        /// A long, so totals larger than int.MaxValue (2,147,483,647) still fit.
        /// </summary>
        void updateTotalRevenue(long totalRevenue);

        /// <summary>
        /// Properties are passed as a string rather than a dictionary.
        /// </summary>
        void trackEvent(string eventName, string properties);

        void profileAppend(string propertyName, object propertyValue);

        /// <summary>
        /// The increment is a long and may be negative.
        /// </summary>
        void profileIncrement(string propertyName, long propertyValue);

        /// <summary>
        /// Takes all properties as one string; the overload below sets one named property.
        /// </summary>
        void profileSet(string properties);

        void profileSet(string propertyName, object propertyValue);

        /// <summary>
        /// SetOnce variants take the same shapes as profileSet.
        /// </summary>
        void profileSetOnce(string properties);

        void profileSetOnce(string propertyName, object propertyValue);

        void onCreate();

        void onResume();

        void onPause();

        /// <summary>
        /// Takes the properties as a single string.
        /// </summary>
        void registerSuperProperties(string properties);

        void clearSuperProperties();

        void updateName(string newName);

    }

    /// <summary>
    /// 登录管理接口
    /// </summary>
    public interface LoginManager
    {
        /// <summary>
        /// Completion and errors arrive through the callback rather than a return value.
        /// </summary>
        void init(InnerCallback<int> callback);
        void getPhoneInfo(InnerCallback<int> callback);

        void initAsync();

        bool isSupport();

        void finishAuthActivity();

        void showCustomLoading();

        void hideCustomLoadingView();

        void setLoadingViewVisibility(bool visibility);

        void oneKeyLogin();

        /// <summary>
        /// The result is delivered through the callback's onSuccess or onFailure.
        /// </summary>
        void startAuthentication(InnerCallback<int> callback);

    }

    public interface InnerCallback<T>
    {
        /// <summary>
        /// Success carries a Response&lt;T&gt;, not a bare T.
        /// </summary>
        void onSuccess(Response<T> data);

        /// <summary>
        /// Failure carries an int code and a message instead of throwing.
        /// </summary>
        void onFailure(int errorCode, string msg);
    }
    public interface Q1Callback
    {

        /// <summary>
        /// 登录成功的回调
        /// </summary>
        void onLoginCallback(LoginResult result);

        /// <summary>
        /// Reports the result of real-name authentication.
        /// </summary>
        void onAuthCallback(AuthResult authResult);

        /// <summary>
        /// Reports the result of a binding operation.
        /// </summary>
        void onBindingCallback(BindingResult bindingResult);

        /// <summary>
        /// 用户选择是否同意隐私协议
        /// </summary>
        void onAgreePriCallback(Boolean isAgree);

        /// <summary>
        /// 免密支付成功的回调
        /// </summary>
        void onPayCallback(bool isSuccess);

    }

    /// <summary>
    /// The track method takes a dictionary of properties, unlike IReporter.trackEvent, which takes
    /// a string.
    /// </summary>
    public interface ReporterManager
    {
        void init(InitConfig config);

        void login(string id);

        /// <summary>
        /// Properties are passed as a name-to-object dictionary.
        /// </summary>
        void track(string eventName, Dictionary<string, object> properties);
    }

    public interface UserManager
    {
        /// <summary>
        /// 调起登录
        /// </summary>
        void login();
        /// <summary>
        /// 退出登录
        /// </summary>
        void logout();

        /// <summary>
        /// 描述： 获取用户防沉迷 
        /// </summary>
        /// <returns>防沉迷类型：-1 未初始化 0：未知认证  1：未成年 2：成年</returns>
        int getIdAuth();

        /// <summary>
        /// 打开账号选择
        /// </summary>
        void switchAccount();

        /// <summary>
        /// 注册
        /// </summary>
        void register();

        void handleLoginSuc(UserInfo entity);

        UserInfo getUserInfo();

        /// <summary>
        /// Builds and returns a UserInfo from a LoginEntity.
        /// </summary>
        UserInfo refreshUserInfo(LoginEntity data);

        string getRefreshToken();

        /// <summary>
        /// Named to match TimerType.RefreshToken.
        /// </summary>
        void StopRefreshToken();

        string getAccessToken();

        /// <summary>
        /// 描述：注册登录状态改变回调通知方法
        /// </summary>
        /// <param name="callback">回调方法</param>
        void registerLoginCallback(LoginStateCallback callback);

        /// <summary>
        /// 描述：注销登录状态回调通知方法
        /// </summary>
        /// <param name="callback">回调方法</param>
        void unregisterLoginCallback(LoginStateCallback callback);

        /// <summary>
        /// The int code is passed on to registered LoginStateCallback instances.
        /// </summary>
        void loginStateChange(int code);
        /// <summary>
        /// Takes the account and password as plain strings.
        /// </summary>
        void saveRandomAccount(string account, string pass);
    }

    public interface ViewManager
    {
        void back();

        void showLoading();

        void dismissLoading();

        void closeSmallDialog();

        /// <summary>
        /// The duration is given in seconds.
        /// </summary>
        void ShowTip(string text, int seconds);

        /// <summary>
        /// Takes a BaseForm; IFormShowFrontHelper.AddForm takes any Form.
        /// </summary>
        void AddForm(BaseForm form);

        /// <summary>
        /// 显示首页
        /// </summary>
        void showEntry();

        /// <summary>
        /// 显示登录弹框
        /// </summary>
        void showLogin();

        /// <summary>
        /// 显示隐私政策弹框
        /// </summary>
        void showPrivacyPolicy();

        /// <summary>
        /// 打开一个链接        
        /// </summary>
        /// <param name="url"></param>
        void showOpenLink(string url);


        /// <summary>
        /// 描述：显示防沉迷弹框
        /// </summary>
        void showPreventAddiction(string text);

        void showFloatBall();

        void showPrivacyPolicyConfirm();

        void showVisitorLoginHint(UserInfo userInfo);

        void showVisitorBind(UserInfo userInfo);

        void showAuthenticationHint(UserInfo userInfo);

        void showWelcome();

        /// <summary>
        /// The text defaults to an empty string, so the method can be called with no argument.
        /// </summary>
        void showTopicText(string text = "");

        void showOneKeyLogin();

        void showFreeCenter(PayParams paras);

        void showAccountRegister();
        void showBindAccount();

        /// <summary>
        /// The int type selects the login method.
        /// </summary>
        void showLoginWay(int type);

        void showGuestBindingHint(); //游客绑定弹框提示

        /// <summary>
        /// 描述：绑定手机号弹框
        /// </summary>
        void showBindingPhone();

        /// <summary>
        /// Opens pre-filled for the given account.
        /// </summary>
        void showRetrievePassword(string account);

        /// <summary>
        /// Carries both the mobile number and the account.
        /// </summary>
        void showBindByCaptcha(string mobile, string account);

        void showBindByPassword(string account);

        void showSettingPass();

        void showAuthentication();

        void showPayAuthentication();

        void showEncounterProblems();

        /// <summary>
        /// Takes the account together with the captcha collected in an earlier step.
        /// </summary>
        void showResetPass(string account, string captcha);

        /// <summary>
        /// The int code selects which prompt to show.
        /// </summary>
        void showPhoneLoginPrompt(int code);

        /// <summary>
        /// The int type selects which agreement to show.
        /// </summary>
        void showAgreement(int type);

        void showRegisterPrompt(int type, string phoneNumber);

        void showVisitorFreeHint();

        /// <summary>
        /// The int permissionType selects the setting to show.
        /// </summary>
        void showPermissionSetting(int permissionType);

        /// <summary>
        /// 描述：显示用户中心界面
        /// </summary>
        void showUserCenter();

        /// <summary>
        /// 描述：显示服务条款界面
        /// </summary>
        void showUserCenterTermsService();

        /// <summary>
        /// 描述：显示设置界面
        /// </summary>
        void showUserCenterSetting();

        /// <summary>
        /// 展示账号页面
        /// </summary>
        void showUserCenterSelectAccount();

        /// <summary>
        /// 打开内置网页，可返回
        /// </summary>
        /// <param name="url"></param>
        void showUserCenterWebView(String url);

        /// <summary>
        /// Shows the dialog for upgrading a visitor account.
        /// </summary>
        void showVisitorUpgradeDialog();

        /// <summary>
        /// Takes the captcha collected in an earlier step.
        /// </summary>
        void showSetAccountInfo(string captcha);


        void showRedPacketWalletDetailsDialog();

        void showRedPacketWalletDialog();

        void showRedPacketWalletRecordDialog();

        void showNoRoleDialog();

        void showQrCodeDialog();

        void hideUserCenter();

        void showRedPacketRuleDescriptionDialog(string url);

        /// <summary>
        /// Shows the entity produced by a random registration.
        /// </summary>
        void showRegisterSuccessDialog(RandomRegisterEntity entity);
        void showTopWelcome(UserInfo userInfo);

        /// <summary>
        /// Releases resources when the view manager is shut down.
        /// </summary>
        void Release();
    }

    public interface IThreadExecuteHelper
    {
        /// <summary>
        /// Queues an Action to be run by the helper's implementation.
        /// </summary>
        void AddMethod(Action executeMethod);
    }

    public interface IFormShowFrontHelper
    {
        /// <summary>
        /// Accepts any Windows Forms Form.
        /// </summary>
        void AddForm(Form form);
    }

    /// <summary>
    /// No access modifier, so the interface is internal and visible only inside this assembly.
    /// </summary>
    interface IFormTypeHelper
    {
        /// <summary>
        /// Keyed by int; each key maps to a list, so one key can carry several attributes.
        /// </summary>
        Dictionary<int, List<ShowDialogCustomAttribute>> GetInfo();

        /// <summary>
        /// 通过返回前端类型获取对应窗体对应方法名称
        /// </summary>
        /// <param name="dataType"></param>
        string GetFormTypeFromDataType(string dataType);
    }

    public interface LoginStateCallback
    {
        /// <summary>
        /// Receives the same int code that UserManager.loginStateChange is given.
        /// </summary>
        void loginStateChanged(int code);
    }




    public interface AccountManager
    {
        #region 账号列表相关接口

        List<AccountInfo.Account> getAccountList();
        /// <summary>
        /// Kept separate from getAccountList so callers can choose ordered or unordered results.
        /// </summary>
        List<AccountInfo.Account> getSortedAccountList();
        /// <summary>
        /// Callers should expect no account when the list is empty.
        /// </summary>
        AccountInfo.Account getLatestAccount();

        /// <summary>
        /// Looks up one account by username.
        /// </summary>
        AccountInfo.Account GetAccount(string username);

        /// <summary>
        /// This overload identifies the account by object; the next one does it by username.
        /// </summary>
        void deleteAccount(AccountInfo.Account accountInfo);

        void deleteAccount(string username);

        #endregion

        AccountInfo getAccountInfo();

        /// <summary>
        /// The time is a long; loginType is an int whose meaning is defined by the caller.
        /// </summary>
        void saveAccountInfo(string username, string password, long time, int loginType, UserInfo userInfo);
    }
    /// <summary>
    /// 属性管理器
    /// </summary>
    public interface PropertiesManager
    {

        /// <summary>
        /// The level is returned as an int.
        /// </summary>
        int getLogLevel();



        /// <summary>
        /// 判断是否开启埋点日志
        /// </summary>
        bool enableTrackLog();

    }

    public interface OnlineTimeManager
    {
        /// <summary>
        /// Paired with onPause; the two mark the start and end of online time.
        /// </summary>
        void onResume();

        void onPause();

        /// <summary>
        /// Triggers the online-time report directly.
        /// </summary>
        void reportOnlineTimeInternal();
    }
}

namespace WinSDK.Client.Interface.Service
{
    public interface AccountService
    {
        /// <summary>
        /// 保存用户账号密码到数据仓库
        /// </summary>
        /// <param name="info"></param>
        void saveAccountHistory(AccountInfo info);

        /// <summary>
        /// 从数据仓库恢复用户账号秘密
        /// </summary>
        AccountInfo recoverAccountHistory();
    }

    public interface UserService
    {
        /// <summary>
        /// Saves the info so getCacheUserInfo can read it back.
        /// </summary>
        void saveUserInfo(UserInfo info);
        /// <summary>
        /// Returns the cached UserInfo; callers should handle the case where nothing has been
        /// saved.
        /// </summary>
        UserInfo getCacheUserInfo();
        /// <summary>
        /// Removes the saved user info.
        /// </summary>
        void deleteUserInfo();
        /// <summary>
        /// Builds a UserInfo from the access-token string.
        /// </summary>
        UserInfo parseAccessToken(string accessToken);
        /// <summary>
        /// Returns a DateTime, not a token string, so callers work with a point in time.
        /// </summary>
        DateTime parseRefreshToken(string refreshToken);
    }
}


namespace WinSDK.Client.SDKUI.CommonUI
{
    /// <summary>
    /// Values are powers of two (1, 2, 4 … 64), so each kind occupies its own bit. The enum has no
    /// Flags attribute, so a combined value such as Number | Integer (2 | 16 = 18) prints as a
    /// number, not as names.
    /// </summary>
    public enum TextInputType
    {
        [Description("不控制输入")]
        NotControl = 1,

        [Description("任意数字")]
        Number = 1 << 1,

        //非负数 ， 0 - 正无穷
        [Description("非负数")]
        UnsignNumber = 1 << 2,

        //正数， 0+ - 正无穷
        [Description("正数")]
        PositiveNumber = 1 << 3,

        //整数,- 正无穷 - 正无穷
        [Description("整数")]
        Integer = 1 << 4,

        //非负整数， 0 - 正无穷
        [Description("非负整数")]
        PositiveInteger = 1 << 5,

        [Description("正则验证")]
        Regex = 1 << 6
    }
}


namespace WinSDK.Client.ThinkingSDK.Request
{
    /// <summary>
    /// Implicit values: JSON = 0, FORM = 1. Reordering changes which encoding a stored or compared
    /// number means.
    /// </summary>
    internal enum POST_TYPE
    {
        /// <summary>
        /// JSON post data
        /// </summary>
        JSON,

        /// <summary>
        /// Form post data
        /// </summary>
        FORM
    }
}


namespace WinSDK.Client.ThinkingAnalytics.Utils
{
    /// <summary>
    /// 要自动埋点的类型
    /// </summary>
    [Flags]
    public enum AUTO_TRACK_EVENTS
    {
        /// <summary>
        /// 不开启任何自动采集
        /// </summary>
        NONE = 0,

        /// <summary>
        /// App 启动或从后台进入前台
        /// </summary>
        APP_START = 1 << 0,

        /// <summary>
        /// App 退出或进入后台
        /// </summary>
        APP_END = 1 << 1,


        /// <summary>
        /// App 崩溃
        /// </summary>
        APP_CRASH = 1 << 4,

        /// <summary>
        /// App 安装
        /// </summary>
        APP_INSTALL = 1 << 5,

        /// <summary>
        /// 启动、退出、崩溃、安装 组合
        /// </summary>
        ALL = APP_START | APP_END | APP_CRASH | APP_INSTALL
    }
}

namespace WinSDK.Client.ThinkingSDK.Constant
{
    /// <summary>
    /// The parameter defaults to null, so a handler can be invoked with no arguments. Every handler
    /// must accept a null result.
    /// </summary>
    public delegate void ResponseHandle(Dictionary<string, object> result = null);

}


namespace WinSDK.Client.Interface
{
    /// <summary>
    /// 数数通道统一管理中心
    /// 该接口为上报接口
    /// </summary>
    public interface IThirdPartyReporter
    {
        /// <summary>
        /// Returns a bool, so the caller learns whether the event was handed to this channel.
        /// </summary>
        bool trackLog(EventParams parameters);

        /// <summary>
        /// Returns a bool, letting the caller skip a channel whose setup did not succeed.
        /// </summary>
        bool Init();

        /// <summary>
        /// Identifies which third-party channel this reporter serves.
        /// </summary>
        EMThirdPartyChannel GetThirdPartyChannel();

        void Release();
    }
}


namespace WinSDK.Client.ThinkingSDK.Main
{
    /// <summary>
    /// 要自动埋点的类型
    /// </summary>
    [Flags]
    public enum AUTO_TRACK_EVENTS
    {
        /// <summary>
        /// 不开启任何自动采集
        /// </summary>
        NONE = 0,

        /// <summary>
        /// App 启动或从后台进入前台
        /// </summary>
        APP_START = 1 << 0,

        /// <summary>
        /// App 退出或进入后台
        /// </summary>
        APP_END = 1 << 1,


        /// <summary>
        /// App 崩溃
        /// </summary>
        APP_CRASH = 1 << 4,

        /// <summary>
        /// App 安装
        /// </summary>
        APP_INSTALL = 1 << 5,

        /// <summary>
        /// 启动、退出、崩溃、安装 组合
        /// </summary>
        ALL = APP_START | APP_END | APP_CRASH | APP_INSTALL
    }

    /// <summary>
    /// Returns properties that are fetched again on each call rather than registered once. The
    /// dictionary may be empty.
    /// </summary>
    public interface IDynamicSuperProperties
    {
        Dictionary<string, object> GetDynamicSuperProperties();
    }
}


namespace WinSDK.Client.ThinkingSDK.Config
{
    /// <summary>
    /// Ordinal values are implicit: NORMAL = 0, DEBUG = 1, DEBUG_ONLY = 2. Inserting a member
    /// before the end shifts every later value.
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// 普通上报
        /// </summary>
        NORMAL,

        /// <summary>
        /// 开启Debug， 服务器校验失败抛异常，事件入库
        /// </summary>
        DEBUG,

        /// <summary>
        /// 开启Debug， 服务器校验失败抛异常，事件不入库
        /// </summary>
        DEBUG_ONLY
    }
}


namespace WinSDK.Client.ThinkingSDK.Time
{
    /// <summary>
    /// Abstracts the clock so a time source other than the local system can be supplied.
    /// </summary>
    public interface ThinkingSDKTimeInter
    {
        /// <summary>
        /// 获取系统时间
        /// </summary>
        /// <returns>系统时间</returns>
        string GetTime();

        /// <summary>
        /// 获取系统时区偏移
        /// </summary>
        /// <returns>系统时区偏移</returns>
        double GetZoneOffset();
    }
}
