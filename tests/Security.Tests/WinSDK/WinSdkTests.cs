/*
 * Tests that drive the SDK as a game would, through SdkHost. Most tests build a host, whose work
 * directory holds SdkConfig.xml and whose stub server is the HTTP proxy, and call Init before
 * anything else. They then act on the UI thread with SDK calls or clicks on private form fields,
 * and check the callbacks the host recorded, the stub server's request log, cache files or open
 * forms. Disposing the host runs Exit and restores the proxy and PATH. The ServiceProvider and
 * MetaUtils tests need no host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WinSDK.Client;
using WinSDK.Client.SDKUI.AuthenticationUI;
using WinSDK.Client.SDKUI.BindUI;
using WinSDK.Client.SDKUI.FloatBallUI;
using WinSDK.Client.SDKUI.ForgetPasswordUI;
using WinSDK.Client.SDKUI.LoadingUI;
using WinSDK.Client.SDKUI.LoginUI;
using WinSDK.Client.SDKUI.PreventAddictionUI;
using WinSDK.Client.SDKUI.PrivacyPolicyUI;
using WinSDK.Client.SDKUI.RegisterUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using WinSDK_Client.SDKUI.CommonUI;
using Xunit;

namespace Security.Tests.WinSDK
{
    public class WinSdkTests
    {
        [Fact]
        public void Init_FetchesAppsettingCachesItSendsStartLogsAndOpensPrivacyPolicy()
        {
            using (var host = new SdkHost())
            {
                host.Init();

                Assert.True(Q1PlatformSDK.isInit());
                // The fetched appsetting is written to q1sdk\config.cache in the work directory;
                // reading it back through the SDK's own file utility, with the key string it
                // takes, proves the write happened.
                var cached = EncryptToFileUtil.ReadSerializeDataFromFile<ConfigEntity>(host.Dir.File("q1sdk\\config.cache"), "WELVOBEX");
                // This value of 1 goes with the privacy dialog checked further down.
                Assert.Equal(1, cached.getIsPrivacyPolicy());
                // The stub's log of the requests it received, a JSON array of url and body entries
                // (parsed as such in the signature test), is searched here as plain text.
                string recorded = host.Server.Get("_stub/recorded");
                Assert.Contains("AddAppStartLog", recorded);
                Assert.Contains("onCreate", recorded);
                // Form polls for up to 10 s, so the dialog may appear after init has returned.
                Assert.NotNull(host.Form<PrivacyPolicyDialog>());

                Assert.Equal(4, Q1PlatformSDK.getConfig().getEnvironment());
                Assert.Equal("1001", Q1PlatformSDK.getConfiguration().getAppId());
                // setEnvironment fetches the appsetting again.
                host.Server.Set("{\"config\":{\"loginMainPage\":1}}");
                // Server.Set changed the stub's reply first, so the value read below can only come
                // from this second fetch.
                host.Ui(() => Q1PlatformSDK.setEnvironment(4));
                Assert.Equal(1, IOC.GetService<ConfigManager>().getLoginMainPage());
            }
        }

        [Fact]
        public void Init_WithoutAppId_LeavesSdkUninitialised()
        {
            // With a null appId, Q1_APPID is left out of SdkConfig.xml altogether rather than
            // written empty.
            using (var host = new SdkHost(appId: null))
            {
                host.Init();
                // Init raises no error here; the SDK only stays uninitialised.
                Assert.False(Q1PlatformSDK.isInit());
            }
        }

        [Fact]
        public void SetEnvironment_WithTheLoginUiOff_ChangesTheEnvironment()
        {
            using (var host = new SdkHost())
            {
                host.Init(config => config.setLoginUI(false));
                host.Ui(() => Q1PlatformSDK.setEnvironment(3));
                // The change is read back through Q1Sdk's shared instance rather than through
                // Q1PlatformSDK.
                Assert.Equal(3, Q1Sdk.sharedInstance().getConfig().getEnvironment());
            }
        }

        [Fact]
        public void PrivacyPolicy_AgreeAndRefuse_ReachTheGameAndAreRemembered()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                // "btn_aggree" is the dialog's private field name, spelled as it stands.
                host.Click(host.Form<PrivacyPolicyDialog>(), "btn_aggree");
                // The callback can arrive after the click returns, so HasCall polls the recorded
                // calls for up to 10 s.
                Assert.True(host.HasCall("agree:True"));
                Assert.True(Q1PlatformSDK.IsAgreePrivacyPolicy());

                // Once agreed, asking again answers at once without the dialog.
                host.Calls.Clear();
                // Calls was cleared first, so the exact-list check below shows that this single
                // call produced exactly one answer, within the Ui call and without any waiting.
                host.Ui(() => Q1PlatformSDK.showPrivacyPolicyView());
                Assert.Equal(new[] { "agree:True" }, host.Calls);

                // Resetting the stored answer directly makes the next request open the dialog
                // again.
                Q1SpUtils.saveAgreePrivacyPolicy(0);
                host.Ui(() => Q1PlatformSDK.showPrivacyPolicyView());
                var dialog = host.Form<PrivacyPolicyDialog>();
                // The refusal asks for confirmation in a modal tip: confirm it once it is shown.
                host.Ui(() =>
                {
                    // The timer must exist before the refusal is clicked. That click opens a modal
                    // tip and does not return until the tip closes, and only the modal loop's
                    // message pump can still deliver Tick to confirm it.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        var tip = Application.OpenForms.OfType<frmTip>().FirstOrDefault(f => f.Visible);
                        // Ticks every 100 ms do nothing until the tip is visible.
                        if (tip == null) return;
                        // Disposed before the click so that the tip is confirmed only once.
                        timer.Dispose();
                        SdkHost.Field<Button>(tip, "btn_ok").PerformClick();
                    };
                    timer.Start();
                    SdkHost.Field<Button>(dialog, "btn_refuse").PerformClick();
                });
                Assert.True(host.HasCall("agree:False"));
                Assert.False(Q1PlatformSDK.IsAgreePrivacyPolicy());
            }
        }

        [Fact]
        public void Exit_ClosesTheFloatBallReportsOnlineTimeAndStopsTheTraceThread()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                host.Ui(() => Q1PlatformSDK.ShowFloatBall());
                var ball = host.Form<FloatBallDialog>();
                Assert.NotNull(ball);
                // Init's trace module: its thread is no background thread and would keep the game alive.
                var trace = SdkHost.Field<Thread>(calrivio.TRACE.m_cTrace, "m_traceThread");
                Assert.True(trace.IsAlive);

                // Exit runs here directly; the host's Dispose calls it again inside a try/catch,
                // so any failure of that second call is ignored.
                host.Ui(() => Q1PlatformSDK.Exit());
                Assert.False(Q1PlatformSDK.isInit());
                // The trace thread is not a background thread, so the test must see it end; it
                // polls for up to 10 s.
                Assert.True(SdkHost.Until(() => !trace.IsAlive));
                // IsDisposed is read on the UI thread that owns the ball.
                Assert.True(SdkHost.Until(() => host.Ui(() => ball.IsDisposed)));
                // The online time report reaches the stub some time after Exit, hence the polling.
                Assert.True(SdkHost.Until(() => host.Server.Get("_stub/recorded").Contains("onlineTime")));
            }
        }

        [Fact]
        public void OpenLink_OpensTheUrlWithTheSystemHandler()
        {
            using (var host = new SdkHost())
            {
                // The fake handler is a shell script found through a ':'-separated PATH, so it
                // runs only where openLink launches xdg-open. It is set up before Init.
                string opened = host.FakeBrowser();
                host.Init();
                host.Ui(() => Q1PlatformSDK.openLink("http://www.example.com/help"));
                // The file only exists once the script has run.
                Assert.True(SdkHost.Until(() => File.Exists(opened)));
                // Trim strips the newline that echo appends.
                Assert.Equal("http://www.example.com/help", File.ReadAllText(opened).Trim());
            }
        }

        [Fact]
        public void EachForm_OpensWithItsResources()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                var view = IOC.GetService<ViewManager>();
                // Each action should show a visible form of its key type; two of them need an
                // argument.
                var opened = new Dictionary<Type, Action>
                {
                    { typeof(AccountLoginWayDialog), () => view.showLoginWay(2) },
                    { typeof(AccountRegisterDialog), view.showAccountRegister },
                    { typeof(AuthenticationDialog), view.showAuthentication },
                    { typeof(RetrievePassDialog), () => view.showRetrievePassword("") },
                    { typeof(VisitorLoginHintDialog), view.showBindingPhone },
                    { typeof(VisitorLoginBindOldAccountDialog), view.showBindAccount },
                    { typeof(LoadingDialog), view.showLoading },
                };
                foreach (var pair in opened)
                {
                    host.Ui(pair.Value);
                    // The check runs straight after the action without waiting, so each form must
                    // be shown within the Ui call. The message names the type that failed; earlier
                    // forms may still be open, which is why the match is on exact type.
                    Assert.True(host.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType() == pair.Key && f.Visible)), pair.Key.Name);
                }
                host.Ui(() => view.showLoginWay(1));
            }
        }

        /// <summary>
        /// Account requests are signed: HMAC-SHA256 under Q1_APPKEY of the public query parameters
        /// and the JSON body (as "body"), sorted by name, as k=v joined by '&amp;'.
        /// </summary>
        [Fact]
        public void AccountRequest_CarriesTheSignatureOfItsQueryAndBody()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                // Called on the test thread, not the UI thread; the request reaches the stub
                // through the host's proxy.
                HttpRequestHelper.loginByPassword("player01", "secret1", new HttpRequestReturnCallback<LoginEntity>(1, 4));

                // The last matching entry is taken, since Init has already logged other requests.
                var request = Newtonsoft.Json.Linq.JArray.Parse(host.Server.Get("_stub/recorded"))
                    .Last(r => ((string)r["url"]).Contains("/accounts/action/login/account"));
                var uri = new Uri((string)request["url"]);
                string body = (string)request["body"];
                var query = HttpUtility.ParseQueryString(uri.Query);
                // sign is left out because it is the value under test.
                var signed = query.AllKeys.Where(k => k != "sign").ToDictionary(k => k, k => query[k]);
                signed["body"] = body;
                // Ordinal order puts upper case before lower; for query a=1 and b=2 with body {}
                // the text is "a=1&b=2&body={}".
                string text2 = string.Join("&", signed.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
                // Lowercase hex of the 32-byte HMAC, 64 characters.
                string expected = string.Concat(new HMACSHA256(Encoding.ASCII.GetBytes(SdkHost.APP_KEY)).ComputeHash(Encoding.ASCII.GetBytes(text2)).Select(b => b.ToString("x2")));
                Assert.Equal("/api/sdk/v2/accounts/action/login/account", uri.AbsolutePath);
                Assert.Contains("\"account\":\"player01\"", body);
                Assert.Equal(expected, query["sign"]);

                // An error reply that is no JSON (the stand-in's page for an unknown path) still
                // reaches the caller, with its HTTP status.
                var answer = new AccountTests.Answer<string>();
                // The host name resolves through the proxy to the stub, which has no page for this
                // path.
                HttpRequestHelper.getJson("http://sdkapi.test.gamevendor.example:800/api/none", false, null, answer);
                // errorCode carries the HTTP status even though the body was not JSON.
                Assert.Equal(404, answer.response.errorCode);

                // Environments 1 and 2 have no account API host of their own: the production one serves them.
                Q1Sdk.sharedInstance().getConfig().setEnvironment(1);
                // makeUrl reads the environment from the shared config that was just changed.
                Assert.Equal("https://sdkapi.gamevendor.example/api/sdk/v2/accounts/action/login/account", Router.makeUrl(Router.Cmd.ACCOUNT_LOGIN));
            }
        }

        [Fact]
        public void ServiceProvider_InjectsRegisteredServicesIntoConstructorsOnce()
        {
            // A fresh provider, separate from the one IOC uses.
            var provider = new global::WinSDK.Client.ServiceProvider();
            provider.AddSingleton(typeof(IFormShowFrontHelper), typeof(FormShowFrontHelper));
            provider.AddSingleton(typeof(ViewManager), typeof(ViewManagerImpl));
            provider.AddSingleton(typeof(FreeManager), typeof(FreeManagerImpl));

            var free = provider.GetService(typeof(FreeManager));
            Assert.IsType<FreeManagerImpl>(free);
            // A second request returns the same instance, so it was built once.
            Assert.Same(free, provider.GetService(typeof(FreeManager)));
            // FreeManagerImpl's constructor received the ViewManager the provider holds.
            Assert.Same(provider.GetService(typeof(ViewManager)), SdkHost.Field<object>(free, "mViewManager"));
            // A type that was never registered yields null rather than an exception.
            Assert.Null(provider.GetService(typeof(UserManager)));
        }

        [Fact]
        public void MetaUtils_ReadsTheGameSettingsFromSdkConfigXml()
        {
            using (var dir = new WorkDir())
            {
                // Before the file exists the appId is empty, and it changes right after the file
                // is written, so it is read at call time.
                Assert.Equal("", Q1MetaUtils.appId());
                File.WriteAllText(dir.File("SdkConfig.xml"), "<SdkConfig><Q1_APPID>1001</Q1_APPID><Q1_APPKEY>key</Q1_APPKEY><Q1_Pid>7</Q1_Pid>" +
                    "<Q1_THIRDPARTYCHANNEL>2,3</Q1_THIRDPARTYCHANNEL><Q1_LOGNAME>game_log</Q1_LOGNAME></SdkConfig>");
                Assert.Equal("1001", Q1MetaUtils.appId());
                Assert.Equal("key", Q1MetaUtils.appKey());
                Assert.Equal("7", Q1MetaUtils.pid());
                Assert.Equal("game_log", Q1MetaUtils.tencentLogName());
                // SdkConfig.xml has no environment element here, and -1 is returned for that.
                Assert.Equal(-1, Q1MetaUtils.getEnvironment());
                // "2,3" becomes these two channels, in this order.
                Assert.Equal(new[] { EMThirdPartyChannel.enumTencent, EMThirdPartyChannel.CTPC_AOCHUANG360 }, Q1MetaUtils.GetThirdParty().Keys.ToArray());

                Q1MetaUtils.SetAOChuangOLDSID("S12");
                Assert.Equal("S12", Q1MetaUtils.AOChuangOLDSID());
                // Setting the SID leaves the other settings read from the file unchanged.
                Assert.Equal("1001", Q1MetaUtils.appId());
            }
        }
    }
}
