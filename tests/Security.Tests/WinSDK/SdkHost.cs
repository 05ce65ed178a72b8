using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using WinSDK.Client;
using WinSDK.Client.SDKUI.CommonUI;

namespace Security.Tests.WinSDK
{
    /// <summary>
    /// What a game gives the SDK for one test: a work directory with SdkConfig.xml, the stand-in
    /// server as the HTTP proxy, a UI thread with a message loop and a callback that records what
    /// the SDK tells the game. Disposing calls Exit. The UI thread is one for all tests and keeps
    /// running, as a game's does: the SDK's countdown timers post to it after their dialog closed.
    /// </summary>
    public sealed class SdkHost : IDisposable
    {
        public const string APP_KEY = "test-app-key";

        private static Control m_ui;
        private string m_path;

        public WorkDir Dir { get; } = new WorkDir();
        public StubServer Server { get; } = new StubServer();
        public List<string> Calls { get; } = new List<string>();

        private class Callback : Q1Callback
        {
            private readonly SdkHost m_host;
            public Callback(SdkHost host) { m_host = host; }
            public void onLoginCallback(LoginResult result) { m_host.add("login:" + result.getResult()); }
            public void onAuthCallback(AuthResult authResult) { m_host.add("auth:" + authResult.getResult()); }
            public void onBindingCallback(BindingResult bindingResult) { m_host.add("binding:" + bindingResult.getResult()); }
            public void onAgreePriCallback(bool isAgree) { m_host.add("agree:" + isAgree); }
            public void onPayCallback(bool isSuccess) { m_host.add("pay:" + isSuccess); }
        }

        public SdkHost(string appId = "1001")
        {
            File.WriteAllText(Dir.File("SdkConfig.xml"),
                "<SdkConfig>" + (appId == null ? "" : "<Q1_APPID>" + appId + "</Q1_APPID>") +
                "<Q1_APPKEY>" + APP_KEY + "</Q1_APPKEY><Q1_Pid>7</Q1_Pid>" +
                "<Q1_THINKING_APPID>t1</Q1_THINKING_APPID><Q1_THINKING_URL>http://analytics.test.gamevendor.example:800/report/thinking</Q1_THINKING_URL></SdkConfig>");
            WebRequest.DefaultWebProxy = new WebProxy(Server.Url);
            if (m_ui != null) return;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                m_ui = new Control();
                IntPtr handle = m_ui.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        private void add(string call)
        {
            lock (Calls) Calls.Add(call);
        }

        public void Ui(Action action) => m_ui.Invoke(action);

        public T Ui<T>(Func<T> func) => (T)m_ui.Invoke(func);

        /// <summary>
        /// Q1PlatformSDK.init on the UI thread, with login UI on and environment 4 (and what
        /// configure sets).
        /// </summary>
        public void Init(Action<SdkConfig> configure = null)
        {
            var config = new SdkConfig();
            config.setLoginUI(true);
            config.setEnvironment(4);
            config.setCallback(new Callback(this));
            configure?.Invoke(config);
            Ui(() => Q1PlatformSDK.init(config));
        }

        /// <summary>
        /// The open SDK window of type T, waiting for it up to 10 s (null if none came).
        /// </summary>
        public T Form<T>() where T : Form
        {
            T found = null;
            Until(() => (found = Ui(() => { foreach (Form f in Application.OpenForms) if (f is T && f.Visible) return (T)f; return null; })) != null);
            return found;
        }

        public bool HasCall(string call, int ms = 10000)
        {
            return Until(() => { lock (Calls) return Calls.Contains(call); }, ms);
        }

        /// <summary>
        /// Whether a shown SDK window has a label holding the text (its prompts and tips), waiting
        /// for it up to 10 s.
        /// </summary>
        public bool Shows(string text)
        {
            return Until(() => Ui(() => Application.OpenForms.OfType<BaseForm>().Any(f => f.Visible && f.Controls.OfType<Label>().Any(l => l.Text.Contains(text)))));
        }

        public static bool Until(Func<bool> condition, int ms = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Clicks a button field of a form or panel, on the UI thread, as a user would.
        /// </summary>
        public void Click(Control owner, string field)
        {
            Ui(() => Field<Button>(owner, field).PerformClick());
        }

        /// <summary>
        /// Types a text into a text box field of a form or panel, on the UI thread.
        /// </summary>
        public void Type(Control owner, string field, string text)
        {
            Ui(() => Field<UCTextWithHLine>(owner, field).InputText = text);
        }

        /// <summary>
        /// A private field of a form or panel (a text box, a button, a panel).
        /// </summary>
        public static T Field<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Puts first on PATH, until Dispose, an xdg-open that writes the URL it is given to the
        /// file whose name it returns, as a browser would open it.
        /// </summary>
        public string FakeBrowser()
        {
            string bin = Dir.File("bin");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + Dir.File("opened.txt") + "\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();
            m_path = m_path ?? Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + m_path);
            return Dir.File("opened.txt");
        }

        public void Dispose()
        {
            if (m_path != null) Environment.SetEnvironmentVariable("PATH", m_path);
            try { Ui(() => Q1PlatformSDK.Exit()); } catch (Exception) { }
            WebRequest.DefaultWebProxy = null;
            Server.Dispose();
            Dir.Dispose();
        }
    }
}
