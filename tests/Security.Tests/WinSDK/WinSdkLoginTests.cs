/*
 * Drives the SDK end to end as a game and a user would. Each test builds an SdkHost, calls
 * Q1PlatformSDK on its UI thread, finds the SDK's dialogs by type, and types into and clicks their
 * private fields by reflection. Results are checked in three places: the callback strings in
 * host.Calls (such as "login:0"), what the SDK keeps in UserManager, AccountManager and Q1SpUtils,
 * and the request log the stub server returns from _stub/recorded. The post helper sends requests
 * straight to the server, without the SDK, to set up accounts or act for a logged-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WinSDK.Client;
using WinSDK.Client.SDKUI.BindUI;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Client.SDKUI.LoginUI;
using WinSDK.Client.SDKUI.PrivacyPolicyUI;
using WinSDK.Client.SDKUI.RegisterUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using Xunit;

namespace Security.Tests.WinSDK
{
    /// <summary>
    /// Login, register, auto-login, switch account and logout through Q1PlatformSDK and the SDK's
    /// dialogs against the stand-in server: the tests type into the fields and click as a user.
    /// </summary>
    public class WinSdkLoginTests
    {
        /// <summary>
        /// The privacy dialog is awaited by type; if it never shows, Form returns null and Click
        /// fails on it. The agree:True callback confirms the SDK accepted the click.
        /// </summary>
        private static void initAndAgree(SdkHost host)
        {
            host.Init();
            host.Click(host.Form<PrivacyPolicyDialog>(), "btn_aggree");
            Assert.True(host.HasCall("agree:True"));
        }

        /// <summary>
        /// Puts the caret in the text box of a field (a click on it), on the UI thread.
        /// </summary>
        private static void focus(SdkHost host, Control owner, string field)
        {
            // Focus goes to the first TextBox inside the UCTextWithHLine, as a click would. The
            // tests move focus this way so that the SDK reacts when focus enters or leaves a
            // field.
            host.Ui(() => SdkHost.Field<UCTextWithHLine>(owner, field).Controls.OfType<TextBox>().First().Focus());
        }

        private static int count(SdkHost host, string call)
        {
            // Uses the same lock as SdkHost.add, because callbacks are recorded from the UI thread
            // while the test thread counts them.
            lock (host.Calls) return host.Calls.Count(c => c == call);
        }

        /// <summary>
        /// Goes to the server's api/sdk/v2 path directly, not through the SDK. A token adds a
        /// Bearer Authorization header, and the method can be changed, for example to PATCH.
        /// </summary>
        private static string post(SdkHost host, string cmd, string json, string method = "POST", string token = null)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                if (token != null) client.Headers["Authorization"] = "Bearer " + token;
                return client.UploadString(host.Server.Url + "api/sdk/v2/" + cmd, method, json);
            }
        }

        /// <summary>
        /// Passwords and real-name fields are posted as Base64 of their UTF-8 bytes; for example,
        /// "secret1" becomes "c2VjcmV0MQ==".
        /// </summary>
        private static string b64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// login() with no saved session, then the guest button of the phone tab.
        /// </summary>
        private static void loginAsGuest(SdkHost host)
        {
            host.Ui(() => Q1PlatformSDK.login());
            var dialog = host.Form<AccountLoginWayDialog>();
            // Focuses the dialog's phone entry before the panel's button is clicked, the way a
            // user would reach that tab.
            focus(host, dialog, "ucTextWithHLine_PhoneLogin");
            host.Click(SdkHost.Field<UCPhoneLogin>(dialog, "phoneLogin"), "btn_OneKeyLogin");
            // login:0 is the success result; account and phone login report the same code further
            // down.
            Assert.True(host.HasCall("login:0"));
        }

        /// <summary>
        /// Exit and init again: a new start of the game with what the last one saved.
        /// </summary>
        private static void restart(SdkHost host)
        {
            // The work directory and the stub server are kept, so the next Init sees what the last
            // session saved.
            host.Ui(() => Q1PlatformSDK.Exit());
            host.Init();
        }

        [Fact]
        public void AccountLogin_WrongPasswordThenRightOne_ReachesTheGameAndIsRemembered()
        {
            using (var host = new SdkHost())
            {
                // Seeds player01 with password secret1 on the server before the SDK starts.
                post(host, "accounts/action/register/account", "{\"account\":\"player01\",\"password\":\"" + b64("secret1") + "\",\"isbind\":false}");
                initAndAgree(host);
                host.Ui(() => Q1PlatformSDK.login());
                var dialog = host.Form<AccountLoginWayDialog>();
                var panel = SdkHost.Field<UCAccountLogin>(dialog, "accountLogin");
                focus(host, panel, "tbx_Account");
                host.Type(panel, "tbx_Account", "player01");
                focus(host, panel, "tbx_Password");
                // Moving focus from the account field to the password field is followed by an
                // accounts/action/exist request, and the test waits for it before typing the
                // password.
                Assert.True(SdkHost.Until(() => host.Server.Get("_stub/recorded").Contains("accounts/action/exist")));
                host.Type(panel, "tbx_Password", "wrong11");
                host.Click(panel, "btn_login");
                // A wrong password reaches the game as result 1001, and the dialog shows a prompt
                // in a label.
                Assert.True(host.HasCall("login:1001"));
                Assert.True(host.Shows("密码错误"));

                host.Type(panel, "tbx_Password", "secret1");
                host.Click(panel, "btn_login");
                Assert.True(host.HasCall("login:0"));
                Assert.True(SdkHost.Until(() => host.Ui(() => dialog.IsDisposed)));
                var user = IOC.GetService<UserManager>().getUserInfo();
                Assert.Equal("player01", user.getUserName());
                Assert.False(user.isVisitor());
                // The session is stored as the access token, and HttpRequestHelper's static
                // mHeaders carries it as the Bearer header for later requests.
                Assert.Equal(user.getSession(), Q1SpUtils.getAccessToken());
                Assert.Equal("Bearer " + user.getSession(), ((Dictionary<string, object>)typeof(HttpRequestHelper).GetField("mHeaders", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))["Authorization"]);
                // Account login is saved as login type 2; phone login is saved as 1, as the phone
                // test checks.
                Assert.Equal(2, Q1SpUtils.getLoginType());
                Assert.True(SdkHost.Until(() => host.Server.Get("_stub/recorded").Contains("request_account_login_suc")));

                // Next time the account field offers the account and its password.
                host.Ui(() => Q1PlatformSDK.logout());
                // After logout, a new login reopens the dialog with the remembered account and
                // password filled in, and mAccounts holds that one account once.
                host.Ui(() => Q1PlatformSDK.login());
                panel = SdkHost.Field<UCAccountLogin>(host.Form<AccountLoginWayDialog>(), "accountLogin");
                var account = SdkHost.Field<UCTextWithHLine>(panel, "tbx_Account");
                Assert.Equal("player01", host.Ui(() => account.InputText));
                Assert.Equal("secret1", host.Ui(() => SdkHost.Field<UCTextWithHLine>(panel, "tbx_Password").InputText));
                Assert.Equal(new[] { "player01" }, SdkHost.Field<List<string>>(account, "mAccounts"));
            }
        }

        [Fact]
        public void AccountLogin_EmptyOrMalformedFields_AreRefusedBeforeAnyRequest()
        {
            using (var host = new SdkHost())
            {
                initAndAgree(host);
                host.Ui(() => Q1PlatformSDK.login());
                var panel = SdkHost.Field<UCAccountLogin>(host.Form<AccountLoginWayDialog>(), "accountLogin");
                // Each click shows only the first check that fails, in order: empty name, empty
                // password, then the password's format ("12 45" has a space).
                host.Click(panel, "btn_login");
                Assert.True(host.Shows("用户名不能为空！"));
                host.Type(panel, "tbx_Account", "player01");
                host.Click(panel, "btn_login");
                Assert.True(host.Shows("密码不能为空！"));
                host.Type(panel, "tbx_Password", "12 45");
                host.Click(panel, "btn_login");
                Assert.True(host.Shows("密码格式不正确！"));

                // None of the three refusals reached the server or produced a login callback.
                Assert.DoesNotContain("accounts/action/login", host.Server.Get("_stub/recorded"));
                Assert.DoesNotContain(host.Calls, c => c.StartsWith("login:"));
            }
        }

        [Fact]
        public void NameAndPasswordRules()
        {
            // Names: "abc12" (5 characters) is too short, 20 characters pass and 21 do not; an
            // underscore is allowed, while a hyphen and CJK characters are not.
            Assert.True(MatcherUtils.matchUserName("player_01"));
            Assert.True(MatcherUtils.matchUserName(new string('a', 20)));
            Assert.False(MatcherUtils.matchUserName("abc12"));
            Assert.False(MatcherUtils.matchUserName(new string('a', 21)));
            Assert.False(MatcherUtils.matchUserName("player-01"));
            Assert.False(MatcherUtils.matchUserName("玩家玩家玩家"));

            // Passwords: "Se#ret1" passes with its symbol; 5 digits, 21 digits, a space and CJK
            // characters each fail.
            Assert.True(StringUtil.checkPwd("Se#ret1"));
            Assert.False(StringUtil.checkPwd("12345"));
            Assert.False(StringUtil.checkPwd(new string('1', 21)));
            Assert.False(StringUtil.checkPwd("secret 1"));
            Assert.False(StringUtil.checkPwd("密码密码密码"));
        }

        [Fact]
        public void PhoneLogin_CodeCountdownThenLogin()
        {
            using (var host = new SdkHost())
            {
                initAndAgree(host);
                host.Ui(() => Q1PlatformSDK.login());
                var dialog = host.Form<AccountLoginWayDialog>();
                focus(host, dialog, "ucTextWithHLine_PhoneLogin");
                var panel = SdkHost.Field<UCPhoneLogin>(dialog, "phoneLogin");
                host.Type(panel, "tbx_Phone", "13800138000");
                host.Click(panel, "btn_CodeIdentifying");
                var button = SdkHost.Field<Button>(panel, "btn_CodeIdentifying");
                // While the countdown runs, the code button is disabled and its text changes.
                Assert.False(host.Ui(() => button.Enabled));
                Assert.True(SdkHost.Until(() => host.Ui(() => button.Text.StartsWith("重新获取("))));
                string code = null;
                // The code is read from the request log: the first run of digits after "msg" that
                // follows request_phone_captcha_suc. For example,
                // ...request_phone_captcha_suc..."msg":"4821" gives "4821". A failed match yields
                // "", so the loop keeps polling.
                Assert.True(SdkHost.Until(() => (code = Regex.Match(host.Server.Get("_stub/recorded"), "request_phone_captcha_suc.*?msg\\W+(\\d+)").Groups[1].Value) != ""));

                host.Type(panel, "tbx_Captcha", code);
                host.Click(panel, "btn_login");
                Assert.True(host.HasCall("login:0"));
                Assert.Equal("13800138000", IOC.GetService<UserManager>().getUserInfo().getMobileNumber());
                Assert.Equal("13800138000", Q1SpUtils.getSavePhone());
                Assert.Equal(1, Q1SpUtils.getLoginType());
            }
        }

        [Fact]
        public void GuestLogin_IsAVisitorAndGetsTheVisitorHint()
        {
            using (var host = new SdkHost())
            {
                initAndAgree(host);
                loginAsGuest(host);
                Assert.True(IOC.GetService<UserManager>().getUserInfo().isVisitor());
                // A guest login is flagged as a visitor, and the SDK also opens its visitor hint
                // dialog.
                Assert.NotNull(host.Form<VisitorLoginHintDialog>());
            }
        }

        [Fact]
        public void Login_WithThePrivacyPolicyOff_IsNotHeldBack()
        {
            using (var host = new SdkHost())
            {
                // The server is switched before Init, so agree:True must arrive without any click
                // on a privacy dialog.
                host.Server.Set("{\"config\":{\"isPrivacyPolicy\":0}}");
                host.Init();
                Assert.True(host.HasCall("agree:True"));
                loginAsGuest(host);
            }
        }

        [Fact]
        public void AutoLogin_RefreshesTheSavedSessionWithoutTheDialog()
        {
            using (var host = new SdkHost())
            {
                initAndAgree(host);
                loginAsGuest(host);
                string userId = IOC.GetService<UserManager>().getUserInfo().getUserId();
                restart(host);
                host.Ui(() => Q1PlatformSDK.login());
                // The first login:0 came from the guest login. The second comes from login()
                // reusing the saved session through tokens/action/refresh, with the same user and
                // no login dialog.
                Assert.True(SdkHost.Until(() => count(host, "login:0") == 2));
                Assert.Contains("tokens/action/refresh", host.Server.Get("_stub/recorded"));
                Assert.Equal(userId, IOC.GetService<UserManager>().getUserInfo().getUserId());
                Assert.False(host.Ui(() => Application.OpenForms.OfType<AccountLoginWayDialog>().Any()));
            }
        }

        [Fact]
        public void AutoLogin_WithAnExpiredRefreshToken_OpensTheDialog()
        {
            using (var host = new SdkHost())
            {
                initAndAgree(host);
                // Set after init but before the guest login, so both tokens the server issues are
                // already expired when the game restarts.
                host.Server.Set("{\"access_ttl\":-60,\"refresh_ttl\":-60}");
                loginAsGuest(host);
                restart(host);
                host.Ui(() => Q1PlatformSDK.login());
                Assert.NotNull(host.Form<AccountLoginWayDialog>());
                // Only the guest login's callback exists, so the expired session gave no second
                // login:0.
                Assert.Equal(1, count(host, "login:0"));
            }
        }

        [Fact]
        public void Register_ExistingNameRefusedNewOneRegisteredAndLoggedIn()
        {
            using (var host = new SdkHost())
            {
                post(host, "accounts/action/register/account", "{\"account\":\"player01\",\"password\":\"" + b64("secret1") + "\",\"isbind\":false}");
                initAndAgree(host);
                host.Ui(() => Q1PlatformSDK.login());
                host.Click(SdkHost.Field<UCAccountLogin>(host.Form<AccountLoginWayDialog>(), "accountLogin"), "btn_register");
                var dialog = host.Form<AccountRegisterDialog>();
                focus(host, dialog, "tbx_AccountRegister");
                host.Type(dialog, "tbx_AccountRegister", "player01");
                focus(host, dialog, "tbx_Password");
                // Leaving the name field with a taken name shows a hint, but registering is still
                // possible and fails with result 1003 and a second message.
                Assert.True(host.Shows("账户名已存在！"));
                host.Type(dialog, "tbx_Password", "secret2");
                // Ticks the dialog's privacy policy box on the UI thread before registering.
                host.Ui(() => SdkHost.Field<CheckBox>(dialog, "cbc_PrivacyPolicy").Checked = true);
                host.Click(dialog, "btn_Register");
                Assert.True(host.HasCall("login:1003"));
                Assert.True(host.Shows("账号已存在"));

                host.Type(dialog, "tbx_AccountRegister", "player02");
                host.Click(dialog, "btn_Register");
                Assert.True(host.HasCall("login:0"));
                Assert.True(SdkHost.Until(() => host.Ui(() => dialog.IsDisposed)));
                Assert.Equal("player02", IOC.GetService<UserManager>().getUserInfo().getUserName());
                // A successful registration logs the new account in and stores its password in
                // AccountManager.
                Assert.Equal("secret2", IOC.GetService<AccountManager>().GetAccount("player02").getPassword());

                // register() opens the registration dialog directly, without going through the
                // login dialog.
                host.Ui(() => Q1PlatformSDK.register());
                Assert.NotNull(host.Form<AccountRegisterDialog>());
            }
        }

        private class StateCallback : LoginStateCallback
        {
            public List<int> Codes = new List<int>();
            public void loginStateChanged(int code) { Codes.Add(code); }
        }

        [Fact]
        public void LogoutAndSwitchAccount_EndTheSession()
        {
            using (var host = new SdkHost())
            {
                initAndAgree(host);
                loginAsGuest(host);
                var state = new StateCallback();
                // Registered after the login, so the only change it can record is the one logout
                // causes.
                IOC.GetService<UserManager>().registerLoginCallback(state);
                host.Ui(() => Q1PlatformSDK.logout());
                // Logout sends an onlineTime request, clears the user, and leaves both saved
                // tokens as empty strings.
                Assert.True(SdkHost.Until(() => host.Server.Get("_stub/recorded").Contains("onlineTime")));
                Assert.Null(IOC.GetService<UserManager>().getUserInfo());
                Assert.Equal("", Q1SpUtils.getAccessToken());
                Assert.Equal("", Q1SpUtils.getRefreshToken());
                Assert.Equal(new[] { CommResultCode.RESULT_NO_LOGIN }, state.Codes);

                // switchAccount reopens the login dialog.
                host.Ui(() => Q1PlatformSDK.switchAccount());
                Assert.NotNull(host.Form<AccountLoginWayDialog>());
            }
        }

        [Fact]
        public void IdAuth_AnswersFromTheLoggedInUser()
        {
            using (var host = new SdkHost())
            {
                // The result is -1 before init and login, and 0 for a guest without real-name
                // data. After the real name is bound with the user's token, a restart and
                // auto-login make it 2.
                Assert.Equal(-1, Q1PlatformSDK.getIdAuth());
                initAndAgree(host);
                loginAsGuest(host);
                Assert.Equal(0, Q1PlatformSDK.getIdAuth());
                post(host, "profile/bind/realname", "{\"realname\":\"" + b64("张三") + "\",\"identitynumber\":\"" + b64("11010119900307123X") + "\"}", "PATCH", Q1SpUtils.getAccessToken());
                restart(host);
                host.Ui(() => Q1PlatformSDK.login());
                Assert.True(SdkHost.Until(() => count(host, "login:0") == 2));
                Assert.Equal(2, Q1PlatformSDK.getIdAuth());
            }
        }
    }
}
