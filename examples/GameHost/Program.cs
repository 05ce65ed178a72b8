using System;
using System.Windows.Forms;
using WinSDK.Client;
using WinSDK.Common.Def.Params;

namespace GameHost
{
    /// <summary>
    /// What a game does with the SDK: gives it its settings and callback, starts it, makes the SDK
    /// call named by the first argument and runs its window until it is closed.
    /// </summary>
    public static class Program
    {
        private class Callback : Q1Callback
        {
            /// <summary>
            /// What the game does once its user is logged in (once: a later login, such as a
            /// refreshed session, is only printed).
            /// </summary>
            public Action<UserInfo> loggedIn;

            public void onLoginCallback(LoginResult result)
            {
                print("onLoginCallback", result.getResult() + " " + result.getMessage() + " " + result.getUserInfo());
                Action<UserInfo> then = loggedIn;
                if (result.getResult() == 0 && then != null)
                {
                    loggedIn = null;
                    then(result.getUserInfo());
                }
            }
            public void onAuthCallback(AuthResult authResult) { print("onAuthCallback", authResult.getResult() + " " + authResult.getMessage() + " age " + authResult.getAge()); }
            public void onBindingCallback(BindingResult bindingResult) { print("onBindingCallback", bindingResult.getResult() + " " + bindingResult.getMessage()); }
            public void onAgreePriCallback(bool isAgree) { print("onAgreePriCallback", isAgree); }
            public void onPayCallback(bool isSuccess) { print("onPayCallback", isSuccess); }

            private static void print(string name, object value)
            {
                Console.WriteLine(name + ": " + value);
            }
        }

        [STAThread]
        public static int Main(string[] args)
        {
            string call = args.Length > 0 ? args[0] : "login";
            Application.EnableVisualStyles();

            Form window = new Form() { Text = "GameHost: " + call, Width = 480, Height = 320 };
            window.FormClosed += (s, e) => Q1PlatformSDK.Exit();
            // Makes the window handle, so the SDK's windows have a message loop on this thread.
            IntPtr handle = window.Handle;

            Callback callback = new Callback();
            SdkConfig config = new SdkConfig();
            config.setLoginUI(true);
            config.setEnvironment(4);
            config.setCallback(callback);
            Q1PlatformSDK.init(config);
            Console.WriteLine("init: " + Q1PlatformSDK.isInit());
            if (!Q1PlatformSDK.isInit())
            {
                return 1;
            }

            switch (call)
            {
                case "login": Q1PlatformSDK.login(); break;
                case "register": Q1PlatformSDK.register(); break;
                case "switchAccount": Q1PlatformSDK.switchAccount(); break;
                case "logout": Q1PlatformSDK.logout(); break;
                case "authentication": afterLogin(callback, window, user => Q1PlatformSDK.authentication()); break;
                case "getIdAuth": afterLogin(callback, window, user => Console.WriteLine("getIdAuth: " + Q1PlatformSDK.getIdAuth())); break;
                case "RetrievePassWord": Q1PlatformSDK.RetrievePassWord(); break;
                case "BindingPhone": afterLogin(callback, window, user => Q1PlatformSDK.BindingPhone()); break;
                case "bindOldAccount":
                    // No Q1PlatformSDK call opens the binding of an old account to a guest: the
                    // game asks the SDK's view manager for it.
                    afterLogin(callback, window, user => IOC.GetService<ViewManager>().showBindAccount());
                    break;
                case "ShowFloatBall": Q1PlatformSDK.ShowFloatBall(); break;
                case "pay":
                    afterLogin(callback, window, user =>
                    {
                        PayParams pay = new PayParams()
                        {
                            orderNo = "GH" + DateTime.Now.ToString("yyyyMMddHHmmss"),
                            orderItem = "60gems",
                            orderSign = "",
                            currencyType = "CNY",
                            developerPayload = "",
                            money = "6",
                            userId = user.getUserId(),
                            roleId = "1",
                            serverId = 1,
                        };
                        Q1PlatformSDK.pay(pay);
                    });
                    break;
                case "openLink": Q1PlatformSDK.openLink(args.Length > 1 ? args[1] : "http://www.example.com/"); break;
                case "showPrivacyPolicyView": Q1PlatformSDK.showPrivacyPolicyView(); break;
                case "trackEvent": Q1PlatformSDK.trackEvent("gamehost_event", "{\"level\":1}"); break;
                case "track": track(); break;
                case "Exit":
                    Q1PlatformSDK.Exit();
                    Console.WriteLine("init after Exit: " + Q1PlatformSDK.isInit());
                    return 0;
                default:
                    Console.WriteLine("unknown call: " + call);
                    return 2;
            }

            Application.Run(window);
            return 0;
        }

        /// <summary>
        /// What a game does for its logged-in user: log in (a saved session logs in without the
        /// dialog), then make the call on the UI thread.
        /// </summary>
        private static void afterLogin(Callback callback, Form window, Action<UserInfo> call)
        {
            callback.loggedIn = user => window.BeginInvoke((Action)(() => call(user)));
            Q1PlatformSDK.login();
        }

        /// <summary>
        /// A game's tracking calls from its update to a role's logout, and one log for the
        /// third-party channels that SdkConfig.xml turns on.
        /// </summary>
        private static void track()
        {
            Q1PlatformSDK.setUserId("gamehost-user");
            Q1PlatformSDK.trackUpdateBegin("version=1.0.1");
            Q1PlatformSDK.trackUpdateEnd("version=1.0.1");
            Q1PlatformSDK.trackSelectServer(role());
            Q1PlatformSDK.trackCreateRole(role());
            Q1PlatformSDK.trackRoleLogin(role());
            Q1PlatformSDK.trackLevelUp(role());
            Q1PlatformSDK.trackEvent("gamehost_event", "{\"level\":2}");
            EventParams log = role();
            log.setThirdPartyChannelextra("{\"1\":{\"scene\":\"town\"},\"2\":{\"scene\":\"town\"},\"3\":{\"event_key\":\"enter_town\"}}");
            Q1PlatformSDK.trackLog(log);
            Q1PlatformSDK.trackRoleLogout(role());
        }

        private static EventParams role()
        {
            return new EventParams.Builder().serverId(1).serverName("s1").userId("gamehost-user").roleId("1").roleName("hero").roleLevel(2).build();
        }
    }
}
