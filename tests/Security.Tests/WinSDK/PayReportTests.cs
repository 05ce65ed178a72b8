/*
 * Exercises payment, event tracking, app reports and third-party channel logs from xUnit against
 * the host's test server. Most tests set the server's answers or the game's SdkConfig.xml before
 * Init, then call Q1PlatformSDK through host.Ui. They poll the server's recorded requests
 * (_stub/recorded) with SdkHost.Until and parse their bodies with Json.NET. logs, thinking and
 * events turn those records into app-log bodies and analytics event names, and md5 recomputes
 * signatures for comparison. login is also used by AccountTests to get a session through the SDK's
 * own guest or register request; it returns the user id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using WinSDK.BugTrace;
using WinSDK.Client;
using WinSDK.Client.SDKUI.AuthenticationUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using Xunit;

namespace Security.Tests.WinSDK
{
    /// <summary>
    /// Pay, tracking and the reports, online time, radid and rsid, TestUrl and bug trace, through
    /// Q1PlatformSDK against the stand-in server.
    /// </summary>
    public class PayReportTests
    {
        /// <summary>
        /// The base that every opened pay URL must start with.
        /// </summary>
        private const string PAY_HOST = "http://m.pay.test.gamevendor.example:800";

        /// <summary>
        /// Sets entries of the game's SdkConfig.xml.
        /// </summary>
        private static void settings(SdkHost host, params string[] pairs)
        {
            // The file is read, changed and saved back, so the SDK sees the new values the next
            // time it reads them.
            string path = host.Dir.File("SdkConfig.xml");
            XDocument doc = XDocument.Load(path);
            for (int i = 0; i < pairs.Length; i += 2)
                doc.Root.SetElementValue(pairs[i], pairs[i + 1]);
            doc.Save(path);
        }

        private static void thirdParty(SdkHost host, string channels)
        {
            // Every channel gets full settings, with report URLs under one base path. Only
            // channels decides which channels are turned on.
            const string report = "http://report.test.gamevendor.example:800/report/";
            settings(host, "Q1_THIRDPARTYCHANNEL", channels,
                "Q1_TENCENT_LOG_SECRET", "tencent-secret", "Q1_TENCENT_REPORT_URL", report + "tencent/", "Q1_TENCENT_APPID", "t9",
                "Q1_TENCENT_APPNAME", "game", "Q1_TENCENT_RETRY_TIMES", "0", "Q1_LOGNAME", "game_log",
                "Q1_YOUYIWAN_APPID", "y9", "Q1_YOUYIWAN_APPKEY", "youyiwan-key", "Q1_YOUYIWAN_PAYKEY", "youyiwan-pay",
                "Q1_YOUYIWAN_CHANNEL", "c1", "Q1_YOUYIWAN_NAME", "game", "Q1_YOUYIWAN_REPORT_URL", report + "youyiwan/",
                "Q1_AOCHUANG_APPID", "a9", "Q1_AOCHUANG_APPKEY", "aochuang-key", "Q1_AOCHUANG_REPORT_URL", report + "aochuang/",
                "Q1_AOCHUANG_GID", "g1", "Q1_AOCHUANG_DEPT", "d1");
        }

        private static JArray recorded(SdkHost host)
        {
            // Every request the server recorded, each a JSON object with a kind and, as used
            // below, a body, url or signature.
            return JArray.Parse(host.Server.Get("_stub/recorded"));
        }

        /// <summary>
        /// The JSON bodies of the app logs of one kind (AddAppStartLog, AddAppLoginLog) whose
        /// action is the one given.
        /// </summary>
        private static List<JObject> logs(SdkHost host, string kind, string action)
        {
            // Bodies spell the key as either "action" or "Action", so both are tried.
            return recorded(host).Where(r => (string)r["kind"] == kind).Select(r => JObject.Parse((string)r["body"]))
                .Where(b => (string)(b["action"] ?? b["Action"]) == action).ToList();
        }

        /// <summary>
        /// The analytics events the stand-in received, in order.
        /// </summary>
        private static IEnumerable<JToken> thinking(SdkHost host)
        {
            // Each analytics request carries a data array of events. SelectMany flattens them
            // across requests, keeping their order.
            return recorded(host).Where(r => (string)r["kind"] == "thinking")
                .SelectMany(r => JObject.Parse((string)r["body"])["data"]);
        }

        private static List<string> events(SdkHost host)
        {
            return thinking(host).Select(d => (string)d["#event_name"]).ToList();
        }

        private static string md5(string text)
        {
            // Lowercase hex of the UTF-8 bytes, the form the Sign and signature fields are
            // compared in.
            return string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static string console(Action action)
        {
            var output = new StringWriter();
            TextWriter old = Console.Out;
            // Synchronized because SDK work may write from other threads while action runs.
            // Console.Out is shared by the whole process, so the old writer is put back even if
            // action throws.
            Console.SetOut(TextWriter.Synchronized(output));
            try { action(); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        /// <summary>
        /// Logs in as the SDK's own dialogs do: the guest button's request, or the register
        /// dialog's (which logs the new account in). Returns the user id.
        /// </summary>
        internal static string login(SdkHost host, string account)
        {
            // Cleared first, so the login:0 waited for below belongs to this login.
            lock (host.Calls) host.Calls.Clear();
            if (account == null)
                HttpRequestHelper.guestLogin(new DefaultLoginCallback.Builder().SetLoginType(LoginType.GUEST).build());
            else
                HttpRequestHelper.registerByPassword(account, "secret1", false, new DefaultLoginCallback.Builder().SetUserName(account)
                    .SetPassWord("secret1").SetLoginType(LoginType.PASSWORD).SetReportType((int)ReportType.REGISTER_BY_PASSWORD).build());
            Assert.True(host.HasCall("login:0"), "login " + account);
            // The id of the session this login just installed.
            return IOC.GetService<UserManager>().getUserInfo().getUserId();
        }

        private static PayParams payParams(string userId)
        {
            // Eight hex characters of a new Guid make each order number distinct, so a URL or page
            // holding it belongs to this order.
            return new PayParams { orderNo = "T" + Guid.NewGuid().ToString("N").Substring(0, 8), orderItem = "gems", orderSign = "s1",
                currencyType = "CNY", developerPayload = "", money = "6", userId = userId, roleId = "7", serverId = 1 };
        }

        private static void setConfig(SdkHost host, string json)
        {
            // Wraps json under the config key, the same shape VisitorUpgrade sets directly.
            host.Server.Set("{\"config\":" + json + "}");
        }

        [Fact]
        public void Pay_OpensTheUnpaidPayPageOfTheLoggedInUserAndReportsTheBeginOnce()
        {
            using (var host = new SdkHost())
            {
                string opened = host.FakeBrowser();
                // Set before Init, so the setting is in place when the SDK starts.
                setConfig(host, "{\"payAuthenticate\":1}");
                host.Init();
                string userId = login(host, "payer01");
                PayParams pay = payParams(userId);
                host.Ui(() => Q1PlatformSDK.pay(pay));

                Assert.True(SdkHost.Until(() => File.Exists(opened)));
                string url = File.ReadAllText(opened).Trim();
                // The query is checked in order: money 6, serverid 1 and item gems come from
                // payParams, and the order number from this order.
                Assert.StartsWith(PAY_HOST + "?UserID=" + userId + "&money=6&GameID=1001&serverid=1&OrderItem=gems&OrderNO=" + pay.orderNo, url);
                // The page at that URL is fetched to check that it shows this order as unpaid.
                string page = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(url);
                Assert.Contains(pay.orderNo, page);
                Assert.Contains("未支付", page);

                Assert.True(SdkHost.Until(() => logs(host, "AddAppLoginLog", "payBegin").Count > 0 && events(host).Contains("q1_pay_begin")));
                // A second begin report would arrive within this extra second, and the Single
                // checks would then catch it.
                Thread.Sleep(1000);
                Assert.Single(logs(host, "AddAppLoginLog", "payBegin"));
                Assert.Single(events(host), "q1_pay_begin");
            }
        }

        /// <summary>
        /// A guest is shown the guest hint unless the config lets guests pay; an account that is
        /// not verified gets the verification dialog while the config asks for it; else the pay
        /// page opens.
        /// </summary>
        [Fact]
        public void Pay_ChoosesTheGuestHintTheVerificationOrThePayPage()
        {
            using (var host = new SdkHost())
            {
                string opened = host.FakeBrowser();
                // True once a visible form holds a label starting with the guest refusal text.
                Func<bool> hint = () => host.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible &&
                    f.Controls.OfType<Label>().Any(l => l.Text.StartsWith("游客账号无法充值"))));
                setConfig(host, "{\"visitorPay\":2,\"payAuthenticate\":2}");
                host.Init();

                login(host, null);
                // A guest, with a config that does not let guests pay, gets the hint.
                host.Ui(() => Q1PlatformSDK.pay(payParams("")));
                Assert.True(SdkHost.Until(hint), "guest hint");

                login(host, "payer02");
                host.Ui(() => Q1PlatformSDK.pay(payParams("")));
                // An unverified account under this config gets the verification dialog, and no pay
                // page is opened.
                Assert.True(host.Form<AuthenticationDialog>() != null, "verification");
                Assert.False(File.Exists(opened));

                // visitorPay 1 lets the next guest through to the pay page.
                setConfig(host, "{\"visitorPay\":1}");
                host.Ui(() => Q1PlatformSDK.setEnvironment(4));
                login(host, null);
                host.Ui(() => Q1PlatformSDK.pay(payParams("")));
                Assert.True(SdkHost.Until(() => File.Exists(opened)), "pay page");
            }
        }

        /// <summary>
        /// An account that must verify before paying goes on to the pay page of its order once it
        /// is verified in the dialog.
        /// </summary>
        [Fact]
        public void Pay_GoesOnToThePayPageOfItsOrderOnceVerified()
        {
            using (var host = new SdkHost())
            {
                string opened = host.FakeBrowser();
                setConfig(host, "{\"payAuthenticate\":2}");
                host.Init();
                // The order is made for the registered user's id.
                PayParams pay = payParams(login(host, "payer03"));
                host.Ui(() => Q1PlatformSDK.pay(pay));
                var panel = SdkHost.Field<UCAuthentication>(host.Form<AuthenticationDialog>(), "authentication");
                host.Type(panel, "tbx_RealName", "张三");
                // A 20-year-old passes the check, so the pay flow goes on to its page.
                host.Type(panel, "tbx_IDCard", AccountTests.idNumber(DateTime.Today.AddYears(-20)));
                host.Click(panel, "btn_Authentication");

                Assert.True(SdkHost.Until(() => File.Exists(opened)));
                string url = File.ReadAllText(opened).Trim();
                Assert.Contains("&OrderNO=" + pay.orderNo, url);
                Assert.Contains("未支付", new WebClient { Encoding = Encoding.UTF8 }.DownloadString(url));
            }
        }

        /// <summary>
        /// The game's callbacks go through ThreadExecuteHelper: work added while its worker is
        /// about to sleep still runs.
        /// </summary>
        [Fact]
        public void ThreadExecuteHelper_RunsWorkAddedInBursts()
        {
            var helper = new ThreadExecuteHelper();
            // A fixed seed keeps the spin lengths the same from run to run.
            var random = new Random(1);
            for (int i = 0; i < 2000; i++)
            {
                var done = new ManualResetEvent(false);
                helper.AddMethod(() => { });
                // The varying pause between the two adds makes the second land at different
                // moments around the worker going idle.
                Thread.SpinWait(random.Next(0, 3000));
                helper.AddMethod(() => done.Set());
                // A lost add leaves done unset, so the wait fails after 2 s and names the round.
                Assert.True(done.WaitOne(2000), "work " + i);
            }
        }

        [Fact]
        public void Tracking_SendsTheStartAndRoleLogsAndTheAnalyticsEvents()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                host.Ui(() =>
                {
                    Q1PlatformSDK.setUserId("u42");
                    Q1PlatformSDK.trackUpdateBegin("patch=3");
                    Q1PlatformSDK.trackRoleLogin(new EventParams.Builder().serverId(5).roleId("77").roleName("hero").roleLevel(3).gameUserId("3000000000").build());
                    Q1PlatformSDK.trackEvent("gift_open", "{\"gift\":7}");
                    // These run after the role login in the same UI call, so they carry the role's
                    // saved data.
                    ReportDataHelper.levelUp(4);
                    ReportDataHelper.vipLevelUp(2);
                    ReportDataHelper.vipLevelUp(3);
                });

                // Waits for every expected record, since each one comes in its own request.
                Assert.True(SdkHost.Until(() => logs(host, "AddAppLoginLog", "login").Count > 0 && logs(host, "AddAppStartLog", "updateBegin").Count > 0
                    && events(host).Contains("gift_open") && events(host).Contains("q1_role_login") && events(host).Contains("levelup")
                    && events(host).Count(e => e == "vip_levelup") == 2));
                // The extra "patch=3" arrives inside ExtInfo as the JSON pair "patch":"3".
                Assert.Contains("\"patch\":\"3\"", (string)logs(host, "AddAppStartLog", "updateBegin")[0]["ExtInfo"]);
                JObject role = logs(host, "AddAppLoginLog", "login")[0];
                Assert.Equal("u42", (string)role["User"]);
                Assert.Equal(5, (int)role["ServerID"]);
                Assert.Equal("hero", (string)role["ActorName"]);
                // The saved game user id, beyond the int range, goes out with the role's later events.
                JToken levelup = thinking(host).First(d => (string)d["#event_name"] == "levelup");
                Assert.Equal(3000000000L, (long)levelup["properties"]["game_user_id"]);
                // The second VIP level-up starts from the level the first one reached.
                // The events may arrive in any order: the second is the one that reaches level 3.
                JToken vip = thinking(host).Single(d => (string)d["#event_name"] == "vip_levelup" && (int)d["properties"]["current_vip_level"] == 3);
                Assert.Equal(2, (int)vip["properties"]["old_vip_level"]);
            }
        }

        [Fact]
        public void OnlineTime_IsReportedOnPause()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                host.Ui(Q1PlatformSDK.onResume);
                // 2.5 s between resume and pause, so AppOnline counts at least 2 whole seconds.
                Thread.Sleep(2500);
                host.Ui(Q1PlatformSDK.onPause);

                Assert.True(SdkHost.Until(() => logs(host, "AddAppLoginLog", "onlineTime").Count > 0 && logs(host, "AddAppStartLog", "onPause").Count > 0
                    && events(host).Contains("on_pause")));
                JObject extInfo = JObject.Parse((string)logs(host, "AddAppLoginLog", "onlineTime")[0]["ExtInfo"]);
                Assert.True(int.Parse((string)extInfo["AppOnline"]) >= 2);
            }
        }

        [Fact]
        public void RadidAndRsid_AreSentWithTheRoleLog()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                host.Ui(() =>
                {
                    Q1PlatformSDK.setRadidAndRsid("radid1", "rsid1");
                    Q1PlatformSDK.trackRoleLogin(new EventParams.Builder().serverId(5).roleId("77").roleName("hero").roleLevel(3).build());
                });

                Assert.True(SdkHost.Until(() => logs(host, "AddAppLoginLog", "login").Count > 0));
                JObject role = logs(host, "AddAppLoginLog", "login")[0];
                Assert.Equal("radid1", (string)role["RADID"]);
                Assert.Equal("rsid1", (string)role["RSID"]);
            }
        }

        [Fact]
        public void TestUrl_FetchesTheUrlAndLogsTheAnswer()
        {
            using (var host = new SdkHost())
            {
                host.Init();
                // Output is captured while the call runs, and the call is made directly, not
                // through host.Ui.
                string text = console(() => Q1PlatformSDK.TestUrl("http://check.test.gamevendor.example:800/report/testurl?x=1"));

                Assert.Contains(recorded(host), r => (string)r["kind"] == "testurl");
                // The logged line gives the path and query, the status code, then the body.
                Assert.Contains("/report/testurl?x=1: 200 {\"code\": 0, \"message\": \"ok\"}", text);
            }
        }

        /// <summary>
        /// Q1_BugTrace_TraceType 0 sends a trace to the local log, 1 to the bug-trace SDK (its
        /// durable file), 2 to both.
        /// </summary>
        [Fact]
        public void BugTrace_GoesWhereTheTraceTypeSays()
        {
            using (var host = new SdkHost())
            {
                // Bug trace is turned on at Init. Its durable file is expected in the host's
                // directory and is waited for before the first trace.
                host.Init(config => config.setBugTrace(true));
                string durable = host.Dir.File("BugTraceTemp.txt");
                Assert.True(SdkHost.Until(() => File.Exists(durable)));

                foreach (int type in new[] { 0, 1, 2 })
                {
                    // Changed between traces without initialising again, so the test needs the
                    // trace type to be read on each call.
                    settings(host, "Q1_BugTrace_TraceType", type.ToString());
                    string text = console(() => Q1PlatformSDK.BugTrace(TraceLevel.Error, "trace-" + type));
                    // The console gets the text for types 0 and 2. The file gets it for types 1
                    // and 2.
                    Assert.Equal(type != 1, text.Contains("trace-" + type));
                    Assert.Equal(type != 0, File.ReadAllText(durable).Contains("trace-" + type));
                }
            }
        }

        /// <summary>
        /// Start log: MD5 of PID_APPID_OS_MOD_VER_MAC_UUID_RADID_RSID_StartTime_key; role log: of
        /// APPID_MAC_UUID_RADID_RSID_LoginTime_ServerID_key (key 12345678 in environment 4);
        /// Tencent: MD5 of the body and its secret; Youyiwan: MD5 of the data and its app key.
        /// </summary>
        [Fact]
        public void Logs_CarryTheirSignatures()
        {
            using (var host = new SdkHost())
            {
                // Channels 1 and 2 are on, so exactly two third-party requests are expected.
                thirdParty(host, "1,2");
                host.Init();
                host.Ui(() =>
                {
                    Q1PlatformSDK.trackCreateRole(new EventParams.Builder().serverId(5).roleId("77").build());
                    EventParams log = new EventParams.Builder().build();
                    // The extra data is keyed by channel number, one entry per channel.
                    log.setThirdPartyChannelextra("{\"1\":{\"a\":\"1\"},\"2\":{\"b\":\"2\"}}");
                    Q1PlatformSDK.trackLog(log);
                });
                Assert.True(SdkHost.Until(() => logs(host, "AddAppLoginLog", "create").Count > 0
                    && recorded(host).Count(r => (string)r["kind"] == "tencent" || (string)r["kind"] == "youyiwan") == 2));

                // No call here sends onCreate, so this start log is the one sent during Init.
                JObject start = logs(host, "AddAppStartLog", "onCreate")[0];
                Assert.Equal(md5(string.Join("_", new[] { "PID", "APPID", "OS", "MOD", "VER", "MAC", "UUID", "RADID", "RSID", "StartTime" }
                    .Select(k => (string)start[k])) + "_12345678"), (string)start["Sign"]);
                JObject role = logs(host, "AddAppLoginLog", "create")[0];
                Assert.Equal(md5(string.Join("_", new[] { "APPID", "MAC", "UUID", "RADID", "RSID", "LoginTime", "ServerID" }
                    .Select(k => (string)role[k])) + "_12345678"), (string)role["Sign"]);
                JToken tencent = recorded(host).Single(r => (string)r["kind"] == "tencent");
                // The signature recorded with the request must be the MD5 of its body followed by
                // the secret.
                Assert.Equal(md5((string)tencent["body"] + "tencent-secret"), (string)tencent["signature"]);
                JToken youyiwan = recorded(host).Single(r => (string)r["kind"] == "youyiwan");
                // The signed data is the data parameter of the request URL's query.
                string data = HttpUtility.ParseQueryString(new Uri((string)youyiwan["url"]).Query)["data"];
                Assert.Equal(md5(data + "youyiwan-key"), (string)youyiwan["signature"]);
            }
        }

        /// <summary>
        /// Only the channels that Q1_THIRDPARTYCHANNEL names get the game's logs; the 360 channel
        /// also hears role logins.
        /// </summary>
        [Fact]
        public void ThirdPartyLogs_GoOnlyToTheChannelsTurnedOn()
        {
            using (var host = new SdkHost())
            {
                // Channels 2 and 3 are on and channel 1 is off.
                thirdParty(host, "2,3");
                host.Init();
                host.Ui(() =>
                {
                    Q1PlatformSDK.trackRoleLogin(new EventParams.Builder().serverId(5).userId("u1").roleId("77").roleLevel(3).build());
                    EventParams log = new EventParams.Builder().build();
                    log.setThirdPartyChannelextra("{\"1\":{\"a\":\"1\"},\"2\":{\"b\":\"2\"}}");
                    Q1PlatformSDK.trackLog(log);
                });

                Assert.True(SdkHost.Until(() => recorded(host).Any(r => (string)r["kind"] == "tencent") && recorded(host).Any(r => (string)r["kind"] == "aochuang")));
                // An extra second lets any stray or repeated request arrive before the Single and
                // DoesNotContain checks.
                Thread.Sleep(1000);
                // Channel 2's log carries only its own extra value "2".
                Assert.Equal("2", (string)JObject.Parse((string)recorded(host).Single(r => (string)r["kind"] == "tencent")["body"])["data"][0]["log_fields"]);
                // Channel 3 receives the role login at its log path.
                Assert.Contains("/gameinfo/log?", (string)recorded(host).Single(r => (string)r["kind"] == "aochuang")["url"]);
                // Channel 1 is off, so nothing reaches it even though the extra names it.
                Assert.DoesNotContain(recorded(host), r => (string)r["kind"] == "youyiwan");
            }
        }
    }
}
