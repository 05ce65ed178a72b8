/*
 * Answers the SDK's feature questions from one cached ConfigEntity. On first use, getCurrentConfig
 * reads it from config.cache in the work directory. If that file is missing, empty or unreadable,
 * it falls back to a default entity, so it never returns null. saveConfigEntity replaces the cache
 * and rewrites the file. Most checks compare one field with 1, while the user-center and
 * register-entrance checks test single bits of a mask through getConfigValue. The policy links and
 * company name come from the SDK's SdkConfig instead, and getConfigAsync only starts a request
 * whose result GetConfigCallback handles.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class ConfigManagerImpl : ConfigManager
    {
        public static string TAG = "ConfigService";

        /// <summary>
        /// Null until the first getCurrentConfig or saveConfigEntity call. After that every getter
        /// reads this object, so the file is read at most once.
        /// </summary>
        private ConfigEntity mCurrentConfig;
        public ConfigEntity getCurrentConfig()
        {

            if ( mCurrentConfig != null )
            {
                return mCurrentConfig;
            }
            try
            {

                string url = Api.GetWorkDir() + "q1sdk\\config.cache";
                if ( !System.IO.File.Exists( url ) )
                {
                    // Creates an empty file when none exists so the read below finds one. If the
                    // read yields null or throws, the default entity further down is used.
                    System.IO.File.Create( url ).Close();
                }
                // saveConfigEntity passes the same constant when writing, so the two must change
                // together.
                mCurrentConfig = EncryptToFileUtil.ReadSerializeDataFromFile<ConfigEntity>( url, "WELVOBEX" );
                if ( mCurrentConfig == null )
                {
                    TRACE.ErrorLn( "getCurrentConfig:info=NULL!" );
                }

            }
            catch ( Exception e )
            {
                TRACE.ErrorLn( "read getCurrentConfig failed, " + e.Message );

            }


            // Caching the default means a failed read is not retried until saveConfigEntity stores
            // a real entity.
            if ( mCurrentConfig == null )
            {
                mCurrentConfig = new ConfigEntity();
            }
            return mCurrentConfig;


        }

        public void saveConfigEntity( ConfigEntity entity )
        {

            if ( entity == null )
            {

                TRACE.ErrorLn( "saveConfigEntity:entity=NULL!" );

                return;
            }



            try
            {
                // The cache is replaced before writing, so the new settings take effect even when
                // the file write throws.
                mCurrentConfig = entity;

                string url = Api.GetWorkDir() + "q1sdk\\config.cache";


                EncryptToFileUtil.WriteSerializeDataToFile( url, "WELVOBEX", entity );

            }
            catch ( Exception e )
            {
                TRACE.ErrorLn( "save ConfigEntity failed, " + e.Message );

            }


        }


        public bool needReport()
        {
            // Any log level above 0 turns reporting on.
            return getCurrentConfig().getSdkLogLevel() > 0;
        }


        public void getConfigAsync()
        {
            // When offline, nothing is requested and the cached config stays as it is.
            if ( !NetWorkHelper.getNetworkStatus() ) return;

            HttpRequestHelper.getConfig( new GetConfigCallback() );

        }

        public bool shouldForceAuth()
        {
            return getCurrentConfig().getRealName() == 3;
        }

        public bool needBindMobile()
        {
            // True for every value except 1.
            return !( ( getCurrentConfig().getCusRegisterBindMoblie() == 1 ) );
        }

        public int getBindMobileState()
        {
            return getCurrentConfig().getCusRegisterBindMoblie();
        }

        public bool needVisitorHint()
        {
            return getCurrentConfig().getIsVisitorRegisterUpdate() == 1;
        }

        public bool needShowPrivacyPolicy()
        {
            return getCurrentConfig().getIsPrivacyPolicy() == 1;
        }


        public bool needShowRegistration()
        {
            return getCurrentConfig().getIsCustomerRegister() == 1;
        }

        public bool needVisitorLogin()
        {
            return getCurrentConfig().getIsVisitorLogin() == 1;
        }

        public int getSetPasswordHint()
        {
            return getCurrentConfig().getMobileRegister();
        }

        public bool needMobileLogin()
        {
            return loginLoginLogic( 1 );
        }
        public bool needAccountLogin()
        {
            return loginLoginLogic( 2 );
        }


        /// <summary>
        /// An empty or missing list enables every login type. Otherwise Find returns the matching
        /// element, or 0 when none matches. Since the types passed are 1, 2 and 3, the result is
        /// true exactly when the type is listed. Example: for [1, 3], type 2 finds 0 and gives
        /// false.
        /// </summary>
        private bool loginLoginLogic( int type )
        {
            List<int> ds = getCurrentConfig().getLoginLogic();

            if ( ds == null || ds.Count == 0 )
            {
                return true;
            }
            return ds.Find( item => { return ( item.Equals( type ) ); } ) != 0;
        }

        public bool needOneKeyLogin()
        {
            return loginLoginLogic( 3 );
        }

        public int getLoginMainPage()
        {
            return getCurrentConfig().getLoginMainPage();
        }

        public String getUserCenterUrl()
        {
            return getCurrentConfig().getUserCenter();
        }

        public String getPrivacyPolicy()
        {
            // Unlike most getters here, these read the SdkConfig held by Q1Sdk, not the cached
            // ConfigEntity.
            return Q1Sdk.sharedInstance().getConfig().getPrivacyPolicy();
        }

        public String getUserProtocal()
        {
            return Q1Sdk.sharedInstance().getConfig().getUserProtocal();
        }
        public String getPrivacyChildren()
        {
            return Q1Sdk.sharedInstance().getConfig().getPrivacyChildren();
        }

        public int getVisitorPay()
        {
            return getCurrentConfig().getVisitorPay();
        }

        public String getCompany()
        {
            return Q1Sdk.sharedInstance().getConfig().getCompanyName();
        }
        public bool needShowChildPolicy()
        {

            if ( getCurrentConfig().getIsChildPrivacyPolicy() == 1 )//这里判断的 是否显示二级协议
            {


                return true;
            }

            return false;
        }


        /// <summary>
        /// True unless realName is 1; shouldForceAuth separately checks for 3.
        /// </summary>
        public bool needAuth()
        {
            return !( getCurrentConfig().getRealName() == 1 );
        }
        public bool needShowUserCenter()
        {
            TRACE.DebugLog( "needShowUserCenter:" + getCurrentConfig().getIsUserCenterFeature() + "xxx" + getCurrentConfig().getUserCenterEntrance() );

            // Requires the feature flag at 1 and at least one entrance bit set.
            if ( getCurrentConfig().getIsUserCenterFeature() == 1
                && getCurrentConfig().getUserCenterEntrance() > 0 )
            {
                return true;
            }
            return false;
        }

        //密码设置
        public bool needShowUserCenterPassSetting()
        {
            // Shown only when bit 1 of the entrance mask is set and mobileRegister is not 1.
            bool r = !( getSetPasswordHint() == 1 );
            TRACE.DebugLog( r + "needShowUserCenterPassSetting:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 1 ) );

            return ( getConfigValue( getCurrentConfig().getUserCenterEntrance(), 1 ) & r );
        }

        //设备管理
        public bool needShowUserCenterDeviceManger()
        {
            TRACE.DebugLog( "needShowUserCenterDeviceManger:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 2 ) );

            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 2 );
        }


        //切换账号
        public bool needShowUserCenterSwitchAccount()
        {
            TRACE.DebugLog( "needShowUserCenterSwitchAccount:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 4 ) );

            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 4 );
        }

        //绑定手机
        public bool needShowUserCenterBindMobile()
        {

            TRACE.DebugLog( "needShowUserCenterBindMobile:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 8 ) + needBindMobile() );

            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 8 ) && needBindMobile();
        }

        //实名认证中心

        public bool needShowUserCenterRealAuth()
        {
            TRACE.DebugLog( "needShowUserCenterRealAuth:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 16 ) + needAuth() );
            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 16 ) && needAuth();
        }



        //点击服务协议和条款]
        public bool needShowUserCenterTermsService()
        {
            TRACE.DebugLog( "needShowUserCenterTermsService:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 32 ) );

            // Terms also require the privacy-policy flag, not just bit 32.
            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 32 ) && needShowPrivacyPolicy();
        }
        //客服中心
        public bool needShowUserCenterServiceCenter()
        {
            TRACE.DebugLog( "needShowUserCenterServiceCenter:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 64 ) );

            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 64 );
        }
        //系统设置
        public bool needShowUserCenterSetting()
        {

            TRACE.DebugLog( "needShowUserCenterSetting:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 128 ) );
            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 128 );
        }
        //游客注册
        public bool needShowUserCenterGuest()
        {
            TRACE.DebugLog( "needShowUserCenterGuest:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 256 ) );

            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 256 );
        }

        //忘记密码
        public bool needShowUserCenterForgetPass()
        {
            TRACE.DebugLog( "needShowUserCenterForgetPass:" + getConfigValue( getCurrentConfig().getUserCenterEntrance(), 512 ) );

            return getConfigValue( getCurrentConfig().getUserCenterEntrance(), 512 );
        }

        /**
     * 目标值是否为两倍基准数
     * @param total  总和的数值
     * @param value  基准数
     * @return 目标值是否为两倍基准数
     */
        public bool getConfigValue( int total, int value )
        {
            // The value becomes a bit position through log base 2, and 1 << n rebuilds the mask.
            // Shift binds tighter than &, so the test is total & (1 << n). Example: total 5
            // (binary 101) with value 4 gives n = 2 and 5 & 4 = 4, so true; value 2 gives 5 & 2 =
            // 0, so false. Every caller passes a power of two from 1 to 512.
            double logBaseN = Math.Log( value ) / Math.Log( 2 );
            return ( total & 1 << (int)logBaseN ) != 0;



        }

        public int getCompanyLogo()
        {
            int environment = Q1Sdk.sharedInstance().getConfig().getEnvironment();
            TRACE.ErrorLn( "environment:" + environment );

            int icon = 0;
            switch ( environment )
            {

            }

            return icon;
        }



        public int getUserCenterEntrance()
        {
            return getCurrentConfig().getUserCenterEntrance();
        }

        public String getChangePwdPath()
        {
            return getCurrentConfig().getChangePwdPath();
        }

        public String getRealNamePath()
        {
            return getCurrentConfig().getRealNamePath();
        }
        public String getCustomerServicePath()
        {
            return getCurrentConfig().getCustomerServicePath();
        }
        public String getSecurityMobilePath()
        {
            return getCurrentConfig().getSecurityMobilePath();
        }
        public String getFindPwdPath()
        {
            return getCurrentConfig().getFindPwdPath();
        }
        public String getDeviceManagerPath()
        {
            return getCurrentConfig().getDeviceManagerPath();
        }
        public String getDestroyAccountPath()
        {
            return getCurrentConfig().getDestroyAccountPath();
        }


        public int getPayAuthenticate()
        {
            return getCurrentConfig().getPayAuthenticate();
        }
        public String setAppId()
        {
            // Returns a query-string fragment to append to a URL; despite the name, it sets
            // nothing.
            return "&gameId=" + Q1MetaUtils.appId();
        }

        public String getCustomerServiceContact()
        {
            return getCurrentConfig().getCustomerServiceContact();
        }


        public bool needPolicyAgreement()
        {
            return getCurrentConfig().getPolicyAgreementStatus() == 1;
        }

        public bool needFillRandomPassword()
        {


            return getCurrentConfig().getFillRandomPassword() == 1;
        }
        public bool needAccountPassPageRegister()
        {
            TRACE.DebugLog( "needAccountPassPageRegister" + getConfigValue( getCurrentConfig().getCustomerRegisterEntrance(), 2 ) );
            // Bit 2 of the register-entrance mask means the account/password page offers
            // registration.
            return getConfigValue( getCurrentConfig().getCustomerRegisterEntrance(), 2 );
        }
        public bool needPhoneLoginPageRegister()
        {
            TRACE.DebugLog( "needPhoneLoginPageRegister" + getConfigValue( getCurrentConfig().getCustomerRegisterEntrance(), 1 ) );
            return getConfigValue( getCurrentConfig().getCustomerRegisterEntrance(), 1 );
        }
        public bool needAllRegister()
        {

            bool r = getConfigValue( getCurrentConfig().getCustomerRegisterEntrance(), 1 ) && getConfigValue( getCurrentConfig().getCustomerRegisterEntrance(), 2 );
            TRACE.DebugLog( "needAllRegister" + r );
            // Both the phone login page bit and the account page bit must be set.
            return r;
        }

        /**
         * 这个方法基本是多余的了
         * 
         */
        public bool needShowAddiction()
        {
            return getCurrentConfig().getPreventionAddiction() == 1;
        }

        public string getDomain()
        {
            // An empty domain makes Router.getHost keep its fixed production hosts.
            return getCurrentConfig().getDomain();


        }
    }
}
