/*
 * Drives the SDK's account flows end to end from xUnit. Each test builds an SdkHost, initialises
 * it and logs in through PayReportTests.login, then types into and clicks the SDK's own dialogs,
 * reaching their controls by field name through SdkHost.Field. Results are read from the host's
 * call log (entries such as "login:0" or "binding:1004"), from visible text through host.Shows,
 * and from UserManager's user info. Captcha codes arrive through the event engine, so a Code sink
 * has to exist before the click that asks for a code. The anti-addiction tests unhook the dialogs'
 * close handler in a finally block before the host is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using calrivio;
using WinSDK.Client;
using WinSDK.Client.Sdk.Callback;
using WinSDK.Client.SDKUI.AuthenticationUI;
using WinSDK.Client.SDKUI.BindUI;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Client.SDKUI.ForgetPasswordUI;
using WinSDK.Client.SDKUI.LoginUI;
using WinSDK.Client.SDKUI.PreventAddictionUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using Xunit;

namespace Security.Tests.WinSDK
{
    /// <summary>
    /// Real-name authentication, password retrieval, phone and account binding, anti-addiction
    /// and token refresh, through Q1PlatformSDK and the SDK's dialogs against the stand-in server.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Instance members of any access, so reflection also finds handlers that are not public.
        /// </summary>
        private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Waits for the page of type T that a dialog puts in its panel.
        /// </summary>
        private static T shownIn<T>(SdkHost host, Control dialog) where T : Control
        {
            // The page is looked for in the dialog's panel_loginType panel, so T must be a page
            // the dialog swaps into that panel.
            var panel = SdkHost.Field<Panel>(dialog, "panel_loginType");
            T found = null;
            // The assignment inside the predicate keeps the latest lookup, so once Until stops
            // waiting, found holds the first control of type T in the panel. The control
            // collection is read through host.Ui, like every other control read in these tests.
            SdkHost.Until(() => (found = host.Ui(() => panel.Controls.OfType<T>().FirstOrDefault())) != null);
            return found;
        }

        /// <summary>
        /// The message of the next success of an event, where the stand-in hands back a captcha
        /// code.
        /// </summary>
        private class Code : IEventExecuteSink
        {
            /// <summary>
            /// Stays null until the subscribed event fires, and Value waits on that.
            /// </summary>
            private string m_code;
            public Code(ushort eventId, byte srcType)
            {
                // The subscription starts here, so a Code must be built before the click that
                // makes the server send a code, or the success event could pass unheard. Every
                // test builds one just before that click.
                IOC.GetService<IEventEngine>().Subscibe(this, eventId, srcType, 1, "test");
            }
            public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
            {
                // Each execution overwrites the stored code, so after several sends Value gives
                // the latest message.
                m_code = ((Response<string>)pContext).getMessage();
            }
            public string Value
            {
                // Blocks in SdkHost.Until until OnExecute has stored a message, then returns it.
                get { SdkHost.Until(() => m_code != null); return m_code; }
            }
        }

        /// <summary>
        /// Collects the result of one HttpRequestHelper call in a single field, whichever way it
        /// ends.
        /// </summary>
        internal class Answer<T> : InnerCallback<T>
        {
            public Response<T> response;
            public void onSuccess(Response<T> data) { response = data; }
            /// <summary>
            /// A failure is turned into a Response that holds the code and message, so callers
            /// check errorCode the same way for both outcomes. A success keeps the server's own
            /// errorCode.
            /// </summary>
            public void onFailure(int errorCode, string msg) { response = new Response<T> { errorCode = errorCode, message = msg }; }
        }

        /// <summary>
        /// Binds a phone to the logged-in account, with the captcha the stand-in hands back.
        /// </summary>
        private static void bindPhone(string phone)
        {
            // response is read as soon as getCaptcha returns, with no wait, so this helper needs
            // the callback to have run by then.
            var sent = new Answer<string>();
            HttpRequestHelper.getCaptcha(phone, 5, sent);
            var bound = new Answer<string>();
            // The captcha is the message of the getCaptcha success, passed straight into the
            // binding call. An errorCode of 0 from that call means the phone was bound.
            HttpRequestHelper.bingMobile(phone, sent.response.message, true, bound);
            Assert.Equal(0, bound.response.errorCode);
        }

        /// <summary>
        /// An 18-digit ID number of the given birth date, with its check digit.
        /// </summary>
        internal static string idNumber(DateTime birth)
        {
            // Seventeen digits: a fixed six-digit prefix, the birth date as yyyyMMdd, and the
            // fixed sequence digits 123.
            string body = "110105" + birth.ToString("yyyyMMdd") + "123";
            int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            int sum = 0;
            // Weighted sum of the 17 digits. Subtracting '0' from each character gives its digit
            // value.
            for (int i = 0; i < 17; i++) sum += (body[i] - '0') * weights[i];
            // The sum modulo 11 indexes the check-character table, so remainder 0 gives '1' and
            // remainder 2 gives 'X'. For example, the body 11010519491231002 sums to 167. Since
            // 167 % 11 = 2, its check character is 'X', and IdNumberNameAndAgeRules accepts that
            // number.
            return body + "10X98765432"[sum % 11];
        }

        /// <summary>
        /// Removes the anti-addiction dialogs' exit of the process, so that closing them at the
        /// end of a test leaves the test host running.
        /// </summary>
        private static void keepProcess(SdkHost host)
        {
            host.Ui(() =>
            {
                // Every open anti-addiction dialog is handled, since a test can leave more than
                // one open.
                foreach (var dialog in Application.OpenForms.OfType<PreventAddictionDialog>())
                {
                    var exit = typeof(PreventAddictionDialog).GetMethod("PreventAddictionDialog_FormClosed", ANY);
                    // Delegate equality compares target and method, so a delegate built here for
                    // this dialog and this handler matches the subscribed one, and -= removes it.
                    // A dialog without that subscription is left as it was.
                    dialog.FormClosed -= (FormClosedEventHandler)Delegate.CreateDelegate(typeof(FormClosedEventHandler), dialog, exit);
                }
            });
        }

        [Fact]
        public void Authentication_RefusalReachesTheGameAndSuccessRefreshesTheUser()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                PayReportTests.login(host, "realname01");
                // Before verification getIdAuth is 0. After success the test waits for it to
                // become 1.
                Assert.Equal(0, Q1PlatformSDK.getIdAuth());
                host.Ui(Q1PlatformSDK.authentication);
                // The panel is taken once and reused for all three attempts, so the dialog has to
                // stay open after each refusal.
                var panel = SdkHost.Field<UCAuthentication>(host.Form<AuthenticationDialog>(), "authentication");

                // Checked here first: an 8-year-old is refused without asking the server.
                host.Type(panel, "tbx_RealName", "张三");
                // The birth date is one day after the date nine years ago. The ninth birthday is
                // therefore tomorrow, and the full age is 8.
                host.Type(panel, "tbx_IDCard", idNumber(DateTime.Today.AddYears(-9).AddDays(1)));
                host.Click(panel, "btn_Authentication");
                Assert.True(host.Shows("未满8周岁"));

                // A 15-digit number passes here; the stand-in refuses it.
                host.Type(panel, "tbx_IDCard", "110105800101001");
                host.Click(panel, "btn_Authentication");
                // The call log records the server's answer code, 1007 for this refusal. The
                // DoesNotContain check makes sure no success came before it.
                Assert.True(host.HasCall("auth:1007"));
                Assert.True(host.Shows("身份信息有误"));
                Assert.DoesNotContain("auth:0", host.Calls);

                // Twelve full years with a valid check digit, which the server accepts.
                host.Type(panel, "tbx_IDCard", idNumber(DateTime.Today.AddYears(-12)));
                host.Click(panel, "btn_Authentication");
                Assert.True(host.HasCall("auth:0"));
                // The panel is disposed when the dialog closes after success.
                Assert.True(SdkHost.Until(() => host.Ui(() => panel.IsDisposed)));
                // The refreshed session says: verified, a minor.
                Assert.True(SdkHost.Until(() => Q1PlatformSDK.getIdAuth() == 1));
            }
        }

        [Fact]
        public void IdNumberNameAndAgeRules()
        {
            // This body's weighted sum is 167, which leaves remainder 2, so the check character is
            // 'X'.
            Assert.True(MatcherUtils.personIdValidation("11010519491231002X"));
            // Lowercase x is accepted as well.
            Assert.True(MatcherUtils.personIdValidation("11010519491231002x"));
            // The same body with a wrong check digit.
            Assert.False(MatcherUtils.personIdValidation("110105194912310021"));
            // A 15-digit number passes without a check digit. Sixteen digits fit neither length.
            Assert.True(MatcherUtils.personIdValidation("110105491231002"));
            Assert.False(MatcherUtils.personIdValidation("1101054912310021"));
            // Only X or x may stand in the check place besides a digit.
            Assert.False(MatcherUtils.personIdValidation("11010519491231002Y"));

            // A name needs at least two characters and may contain the middle-dot separator. Names
            // with digits or Latin letters are refused.
            Assert.True(MatcherUtils.isVaildationName("张三"));
            Assert.True(MatcherUtils.isVaildationName("阿依古丽·买买提"));
            Assert.False(MatcherUtils.isVaildationName("张"));
            Assert.False(MatcherUtils.isVaildationName("张三3"));
            Assert.False(MatcherUtils.isVaildationName("Zhang San"));

            // Full years: the birthday itself counts.
            Assert.Equal(18, StringUtil.getAgeByIdCard(idNumber(DateTime.Today.AddYears(-18))));
            // One day short of the 18th birthday, so the age is still 17.
            Assert.Equal(17, StringUtil.getAgeByIdCard(idNumber(DateTime.Today.AddYears(-18).AddDays(1))));
            // The 15-digit number's two-digit year 80 is read as 1980. Its 1 January birthday has
            // always passed by today, so the age is the current year minus 1980.
            Assert.Equal(DateTime.Today.Year - 1980, StringUtil.getAgeByIdCard("110105800101001"));
            // Born today is allowed and born tomorrow is not. A date that does not exist, 30
            // February, is refused.
            Assert.True(StringUtil.getAgeIsValidation(idNumber(DateTime.Today)));
            Assert.False(StringUtil.getAgeIsValidation(idNumber(DateTime.Today.AddDays(1))));
            Assert.False(StringUtil.getAgeIsValidation("110105202302301234"));
        }

        [Fact]
        public void RetrievePassword_SendsTheCodeToTheSecurePhoneChecksItAndLogsInWithTheNewPassword()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                // nophone01 is registered with no phone, which gives the "no secure phone" refusal
                // below. finder01 then logs in and has a phone bound.
                PayReportTests.login(host, "nophone01");
                PayReportTests.login(host, "finder01");
                bindPhone("13800000001");
                // The retrieval then starts with nobody logged in.
                host.Ui(Q1PlatformSDK.logout);

                host.Ui(Q1PlatformSDK.RetrievePassWord);
                var dialog = host.Form<RetrievePassDialog>();
                var input = SdkHost.Field<UCRetrieveInputAccount>(dialog, "retrieveInputAccount");
                host.Type(input, "tbx_AccountRegister", "nobody01");
                host.Click(input, "btn_Nextstep");
                // The first two attempts stay on the account page: first an unknown account, then
                // one without a secure phone.
                Assert.True(host.Shows("没有此账户"));
                host.Type(input, "tbx_AccountRegister", "nophone01");
                host.Click(input, "btn_Nextstep");
                Assert.True(host.Shows("账号未绑定安全手机"));

                // Subscribed before the Next step that sends the code to finder01's phone.
                var code = new Code(1, (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW);
                host.Type(input, "tbx_AccountRegister", "finder01");
                host.Click(input, "btn_Nextstep");
                // A valid account swaps the captcha page into the dialog's panel.
                var captcha = shownIn<UCRetrievePassCaptcha>(host, dialog);
                host.Type(captcha, "tbx_Captcha", code.Value);
                host.Click(captcha, "btn_Bind");
                var password = shownIn<UCInputNewAccountPassword>(host, dialog);
                host.Type(password, "tbx_Password", "newpass1");
                // Cleared so that the login:0 checked next can only come from setting the new
                // password.
                lock (host.Calls) host.Calls.Clear();
                host.Click(password, "btn_Bind");

                Assert.True(host.HasCall("login:0"));
                // The new password logs the user in as finder01.
                Assert.Equal("finder01", IOC.GetService<UserManager>().getUserInfo().getUserName());
                Assert.True(SdkHost.Until(() => host.Ui(() => dialog.IsDisposed)));

                // "Need help" opens the user centre.
                string opened = host.FakeBrowser();
                host.Ui(Q1PlatformSDK.RetrievePassWord);
                dialog = host.Form<RetrievePassDialog>();
                host.Click(SdkHost.Field<UCRetrieveInputAccount>(dialog, "retrieveInputAccount"), "btn_NeedHelp");
                // The help button swaps in its own page, whose button opens the account centre.
                host.Click(shownIn<UCRetrievePassNeedHelp>(host, dialog), "btn_GotoAccountCenter");
                Assert.True(SdkHost.Until(() => File.Exists(opened)));
                Assert.Equal("http://passport.test.gamevendor.example:800/", File.ReadAllText(opened).Trim());
            }
        }

        [Fact]
        public void BindingPhone_BindsTheLoggedInAccountAndRefusesAPhoneInUse()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                PayReportTests.login(host, "phone01");
                host.Ui(Q1PlatformSDK.BindingPhone);
                var dialog = host.Form<VisitorLoginHintDialog>();
                var panel = SdkHost.Field<UCBindPhone>(dialog, "phoneLogin");
                // Subscribed before the code is requested, as Code requires.
                var code = new Code(2, 9);
                host.Type(panel, "tbx_Phone", "13900000002");
                host.Click(panel, "btn_CodeIdentifying");
                // The button counts down until a new code may be asked for.
                var button = SdkHost.Field<Button>(panel, "btn_CodeIdentifying");
                // Waits for the first countdown text. The button stays disabled while it counts.
                Assert.True(SdkHost.Until(() => host.Ui(() => button.Text.StartsWith("重新获取("))));
                Assert.False(host.Ui(() => button.Enabled));
                host.Type(panel, "tbx_Captcha", code.Value);
                host.Click(panel, "btn_Bind");

                // binding:0 is the server's success. The dialog then closes, and the refreshed
                // user info carries the phone.
                Assert.True(host.HasCall("binding:0"));
                Assert.True(SdkHost.Until(() => host.Ui(() => dialog.IsDisposed)));
                Assert.True(SdkHost.Until(() => IOC.GetService<UserManager>().getUserInfo().getMobileNumber() == "13900000002"));

                // A second account tries the same number with a captcha that was never requested.
                // The server answers 1004 and the dialog shows a prompt to choose an upgrade.
                PayReportTests.login(host, "phone02");
                host.Ui(Q1PlatformSDK.BindingPhone);
                panel = SdkHost.Field<UCBindPhone>(host.Form<VisitorLoginHintDialog>(), "phoneLogin");
                host.Type(panel, "tbx_Phone", "13900000002");
                host.Type(panel, "tbx_Captcha", "000000");
                host.Click(panel, "btn_Bind");
                Assert.True(host.HasCall("binding:1004"));
                Assert.True(host.Shows("请选择个性升级"));
            }
        }

        [Fact]
        public void VisitorUpgrade_RegistersAnAccountForTheVisitor()
        {
            using (var host = new SdkHost())
            {
                // With account login alone in the appsetting the binding dialog opens on its account tab.
                host.Server.Set("{\"config\":{\"loginLogic\":[2]}}");
                host.Init();
                PayReportTests.login(host, null);
                // The visitor's user id, compared after the upgrade.
                string visitor = IOC.GetService<UserManager>().getUserInfo().getUserId();
                // A visitor's login shows the binding dialog; its account tab upgrades the visitor.
                var dialog = host.Form<VisitorLoginHintDialog>();
                // The dialog opened by the guest login. With account login alone configured, its
                // account page is already in the panel.
                var panel = shownIn<UCBindAccount>(host, dialog);
                host.Type(panel, "tbx_AccountRegister", "upgrade01");
                host.Type(panel, "tbx_Password", "secret1");
                // Cleared so that login:0 can only come from the register click.
                lock (host.Calls) host.Calls.Clear();
                host.Click(panel, "btn_Register");

                Assert.True(host.HasCall("login:0"));
                Assert.True(SdkHost.Until(() => host.Ui(() => dialog.IsDisposed)));
                UserInfo user = IOC.GetService<UserManager>().getUserInfo();
                // The upgrade keeps the visitor's user id, takes the new name, and the user is no
                // longer a visitor.
                Assert.Equal(visitor, user.getUserId());
                Assert.Equal("upgrade01", user.getUserName());
                Assert.False(user.isVisitor());
            }
        }

        [Fact]
        public void BindOldAccount_ByTheCodeSentToItsPhoneOrByItsPassword()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                // Four accounts: oldacct01 and oldacct03 get phones, while oldacct02 and oldacct04
                // have none. The ids of 01 and 02 are the ones expected after each binding.
                string withPhone = PayReportTests.login(host, "oldacct01");
                bindPhone("13700000003");
                string withoutPhone = PayReportTests.login(host, "oldacct02");
                PayReportTests.login(host, "oldacct03");
                bindPhone("13700000004");
                PayReportTests.login(host, "oldacct04");

                // A guest login makes the current user the visitor whose binding dialog opens
                // next.
                PayReportTests.login(host, null);
                host.Ui(() => IOC.GetService<ViewManager>().showBindAccount());
                var dialog = host.Form<VisitorLoginBindOldAccountDialog>();
                // The user goes back from the code page of one account and asks for another's.
                host.Type(SdkHost.Field<UCBindOldAccount>(dialog, "uCBindOld"), "tbx_AccountRegister", "oldacct03");
                host.Click(SdkHost.Field<UCBindOldAccount>(dialog, "uCBindOld"), "btn_Nextstep");
                // btn_NextTime on the code page goes back to the account page, which the next line
                // waits for.
                host.Click(shownIn<UCBindOldAccountCaptcha>(host, dialog), "btn_NextTime");
                // Built after going back, so the code it waits for is the one sent for oldacct01
                // rather than oldacct03's.
                var code = new Code(5, 1);
                host.Type(shownIn<UCBindOldAccount>(host, dialog), "tbx_AccountRegister", "oldacct01");
                host.Click(SdkHost.Field<UCBindOldAccount>(dialog, "uCBindOld"), "btn_Nextstep");
                var captcha = shownIn<UCBindOldAccountCaptcha>(host, dialog);
                host.Type(captcha, "tbx_Captcha", code.Value);
                host.Click(captcha, "btn_Bind");
                Assert.True(host.HasCall("binding:0"));
                Assert.True(SdkHost.Until(() => host.Ui(() => dialog.IsDisposed)));
                // Binding logs the visitor into the old account, so the current user id becomes
                // oldacct01's.
                Assert.True(SdkHost.Until(() => IOC.GetService<UserManager>().getUserInfo().getUserId() == withPhone));

                // The stand-in answers "account exists" for an account without a phone: the
                // password page.
                PayReportTests.login(host, null);
                host.Ui(() => IOC.GetService<ViewManager>().showBindAccount());
                dialog = host.Form<VisitorLoginBindOldAccountDialog>();
                host.Type(SdkHost.Field<UCBindOldAccount>(dialog, "uCBindOld"), "tbx_AccountRegister", "oldacct04");
                host.Click(SdkHost.Field<UCBindOldAccount>(dialog, "uCBindOld"), "btn_Nextstep");
                host.Click(shownIn<UCBindOldAccountPassword>(host, dialog), "btn_NextTime");
                // After backing out of oldacct04's password page, oldacct02 is entered instead.
                host.Type(shownIn<UCBindOldAccount>(host, dialog), "tbx_AccountRegister", "oldacct02");
                host.Click(SdkHost.Field<UCBindOldAccount>(dialog, "uCBindOld"), "btn_Nextstep");
                var password = shownIn<UCBindOldAccountPassword>(host, dialog);
                // secret1 is the password PayReportTests.login registers every account with.
                host.Type(password, "tbx_Password", "secret1");
                // Cleared so that binding:0 can only come from this password binding.
                lock (host.Calls) host.Calls.Clear();
                host.Click(password, "btn_Bind");
                Assert.True(host.HasCall("binding:0"));
                Assert.True(SdkHost.Until(() => IOC.GetService<UserManager>().getUserInfo().getUserId() == withoutPhone));
            }
        }

        [Fact]
        public void AntiAddiction_TimeUsedUpAfterLogin_StopsThePollingAndShowsTheEndDialog()
        {
            using (var host = new SdkHost())
            {
                try
                {
                    host.Init();
                    // The answer is set before login, so the first anti-addiction poll after login
                    // already gets 1080 with this message.
                    host.Server.Set("{\"addiction\":{\"errorCode\":1080,\"message\":\"今日游戏时间已用完\"}}");
                    PayReportTests.login(host, "player01");

                    var dialog = host.Form<PreventAddictionDialog>();
                    Assert.NotNull(dialog);
                    // The end dialog shows the server's message.
                    Assert.Equal("今日游戏时间已用完", host.Ui(() => SdkHost.Field<Label>(dialog, "label_content").Text));
                    // The polling timer is read from UserManager's field. Its stateTimer becomes
                    // null once the polling has stopped.
                    var timer = SdkHost.Field<TimerHelper>(IOC.GetService<UserManager>(), "mPreventAddictionTimer");
                    Assert.True(SdkHost.Until(() => timer.stateTimer == null));
                }
                finally
                {
                    // Runs even when an assertion fails, so disposing the host does not end the
                    // process through the dialogs' close handler.
                    keepProcess(host);
                }
            }
        }

        private static Response<PreventAddictionResult> remain(long seconds)
        {
            // Each answer's message is "r" plus its seconds, so a notice shows which answer raised
            // it. TotalTime stays at 7200.
            return new Response<PreventAddictionResult> { message = "r" + seconds, result = new PreventAddictionResult { RemainTime = seconds, TotalTime = 7200 } };
        }

        /// <summary>
        /// Each poll has its own callback: the first answer greets the user; a remaining time in
        /// the last hour or the last half hour shows a notice; 1080 and 1081 stop the polling and
        /// show the end dialog, other codes do neither.
        /// </summary>
        [Fact]
        public void AntiAddiction_NoticesAndCodes()
        {
            using (var host = new SdkHost())
            {
                try
                {
                    host.Init();
                    var guest = new Answer<LoginEntity>();
                    // A guest session is made directly, without a login callback. refreshUserInfo
                    // installs it and returns the user whose name the greeting uses.
                    HttpRequestHelper.guestLogin(guest);
                    string name = IOC.GetService<UserManager>().refreshUserInfo(guest.response.result).getUserName();

                    // isFirst is static, so it is reset here to make the first of these answers
                    // the one that greets.
                    PreventAddictionCallback.isFirst = true;
                    // Each remaining time gets a new callback, as separate polls would.
                    foreach (long seconds in new long[] { 4000, 3601, 0, 3600, 1801, 1800, 1 })
                        new PreventAddictionCallback().onSuccess(remain(seconds));
                    Assert.True(host.Shows("欢迎回来，" + name));
                    Assert.True(host.Shows("r1"));
                    // Notices must appear for 3600, 1801 and 1800 seconds left, and none for 4000
                    // or 3601 (over an hour) or for 0.
                    foreach (string text in new[] { "r3600", "r1801", "r1800" })
                        Assert.True(host.Shows(text), text);
                    foreach (string text in new[] { "r4000", "r3601", "r0" })
                        Assert.False(host.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Controls.OfType<Label>().Any(l => l.Text.Contains(text)))), text);

                    int stopped = 0;
                    // The OnFailure hook counts how many of the three codes stop the polling.
                    foreach (int code in new[] { 1006, 1080, 1081 })
                        new PreventAddictionCallback { OnFailure = () => stopped++ }.onFailure(code, "m" + code);
                    // Only 1080 and 1081 open the end dialog, so two dialogs are open. 1006
                    // neither stops the polling nor shows a dialog.
                    Assert.True(SdkHost.Until(() => host.Ui(() => Application.OpenForms.OfType<PreventAddictionDialog>().Count()) == 2));
                    Assert.Equal(2, stopped);
                    // Each dialog shows its own code's message, in the order the failures came.
                    Assert.Equal(new[] { "m1080", "m1081" }, host.Ui(() => Application.OpenForms.OfType<PreventAddictionDialog>().Select(d => SdkHost.Field<Label>(d, "label_content").Text).ToArray()));
                }
                finally
                {
                    keepProcess(host);
                }
            }
        }

        /// <summary>
        /// One tick of the refresh timer: nothing while the access token has more than an hour
        /// and the refresh token more than a day; a refresh when either is nearer its end; the
        /// login dialog once the refresh token has expired.
        /// </summary>
        [Fact]
        public void RefreshTimer_FollowsTheTokensExpiry()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                // One tick works like this: the server is given token lifetimes in seconds, and a
                // guest login fetches tokens with them. The refresh token is saved and the call
                // log cleared. Then a single timer run (due 0, no period) is started by hand.
                Func<string, bool> tick = ttl =>
                {
                    host.Server.Set(ttl);
                    PayReportTests.login(host, null);
                    string token = Q1SpUtils.getRefreshToken();
                    lock (host.Calls) host.Calls.Clear();
                    new TimerHelper(TimerType.RefreshToken).TimerTask(0, Timeout.Infinite);
                    // A refresh shows up as a new login:0 within 3000 ms, and it must come with a
                    // changed refresh token.
                    bool refreshed = host.HasCall("login:0", 3000);
                    Assert.Equal(refreshed, token != Q1SpUtils.getRefreshToken());
                    return refreshed;
                };
                // Two hours of access and two days of refresh are both above their limits, so
                // nothing is refreshed.
                Assert.False(tick("{\"access_ttl\":7200,\"refresh_ttl\":172800}"));
                // 3000 s of access is under an hour (3600 s), so the tokens are refreshed.
                Assert.True(tick("{\"access_ttl\":3000,\"refresh_ttl\":172800}"));
                // 82800 s of refresh is 23 hours, under a day (86400 s), so the tokens are
                // refreshed.
                Assert.True(tick("{\"access_ttl\":7200,\"refresh_ttl\":82800}"));

                // A refresh token that ended 60 s ago is not refreshed. The login dialog opens
                // instead.
                Assert.False(tick("{\"access_ttl\":7200,\"refresh_ttl\":-60}"));
                Assert.NotNull(host.Form<AccountLoginWayDialog>());
            }
        }

        [Fact]
        public void CaptchaCountdown_CountsTheSecondsDownThenEnablesTheButtonAgain()
        {
            using (var host = new SdkHost())
            {
                // Reading Handle creates the button's native window inside host.Ui, as a shown
                // button would already have one.
                var button = host.Ui(() => { var b = new Button { Text = "获取验证码" }; IntPtr h = b.Handle; return b; });
                var texts = new List<string>();
                // Every text the countdown sets is recorded, in order.
                host.Ui(() => button.TextChanged += (s, e) => texts.Add(button.Text));

                // 600 ms in 200 ms steps makes three steps, labelled 3s, 2s and 1s before the
                // plain text returns. The constructor already disables the button.
                var countdown = host.Ui(() => new CountDownTimerHelper(button, "重新获取", 600, 200, true));
                Assert.False(button.Enabled);
                countdown.Start();
                Assert.True(SdkHost.Until(() => host.Ui(() => button.Enabled)));
                Assert.Equal(new[] { "重新获取(3s)", "重新获取(2s)", "重新获取(1s)", "重新获取" }, host.Ui(() => texts.ToArray()));

                // Stopped early (a failed request), it gives the button back at once.
                countdown = host.Ui(() => new CountDownTimerHelper(button, "重新获取", 60000, 1000, true));
                countdown.Start();
                Assert.True(SdkHost.Until(() => host.Ui(() => button.Text) == "重新获取(60s)"));
                // Stop gives back the enabled button and the plain text at once, without waiting
                // out the count.
                host.Ui(() => countdown.Stop());
                Assert.True(host.Ui(() => button.Enabled));
                Assert.Equal("重新获取", host.Ui(() => button.Text));
            }
        }
    }
}
