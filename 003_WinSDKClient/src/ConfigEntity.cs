/*
 * Holds one client configuration record as a serializable set of public fields, most with built-in
 * defaults, so an instance made with new is already usable before any other values are assigned.
 * Most fields have a get/set pair that reads or writes that field directly, so code may use either
 * the field or the method and see the same value. Flag-like settings are stored as int codes
 * rather than bool, and no setter checks the value it receives. ToString renders most fields into
 * one line for logging.
 */
using System;
using System.Collections.Generic;



/**
 * 
 * @Description 配置信息实体类。
 *
 */
namespace WinSDK.Client
{
    /// <summary>
    /// The attribute lets runtime serializers capture every instance field, public and private, so
    /// renaming or retyping a field changes the serialized form.
    /// </summary>
    [Serializable]
    public class ConfigEntity
    {
        /// <summary>
        /// A const belongs to the type and is not stored per instance, so runtime serialization
        /// never writes it.
        /// </summary>
        private const long serialVersionUID = 6709023610341020272L;
        /// <summary>
        /// Three groups of three URLs follow, each with the same shape: children's privacy page,
        /// privacy policy page and user agreement page, told apart only by the name prefix. Their
        /// defaults are fixed literals until a setter or a direct assignment replaces them.
        /// </summary>
        public String bcPrivacyChildrenUrl = "https://www.studio-one.example/PrivacyChildren.html";//第三方种类，隐私协议地址
        public String bcPrivacyPolicyUrl = "https://www.studio-one.example/PrivacyPolicy.html";
		public String bcUserProtocolUrl = "https://www.studio-one.example/UserProtocol.html";//用户协议
				
		public String qyPrivacyChildrenUrl = "http://www.studio-two.example/PrivacyChildren.html";
        public String qyPrivacyPolicyUrl = "http://www.studio-two.example/PrivacyPolicy.html";
        public String qyUserProtocolUrl = "http://www.studio-two.example/UserProtocol.html";
		
		public String tlPrivacyChildrenUrl = "http://www.studio-three.example/PrivacyChildren.html";
        public String tlPrivacyPolicyUrl = "http://www.studio-three.example/PrivacyPolicy.html";
        public String tlUserProtocolUrl = "http://www.studio-three.example/UserProtocol.html";

        /// <summary>
        /// id starts null, and ToString shows it as id='' until it is set, because string
        /// concatenation turns null into an empty string.
        /// </summary>
        public String id;//配置ID
		/// <summary>
		/// name, isDefault and the switches below all have initializers, so a freshly constructed
		/// instance already reports a complete default scheme.
		/// </summary>
		public String name = "移动端方案";//配置名称
        public bool isDefault = true;   //是否默认
		/// <summary>
		/// From here to isChildPrivacyPolicy each switch is an int code defaulting to 1, 2 or 3.
		/// This class never interprets these numbers; it only stores and returns them, so their
		/// meaning lies with whatever code reads them.
		/// </summary>
		public int isPrivacyPolicy = 1;//是否有隐私政策 ，IS_PRIVACY_POLICY_CODE
        public int realName = 2; //是否强制实名认证 ，REAL_NAME_CODE
        public int visitorPay = 1; //是否允许游客支付 ，VISITOR_PAY_CODE
        public int payAuthenticate = 1; //支付认证 PAY_AUTHENTICATE_CODE
        public int logoDisplay = 2;//开启Logo展示 ，LOGO_DISPLAY_CODE
        public int isCustomerRegister = 1;//是否开启团长扫码微信公众号注册 ，IS_CUSTOMER_REGISTER_CODE
        public int cusRegisterBindMoblie = 2;//是否允许扫码关注团长并注册的账号游客进行绑定手机号 ，CUS_REGISTER_BIND_MOBLIE_CODE
        public int mobileRegister = 2;   //手机号注册方式 ，MOBILE_REGISTER_CODE
        public int loginMainPage = 1;//登录主界面 ，LOGIN_MAIN_PAGE_CODE
        public int isVisitorLogin = 1;//是否允许游客登录 ，IS_VISITOR_LOGIN_CODE
        public int isVisitorRegisterUpdate = 1;   //是否允许游客升级注册 ，IS_VISITOR_REGISTER_UPDATE_CODE
        public int payPage = 3;   //游戏内支付展示 PAY_PAGE_CODE
        public int recommendPay = 2;   //推荐支付选项 ，RECOMMEND_PAY_CODE
        public int isRationalPay = 1;   //是否开启合理消费 ，IS_RATIONAL_PAY_CODE
        public int isCheckUpdate = 1;//是否开启检查更新 ，IS_CHECK_UPDATE_CODE
        public int isChildPrivacyPolicy = 1;  //是否显示独立的儿童隐私政策

        /// <summary>
        /// These strings start null and only their setters or direct assignment fill them, so
        /// callers must expect null on a fresh instance.
        /// </summary>
        public string relativePath;
        public string imagesPath;
        public string updateTime;
        /// <summary>
        /// Typed as object, so any value fits. Under runtime binary serialization whatever is
        /// stored here must itself be serializable, or serializing the whole entity fails. ToString
        /// prints it through the value's own ToString.
        /// </summary>
        public Object m_operator;
        public bool isBind = false;//是否对绑定的域名
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it at once;
        /// setLoginLogic can still replace it with null.
        /// </summary>
        public List<int> loginLogic = new List<int>();
        /// <summary>
        /// These three protocol URLs start null and are separate from the prefixed URL groups
        /// above; setting one does not change any of the others.
        /// </summary>
        public string childPolicyprotocalUrl;
        public string privacyPolicyprotocalUrl;
        public string protocalUrl;
		
		/// <summary>
		/// Unlike the path fields further down, this has a non-null default, so getUserCenter
		/// returns a value on a fresh instance.
		/// </summary>
		public string userCenter = "https://passport.studio-one.example/Validate/LogOn";
        public string company = "样例科技";

        //游戏内工单-美服
        public int isUserCenterFeature = 0;//是否开放玩家中心功能按钮外露（0为否，1为是）default 0
        /// <summary>
        /// The default 1023 equals 2^10 − 1, a value with its ten lowest bits all set, while 0 has
        /// none set.
        /// </summary>
        public int userCenterEntrance = 1023;//美服玩家中心入口按钮显示，1023代表全部按钮打开，0代表关闭
        /// <summary>
        /// setSdkLogLevel accepts any int, so a value outside the range listed here is stored
        /// exactly as given.
        /// </summary>
        public int sdkLogLevel = 1;//0无日志不输出控制台，1，console，2，file,3,console+file

        /// <summary>
        /// Unlike its neighbours this field is private, so getPreventionAddiction and
        /// setPreventionAddiction are the only way to reach it from outside, and ToString leaves it
        /// out.
        /// </summary>
        private int preventionAddiction = 0;

        //激活版政策
        public int policyAgreementStatus; //玩家是否读取隐私协议
        public string customerServiceContact;//客服联系方式
        public string changePwdPath;//修改密码地址
        public string realNamePath;//游戏内实名认证
        public string customerServicePath;//客服系统地址
        public string securityMobilePath;//安全手机设置地址
        public string findPwdPath;//找回密码地址
        public string deviceManagerPath;//快捷设备管理地址
        public string destroyAccountPath;//注销账号

        /// <summary>
        /// fillRandomPassword and customerRegisterEntrance have getters but no setters; because
        /// they are public fields, they are changed by direct assignment.
        /// </summary>
        public int fillRandomPassword; //是否允许填充随机密码
        public int customerRegisterEntrance;//是否展示团长注册入口
        /// <summary>
        /// domain and isBind are independent; no code in this class keeps them consistent with each
        /// other.
        /// </summary>
        public string domain;//域名

        public int getSdkLogLevel()
        {
            return sdkLogLevel;
        }

        public void setSdkLogLevel(int sdkLogLevel)
        {
            this.sdkLogLevel = sdkLogLevel;
        }

        public string getDestroyAccountPath()
        {
            return destroyAccountPath;
        }

        public void setDestroyAccountPath(string destroyAccountPath)
        {
            this.destroyAccountPath = destroyAccountPath;
        }

        public string getChangePwdPath()
        {
            return changePwdPath;
        }

        public void setChangePwdPath(string changePwdPath)
        {
            this.changePwdPath = changePwdPath;
        }

        public string getRealNamePath()
        {
            return realNamePath;
        }

        public void setRealNamePath(string realNamePath)
        {
            this.realNamePath = realNamePath;
        }

        public string getCustomerServicePath()
        {
            return customerServicePath;
        }

        public void setCustomerServicePath(string customerServicePath)
        {
            this.customerServicePath = customerServicePath;
        }

        public string getSecurityMobilePath()
        {
            return securityMobilePath;
        }

        public void setSecurityMobilePath(string securityMobilePath)
        {
            this.securityMobilePath = securityMobilePath;
        }

        public string getFindPwdPath()
        {
            return findPwdPath;
        }

        public void setFindPwdPath(string findPwdPath)
        {
            this.findPwdPath = findPwdPath;
        }

        public string getDeviceManagerPath()
        {
            return deviceManagerPath;
        }

        public void setDeviceManagerPath(string deviceManagerPath)
        {
            this.deviceManagerPath = deviceManagerPath;
        }

        public int getIsUserCenterFeature()
        {
            return isUserCenterFeature;
        }

        public void setIsUserCenterFeature(int isUserCenterFeature)
        {
            this.isUserCenterFeature = isUserCenterFeature;
        }

        public int getUserCenterEntrance()
        {
            return userCenterEntrance;
        }

        public void setUserCenterEntrance(int userCenterEntrance)
        {
            this.userCenterEntrance = userCenterEntrance;
        }

        public int getIsChildPrivacyPolicy()
        {
            return isChildPrivacyPolicy;
        }

        public void setIsChildPrivacyPolicy(int isChildPrivacyPolicy)
        {
            this.isChildPrivacyPolicy = isChildPrivacyPolicy;
        }

        public String getChildPolicyprotocalUrl()
        {
            return childPolicyprotocalUrl;
        }

        public void setChildPolicyprotocalUrl(String childPolicyprotocalUrl)
        {
            this.childPolicyprotocalUrl = childPolicyprotocalUrl;
        }

        public String getPrivacyPolicyprotocalUrl()
        {
            return privacyPolicyprotocalUrl;
        }

        public void setPrivacyPolicyprotocalUrl(String privacyPolicyprotocalUrl)
        {
            this.privacyPolicyprotocalUrl = privacyPolicyprotocalUrl;
        }

        public String getProtocalUrl()
        {
            return protocalUrl;
        }

        public void setProtocalUrl(String protocalUrl)
        {
            this.protocalUrl = protocalUrl;
        }

        public String getCompany()
        {
            return company;
        }

        public void setCompany(String company)
        {
            this.company = company;
        }

        public int getVisitorPay()
        {
            return visitorPay;
        }

        public int getIsCheckUpdate()
        {
            return isCheckUpdate;
        }

        public void setIsCheckUpdate(int isCheckUpdate)
        {
            this.isCheckUpdate = isCheckUpdate;
        }

        public void setVisitorPay(int visitorPay)
        {
            this.visitorPay = visitorPay;
        }

        public int getPayAuthenticate()
        {
            return payAuthenticate;
        }

        public void setPayAuthenticate(int payAuthenticate)
        {
            this.payAuthenticate = payAuthenticate;
        }

        public String getUserCenter()
        {
            return userCenter;
        }

        public void setUserCenter(String userCenter)
        {
            this.userCenter = userCenter;
        }

        public String getId()
        {
            return id;
        }

        public void setId(String id)
        {
            this.id = id;
        }

        public String getName()
        {
            return name;
        }

        public void setName(String name)
        {
            this.name = name;
        }

        /// <summary>
        /// Plain read of isDefault, which is true on a fresh instance.
        /// </summary>
        public bool isIsDefault()
        {
            return isDefault;
        }

        public void setIsDefault(bool isDefault)
        {
            this.isDefault = isDefault;
        }

        public int getIsPrivacyPolicy()
        {
            return isPrivacyPolicy;
        }

        public void setIsPrivacyPolicy(int isPrivacyPolicy)
        {
            this.isPrivacyPolicy = isPrivacyPolicy;
        }

        public int getRealName()
        {
            return realName;
        }

        public void setRealName(int realName)
        {
            this.realName = realName;
        }

        public int getLogoDisplay()
        {
            return logoDisplay;
        }

        public void setLogoDisplay(int logoDisplay)
        {
            this.logoDisplay = logoDisplay;
        }

        public int getIsCustomerRegister()
        {
            return isCustomerRegister;
        }

        public void setIsCustomerRegister(int isCustomerRegister)
        {
            this.isCustomerRegister = isCustomerRegister;
        }

        /// <summary>
        /// The only read path for the private preventionAddiction, which starts at 0.
        /// </summary>
        public int getPreventionAddiction()
        {
            return preventionAddiction;
        }

        public void setPreventionAddiction(int preventionAddiction)
        {
            this.preventionAddiction = preventionAddiction;
        }

        public int getCusRegisterBindMoblie()
        {
            return cusRegisterBindMoblie;
        }

        public void setCusRegisterBindMoblie(int cusRegisterBindMoblie)
        {
            this.cusRegisterBindMoblie = cusRegisterBindMoblie;
        }

        public int getMobileRegister()
        {
            return mobileRegister;
        }

        public void setMobileRegister(int mobileRegister)
        {
            this.mobileRegister = mobileRegister;
        }

        public int getLoginMainPage()
        {
            return loginMainPage;
        }

        public void setLoginMainPage(int loginMainPage)
        {
            this.loginMainPage = loginMainPage;
        }

        public int getIsVisitorLogin()
        {
            return isVisitorLogin;
        }

        public void setIsVisitorLogin(int isVisitorLogin)
        {
            this.isVisitorLogin = isVisitorLogin;
        }

        public int getIsVisitorRegisterUpdate()
        {
            return isVisitorRegisterUpdate;
        }

        public void setIsVisitorRegisterUpdate(int isVisitorRegisterUpdate)
        {
            this.isVisitorRegisterUpdate = isVisitorRegisterUpdate;
        }

        public int getPayPage()
        {
            return payPage;
        }

        public void setPayPage(int payPage)
        {
            this.payPage = payPage;
        }

        public int getRecommendPay()
        {
            return recommendPay;
        }

        public void setRecommendPay(int recommendPay)
        {
            this.recommendPay = recommendPay;
        }

        public int getIsRationalPay()
        {
            return isRationalPay;
        }

        public void setIsRationalPay(int isRationalPay)
        {
            this.isRationalPay = isRationalPay;
        }

        public String getRelativePath()
        {
            return relativePath;
        }

        public void setRelativePath(String relativePath)
        {
            this.relativePath = relativePath;
        }

        public String getImagesPath()
        {
            return imagesPath;
        }

        public void setImagesPath(String imagesPath)
        {
            this.imagesPath = imagesPath;
        }

        public String getUpdateTime()
        {
            return updateTime;
        }

        public void setUpdateTime(String updateTime)
        {
            this.updateTime = updateTime;
        }

        /// <summary>
        /// Returns the stored object reference unchanged; callers must cast it back to whatever
        /// type was stored.
        /// </summary>
        public Object getOperator()
        {
            return m_operator;
        }

        /// <summary>
        /// Assigns the reference directly, with no copy and no type check.
        /// </summary>
        public void setOperator(Object t_operator)
        {
            this.m_operator = t_operator;
        }

        public bool isIsBind()
        {
            return isBind;
        }

        public void setIsBind(bool isBind)
        {
            this.isBind = isBind;
        }

        /// <summary>
        /// Returns the live list, not a copy, so adding or removing items through the result
        /// changes this configuration directly.
        /// </summary>
        public List<int> getLoginLogic()
        {
            return loginLogic;
        }

        /// <summary>
        /// Replaces the whole list reference. After passing null, getLoginLogic returns null and
        /// ToString prints an empty value for loginLogic.
        /// </summary>
        public void setLoginLogic(List<int> loginLogic)
        {
            this.loginLogic = loginLogic;
        }

        public String getBcPrivacyChildrenUrl()
        {
            return bcPrivacyChildrenUrl;
        }

        public void setBcPrivacyChildrenUrl(String bcPrivacyChildrenUrl)
        {
            this.bcPrivacyChildrenUrl = bcPrivacyChildrenUrl;
        }

        public String getBcPrivacyPolicyUrl()
        {
            return bcPrivacyPolicyUrl;
        }

        public void setBcPrivacyPolicyUrl(String bcPrivacyPolicyUrl)
        {
            this.bcPrivacyPolicyUrl = bcPrivacyPolicyUrl;
        }

        public String getBcUserProtocolUrl()
        {
            return bcUserProtocolUrl;
        }

        public void setBcUserProtocolUrl(String bcUserProtocolUrl)
        {
            this.bcUserProtocolUrl = bcUserProtocolUrl;
        }

        public String getQyPrivacyChildrenUrl()
        {
            return qyPrivacyChildrenUrl;
        }

        public void setQyPrivacyChildrenUrl(String qyPrivacyChildrenUrl)
        {
            this.qyPrivacyChildrenUrl = qyPrivacyChildrenUrl;
        }

        public String getQyPrivacyPolicyUrl()
        {
            return qyPrivacyPolicyUrl;
        }

        public void setQyPrivacyPolicyUrl(String qyPrivacyPolicyUrl)
        {
            this.qyPrivacyPolicyUrl = qyPrivacyPolicyUrl;
        }

        public String getQyUserProtocolUrl()
        {
            return qyUserProtocolUrl;
        }

        public void setQyUserProtocolUrl(String qyUserProtocolUrl)
        {
            this.qyUserProtocolUrl = qyUserProtocolUrl;
        }

        public String getTlPrivacyChildrenUrl()
        {
            return tlPrivacyChildrenUrl;
        }

        public void setTlPrivacyChildrenUrl(String tlPrivacyChildrenUrl)
        {
            this.tlPrivacyChildrenUrl = tlPrivacyChildrenUrl;
        }

        public String getTlPrivacyPolicyUrl()
        {
            return tlPrivacyPolicyUrl;
        }

        public void setTlPrivacyPolicyUrl(String tlPrivacyPolicyUrl)
        {
            this.tlPrivacyPolicyUrl = tlPrivacyPolicyUrl;
        }

        public String getTlUserProtocolUrl()
        {
            return tlUserProtocolUrl;
        }

        public void setTlUserProtocolUrl(String tlUserProtocolUrl)
        {
            this.tlUserProtocolUrl = tlUserProtocolUrl;
        }

        public String getCustomerServiceContact()
        {
            return customerServiceContact;
        }

        public void setCustomerServiceContact(String customerServiceContact)
        {
            this.customerServiceContact = customerServiceContact;
        }

        public int getPolicyAgreementStatus()
        {
            return policyAgreementStatus;
        }

        public void setPolicyAgreementStatus(int policyAgreementStatus)
        {
            this.policyAgreementStatus = policyAgreementStatus;
        }

        public int getFillRandomPassword()
        {
            return fillRandomPassword;
        }

        public int getCustomerRegisterEntrance()
        {
            return customerRegisterEntrance;
        }

        public String getDomain()
        {
            return domain;
        }

        public void setDomain(String domain)
        {
            this.domain = domain;
        }

        /// <summary>
        /// Covers most fields but omits preventionAddiction, policyAgreementStatus,
        /// customerServiceContact, fillRandomPassword, customerRegisterEntrance and domain, so
        /// those never appear in output built from this string.
        /// </summary>
        public override String ToString()
        {
            // Strings are wrapped in single quotes and numbers and bools are not. Bools print as
            // True or False with a capital letter, following bool.ToString. A null field renders
            // as empty text. loginLogic prints its List ToString result, which is the type name
            // rather than the items, and operator prints its value's own ToString.
            return "ConfigEntity{" +
                "bcPrivacyChildrenUrl='" + bcPrivacyChildrenUrl + '\'' +
                ", bcPrivacyPolicyUrl='" + bcPrivacyPolicyUrl + '\'' +
                ", bcUserProtocolUrl='" + bcUserProtocolUrl + '\'' +
                ", qyPrivacyChildrenUrl='" + qyPrivacyChildrenUrl + '\'' +
                ", qyPrivacyPolicyUrl='" + qyPrivacyPolicyUrl + '\'' +
                ", qyUserProtocolUrl='" + qyUserProtocolUrl + '\'' +
                ", tlPrivacyChildrenUrl='" + tlPrivacyChildrenUrl + '\'' +
                ", tlPrivacyPolicyUrl='" + tlPrivacyPolicyUrl + '\'' +
                ", tlUserProtocolUrl='" + tlUserProtocolUrl + '\'' +
                ", id='" + id + '\'' +
                ", name='" + name + '\'' +
                ", isDefault=" + isDefault +
                ", isPrivacyPolicy=" + isPrivacyPolicy +
                ", realName=" + realName +
                ", visitorPay=" + visitorPay +
                ", payAuthenticate=" + payAuthenticate +
                ", logoDisplay=" + logoDisplay +
                ", isCustomerRegister=" + isCustomerRegister +
                ", cusRegisterBindMoblie=" + cusRegisterBindMoblie +
                ", mobileRegister=" + mobileRegister +
                ", loginMainPage=" + loginMainPage +
                ", isVisitorLogin=" + isVisitorLogin +
                ", isVisitorRegisterUpdate=" + isVisitorRegisterUpdate +
                ", payPage=" + payPage +
                ", recommendPay=" + recommendPay +
                ", isRationalPay=" + isRationalPay +
                ", isCheckUpdate=" + isCheckUpdate +
                ", isChildPrivacyPolicy=" + isChildPrivacyPolicy +
                ", relativePath='" + relativePath + '\'' +
                ", imagesPath='" + imagesPath + '\'' +
                ", updateTime='" + updateTime + '\'' +
                ", operator=" + m_operator +
                ", isBind=" + isBind +
                ", loginLogic=" + loginLogic +
                ", childPolicyprotocalUrl='" + childPolicyprotocalUrl + '\'' +
                ", privacyPolicyprotocalUrl='" + privacyPolicyprotocalUrl + '\'' +
                ", protocalUrl='" + protocalUrl + '\'' +
                ", userCenter='" + userCenter + '\'' +
                ", company='" + company + '\'' +
                ", isUserCenterFeature=" + isUserCenterFeature +
                ", userCenterEntrance=" + userCenterEntrance +
                ", sdkLogLevel=" + sdkLogLevel +
                ", changePwdPath='" + changePwdPath + '\'' +
                ", realNamePath='" + realNamePath + '\'' +
                ", customerServicePath='" + customerServicePath + '\'' +
                ", securityMobilePath='" + securityMobilePath + '\'' +
                ", findPwdPath='" + findPwdPath + '\'' +
                ", deviceManagerPath='" + deviceManagerPath + '\'' +
                ", destroyAccountPath='" + destroyAccountPath + '\'' +
                '}';
        }
    }
}
