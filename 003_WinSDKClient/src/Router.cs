/*
 * Builds request URLs: makeUrl appends a Cmd path to the host chosen by getHost. getHost sorts
 * commands into four services: app logging, the bare pay host, order creation, and the SDK API for
 * everything else. Within each service it picks a host by the configured environment. In
 * production, a non-empty domain from ConfigManager is formatted into that service's template
 * instead of the fixed host. The environment cases differ per service, so an environment missing
 * from one branch falls back to that service's production host.
 */
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using System;

namespace WinSDK.Client
{
    public class Router
    {

        /// <summary>
        /// The constructor is private, so only code inside CmdOp can create instances; path is set
        /// once and read through getPath.
        /// </summary>
        public class CmdOp
        {
            private string path;
            public string getPath()
            {
                return path;
            }
            private CmdOp( string path )
            {
                this.path = path;
            }
        }


        /// <summary>
        /// Each service has one fixed host per supported environment plus a template with a {0}
        /// slot. Hosts that take command paths end in a slash.
        /// </summary>
        private const string HOST_APPDATA_DEBUG = "http://appdata.test.gamevendor.example:800/api/";
        private const string HOST_APPDATA_PRO = "https://appdata.gamevendor.example/api/";
        private const string HOST_APPDATA_REVIEW = "https://appdata-review.gamevendor.example/api/";
        private const string HOST_APPDATA_DORRIREX = "https://appdata.partner-one.example/api/";
        private const string HOST_APPDATA_SA = "https://appdata-sa.gamevendor.example/api/";
        private const string HOST_APPDATA_EA = "https://appdata-ea.gamevendor.example/api/";
        private const string HOST_APPDATA_URL = "https://appdata.{0}/api/";// https://appdata.{0}/api 域名需要换成渠道id

        private const string HOST_PAY_DEBUG = "http://m.pay.test.gamevendor.example:800";
        private const string HOST_PAY_PRO = "https://mpay.gamevendor.example";
        private const string HOST_PAY_REVIEW = "https://mpay-review.gamevendor.example";
        private const string HOST_PAY_DORRIREX = "https://mpay.partner-one.example";
        private const string HOST_PAY_ALVITIA = "https://mpay.partner-two.example";
        private const string HOST_PAY_URL = "https://mpay.{0}";// https://mpay.{0} 域名需要换成渠道id

        /// <summary>
        /// Order hosts end in payment/, so makeUrl(Cmd.ORDER) ends in payment/MOrderAdd.
        /// </summary>
        private const string HOST_ORDER_DEBUG = "http://p-m.test.gamevendor.example:800/payment/";
        private const string HOST_ORDER_DORRIREX = "https://p-m.partner-one.example/payment/";
        private const string HOST_ORDER_PRO = "https://p-m.gamevendor.example/payment/";
        private const string HOST_ORDER_REVIEW = "https://p-m-review.gamevendor.example/payment/";
        private const string HOST_ORDER_ALVITIA = "https://p-m.partner-two.example/payment/";
        private const string HOST_ORDER_URL = "https://p-m.{0}/payment/"; // https://p-m.{0}/payment/ 域名需要换成渠道id


        private const string HOST_DEBUG = "http://sdkapi.test.gamevendor.example:800/api/sdk/v2/";
        private const string HOST_PRO = "https://sdkapi.gamevendor.example/api/sdk/v2/";
        /// <summary>
        /// The review SDK host shares the production domain and adds review/ to the path.
        /// </summary>
        private const string HOST_REVIEW = "https://sdkapi.gamevendor.example/api/sdk/v2/review/";
        private const string HOST_DORRIREX = "https://sdkapi.partner-one.example/api/sdk/v2/";
        private const string HOST_ALVITIA = "https://sdkapi.partner-two.example/api/sdk/v2/";
        private const string HOST_LOGIN_URL = "https://sdkapi.{0}/api/sdk/v2/";// https://sdkapi.{0}/api/sdk/v2/域名需要换成渠道id

        /// <summary>
        /// The result is host followed by cmd.
        /// </summary>
        public static string makeUrl( string cmd )
        {
            // Example: with ENV_DEBUG, makeUrl(Cmd.ACCOUNT_LOGIN) gives HOST_DEBUG followed by
            // accounts/action/login/account.
            string host = getHost( cmd );
            return host + cmd;
        }

        /// <summary>
        /// Environment values used: 0 production (or the configured domain), 1 and 2 their own
        /// appdata hosts and the production ones otherwise, 3 review, 4 debug, 5 and 7 partner
        /// hosts. A missing config counts as 0.
        /// </summary>
        public static string getHost( string cmd )
        {
            string r = null;
            SdkConfig config = Q1Sdk.sharedInstance().getConfig();
            int environment = config == null ? 0 : config.getEnvironment();
            // The domain is read for every command, but only the ENV_PRO branches use it.
            String domain = IOC.GetService<ConfigManager>().getDomain();
            // Switching on strings works because the Cmd members are constants. FREE is the empty
            // string, so only a caller passing exactly that gets a pay host.
            switch ( cmd )
            {
                case Cmd.LOG_START:
                case Cmd.LOG_LOGIN:
                    {
                        // Only this branch knows ENV_SA and ENV_EA. ENV_ALVITIA is not listed
                        // here, so it gets the production appdata host.
                        if ( environment == SdkEnvironment.ENV_DEBUG )
                        {
                            r = HOST_APPDATA_DEBUG;
                        }
                        else if ( environment == SdkEnvironment.ENV_DORRIREX )
                        {
                            r = HOST_APPDATA_DORRIREX;
                        }
                        else if ( environment == SdkEnvironment.ENV_REVIEW )
                        {
                            r = HOST_APPDATA_REVIEW;
                        }
                        else if ( environment == SdkEnvironment.ENV_SA )
                        {
                            r = HOST_APPDATA_SA;
                        }
                        else if ( environment == SdkEnvironment.ENV_EA )
                        {
                            r = HOST_APPDATA_EA;
                        }
                        else if ( environment == SdkEnvironment.ENV_PRO )
                        {
                            if ( TextUtils.isEmpty( domain ) )
                            {
                                r = HOST_APPDATA_PRO;
                            }
                            else
                            {
                                // Example: with domain X, the {0} in the appdata template becomes
                                // X; an empty domain keeps the fixed production host above.
                                r = String.Format( HOST_APPDATA_URL, domain );
                            }

                        }
                        else
                        {
                            r = HOST_APPDATA_PRO;
                        }
                        break;
                    }

                // This branch has no ENV_SA or ENV_EA case, so those environments land on the
                // production pay host.
                case Cmd.FREE:
                    {
                        if ( environment == SdkEnvironment.ENV_DEBUG )
                        {
                            r = HOST_PAY_DEBUG;
                        }
                        else if ( environment == SdkEnvironment.ENV_DORRIREX )
                        {
                            r = HOST_PAY_DORRIREX;
                        }
                        else if ( environment == SdkEnvironment.ENV_REVIEW )
                        {
                            r = HOST_PAY_REVIEW;
                        }
                        else if ( environment == SdkEnvironment.ENV_ALVITIA )
                        {
                            r = HOST_PAY_ALVITIA;
                        }
                        else if ( environment == SdkEnvironment.ENV_PRO )
                        {
                            if ( TextUtils.isEmpty( domain ) )
                            {
                                r = HOST_PAY_PRO;
                            }
                            else
                            {
                                r = String.Format( HOST_PAY_URL, domain );
                            }
                        }
                        else
                        {
                            r = HOST_PAY_PRO;
                        }
                        break;
                    }

                // As in the pay branch, ENV_SA and ENV_EA fall through to the production order
                // host.
                case Cmd.ORDER:
                    {
                        if ( environment == SdkEnvironment.ENV_DEBUG )
                        {
                            r = HOST_ORDER_DEBUG;
                        }
                        else if ( environment == SdkEnvironment.ENV_DORRIREX )
                        {
                            r = HOST_ORDER_DORRIREX;

                        }
                        else if ( environment == SdkEnvironment.ENV_REVIEW )
                        {
                            r = HOST_ORDER_REVIEW;
                        }
                        else if ( environment == SdkEnvironment.ENV_ALVITIA )
                        {
                            r = HOST_ORDER_ALVITIA;
                        }
                        else if ( environment == SdkEnvironment.ENV_PRO )
                        {
                            if ( TextUtils.isEmpty( domain ) )
                            {
                                r = HOST_ORDER_PRO;
                            }
                            else
                            {
                                r = String.Format( HOST_ORDER_URL, domain );
                            }
                        }
                        else
                        {
                            r = HOST_ORDER_PRO;
                        }
                        break;
                    }

                // Every other command goes to the SDK API host. Environments 1, 2 and any unlisted
                // value fall into the final else and use the production SDK API host.
                default:
                    {
                        if ( environment == SdkEnvironment.ENV_DEBUG )
                        {
                            r = HOST_DEBUG;
                        }
                        else if ( environment == SdkEnvironment.ENV_PRO )
                        {
                            if ( TextUtils.isEmpty( domain ) )
                            {
                                r = HOST_PRO;
                            }
                            else
                            {
                                r = String.Format( HOST_LOGIN_URL, domain );
                            }
                        }
                        else if ( environment == SdkEnvironment.ENV_DORRIREX )
                        {
                            r = HOST_DORRIREX;
                        }
                        else if ( environment == SdkEnvironment.ENV_REVIEW )
                        {
                            r = HOST_REVIEW;
                        }
                        else if ( environment == SdkEnvironment.ENV_ALVITIA )
                        {
                            r = HOST_ALVITIA;
                        }
                        else
                        {
                            r = HOST_PRO;
                        }
                        break;
                    }
            }
            // Every branch of the switch ends in an else that assigns r, so the result is never
            // null.
            return r;
        }

        /// <summary>
        /// Paths are relative to the host getHost picks. LOG_START, LOG_LOGIN, FREE and ORDER are
        /// the only ones routed away from the SDK API host.
        /// </summary>
        public static class Cmd
        {

            public const String GET_APPSETTING = "appsetting";
            public const String GUEST_LOGIN = "accounts/action/login/visitor";
            public const String ACCOUNT_LOGIN = "accounts/action/login/account";
            public const String PHONE_LOGIN = "accounts/action/login/mobile";
            public const String ACCOUNT_REGISTER = "accounts/action/register/account";
            public const String REQUEST_CAPTCHA = "captchas/action/send";
            public const String BINDING_CHECK = "profile/bind/check";
            public const String PHONE_QUICKLY_LOGIN = "accounts/action/login/quickly";
            public const String REAL_NAME = "profile/bind/realname";
            public const String FIND_PWD = "profile/find/pwd";
            public const String CHANGE_PWD = "profile/change/pwd";
            public const String BIND_MOBILE = "profile/bind/mobile";
            public const String LOG_START = "AppLog/AddAppStartLog";
            public const String LOG_LOGIN = "AppLog/AddAppLoginLog";
            public const String BIND_PWD = "profile/bind/pwd";
            public const String BIND_CAPTCHA = "profile/bind/captcha";
            public const String CHECK_CAPTCHAS = "captchas/action/check";
            public const String SEND_CAPTCHA = "captchas/action/send/account";
            public const String SEND_CAPTCHA_OLD = "captchas/action/send/pwd";
            public const String CHECK_MOBILE = "accounts/action/mobile/validate";
            public const String REFRESH_TAKENS = "tokens/action/refresh";
            public const String ACCOUNT_EXIST = "accounts/action/exist";

            /// <summary>
            /// The empty path makes makeUrl return the pay host unchanged, which is why pay hosts
            /// carry no trailing slash.
            /// </summary>
            public const String FREE = "";
            public const String ORDER = "MOrderAdd";
            public const String USERINFO = "profile/detail";
            public const String SET_ACCOUNT = "profile/bind/mobile/account/set";

            public const String PREVENT_ADDICTION = "profile/prevent/addiction";
        }



    }
}
