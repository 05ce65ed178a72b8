/*
 * Every window is made through show. It posts a factory to the UI thread, centers forms that have
 * no set position, and tracks each form in mForms until it closes. It also hands each BaseForm to
 * the front helper. showPrompt builds the generic prompt on top of show and also records it in
 * mTips, so closeSmallDialog can close prompts alone while Release closes everything. Both lists
 * are read and changed only inside runOnUi or form events, so only the UI thread touches them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.AuthenticationUI;
using WinSDK.Client.SDKUI.BindUI;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Client.SDKUI.FloatBallUI;
using WinSDK.Client.SDKUI.ForgetPasswordUI;
using WinSDK.Client.SDKUI.LoadingUI;
using WinSDK.Client.SDKUI.LoginUI;
using WinSDK.Client.SDKUI.PreventAddictionUI;
using WinSDK.Client.SDKUI.PrivacyPolicyUI;
using WinSDK.Client.SDKUI.RegisterUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;

namespace WinSDK.Client
{
    /// <summary>
    /// Opens the SDK's windows. They all live on the thread that made this manager (the game's UI
    /// thread, where Q1PlatformSDK.init runs): a call from another thread is posted to it. Windows
    /// are shown without blocking the caller. Prompts that have no form of their own are a small
    /// BaseForm with a text and buttons.
    /// </summary>
    public class ViewManagerImpl : ViewManager
    {
        public const string TAG = "ViewManager";

        /// <summary>
        /// Each BaseForm that show opens is handed to this through AddForm.
        /// </summary>
        private readonly IFormShowFrontHelper mFormShowFrontHelper;
        /// <summary>
        /// This control is never shown. Its handle marks the thread that made it, for
        /// InvokeRequired and BeginInvoke in runOnUi.
        /// </summary>
        private readonly Control mUiThread = new Control();
        /// <summary>
        /// Windows opened by show that have not closed yet. Each one removes itself in its
        /// FormClosed handler, and Release closes what is left.
        /// </summary>
        private readonly List<Form> mForms = new List<Form>();
        /// <summary>
        /// The forms made by showPrompt, which closeSmallDialog closes. A closed prompt leaves both
        /// lists.
        /// </summary>
        private readonly List<Form> mTips = new List<Form>();

        /// <summary>
        /// This must be constructed on the thread the SDK windows are to live on, since runOnUi
        /// compares every later caller with it.
        /// </summary>
        public ViewManagerImpl(IFormShowFrontHelper formShowFrontHelper)
        {
            mFormShowFrontHelper = formShowFrontHelper;
            // Makes the window handle now, which binds it to this thread.
            IntPtr handle = mUiThread.Handle;
        }

        /// <summary>
        /// From another thread, the action is queued with BeginInvoke and this returns before the
        /// action runs, so the caller sees neither its outcome nor its exceptions. On the UI
        /// thread, the action runs at once, inline.
        /// </summary>
        private void runOnUi(Action action)
        {
            if (mUiThread.InvokeRequired)
            {
                mUiThread.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// It takes a factory rather than a form, so the form's constructor also runs on the UI
        /// thread and not on the caller's.
        /// </summary>
        private void show(Func<Form> create)
        {
            runOnUi(() =>
            {
                Form form = create();
                // A form left at the WinForms default position is centered on the screen. Forms
                // that set their own position, such as the top prompts, keep it.
                if (form.StartPosition == FormStartPosition.WindowsDefaultLocation)
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                }
                mForms.Add(form);
                // Removing from both lists is harmless for a form that is in only one, because
                // Remove then just returns false.
                form.FormClosed += (s, e) => { mForms.Remove(form); mTips.Remove(form); };
                if (form is BaseForm)
                {
                    // Only BaseForms go to the front helper; any other Form is still tracked and
                    // shown.
                    AddForm((BaseForm)form);
                }
                form.Show();
            });
        }

        /// <summary>
        /// A prompt: the text and one button per (caption, action); every button closes it, and
        /// with seconds &gt; 0 it also closes by itself.
        /// </summary>
        private void showPrompt(string text, int seconds, bool atTop, params KeyValuePair<string, Action>[] buttons)
        {
            show(() =>
            {
                BaseForm form = new BaseForm();
                form.BackColor = Color.White;
                form.ShowInTaskbar = false;
                form.TopMost = true;
                // A height of 150 leaves a row under the text for buttons. A prompt without
                // buttons is 80 high, with a 60-high label.
                form.ClientSize = new Size(320, buttons.Length > 0 ? 150 : 80);
                Label label = new Label();
                label.Text = text;
                label.Font = new Font("微软雅黑", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
                label.TextAlign = ContentAlignment.MiddleCenter;
                label.SetBounds(15, 10, 290, buttons.Length > 0 ? 90 : 60);
                form.Controls.Add(label);
                // Buttons share 290 pixels with 10-pixel gaps. With two buttons, width = (290 -
                // 10) / 2 = 140, so they sit at x = 15 and x = 165. With one button the width is
                // 290, and with none no division is done.
                int width = buttons.Length > 0 ? (290 - 10 * (buttons.Length - 1)) / buttons.Length : 0;
                for (int i = 0; i < buttons.Length; i++)
                {
                    // The action is copied to a local so each click handler keeps its own action;
                    // capturing i would give every handler the value i has after the loop.
                    Action action = buttons[i].Value;
                    CustomButton button = new CustomButton();
                    button.Name = "btn_" + i;
                    button.Text = buttons[i].Key;
                    button.ForeColor = Color.White;
                    button.CornerRadius = 4;
                    button.SetBounds(15 + i * (width + 10), 108, width, 30);
                    button.Click += (s, e) =>
                    {
                        // The prompt closes before the action runs, so a window the action opens
                        // comes after this prompt is gone. A null action only closes the prompt.
                        form.Close();
                        action?.Invoke();
                    };
                    form.Controls.Add(button);
                }
                if (seconds > 0)
                {
                    // This is the WinForms timer, so Tick fires on the UI thread. It is disposed
                    // on its first tick, so the prompt closes once, after seconds * 1000 ms (for
                    // example 5000 ms for showTopicText).
                    Timer timer = new Timer() { Interval = seconds * 1000 };
                    timer.Tick += (s, e) => { timer.Dispose(); form.Close(); };
                    timer.Start();
                }
                if (atTop)
                {
                    // A Manual position keeps show from centering the form. It is centered across
                    // the primary screen's working area and placed 20 pixels below its top.
                    form.StartPosition = FormStartPosition.Manual;
                    Rectangle area = Screen.PrimaryScreen.WorkingArea;
                    form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + 20);
                }
                // The form is recorded here, inside the factory, so it is already on the UI thread
                // when it joins mTips, just before show adds it to mForms.
                mTips.Add(form);
                return form;
            });
        }

        /// <summary>
        /// Builds one (caption, action) pair for showPrompt. A null action gives a button that only
        /// closes the prompt.
        /// </summary>
        private static KeyValuePair<string, Action> button(string text, Action action)
        {
            return new KeyValuePair<string, Action>(text, action);
        }

        public void showLoading()
        {
            show(() => new LoadingDialog());
        }

        public void dismissLoading()
        {
            // No form is closed here. It only fires EventLoading with LoadingHide through the
            // IEventEngine service, so the LoadingDialog from showLoading goes away only through
            // whatever handles that event.
            IOC.GetService<IEventEngine>().FireExecute((ushort)EventObserver.EventLoading, (byte)EventLoadingType.LoadingHide, 0, null);
        }

        /// <summary>
        /// Closes the prompts.
        /// </summary>
        public void closeSmallDialog()
        {
            runOnUi(() =>
            {
                // It loops over a copy because each Close runs the FormClosed handler, which
                // removes the form from mTips while the loop is under way.
                foreach (Form form in mTips.ToArray())
                {
                    form.Close();
                }
            });
        }

        public void ShowTip(string text, int seconds)
        {
            // There is one 确定 button that only closes the tip. With seconds of 0 or less, the tip
            // stays open until that button is pressed.
            showPrompt(text, seconds, false, button("确定", null));
        }

        public void AddForm(BaseForm form)
        {
            mFormShowFrontHelper.AddForm(form);
        }

        public void showLogin()
        {
            // Opens the login dialog on the login way saved from the last login.
            showLoginWay(Q1SpUtils.getLoginType());
        }

        public void showLoginWay(int type)
        {
            show(() => new AccountLoginWayDialog(type));
        }

        public void showPrivacyPolicy()
        {
            show(() => new PrivacyPolicyDialog());
        }

        /// <summary>
        /// Opens the link with the system's handler for it (the browser).
        /// </summary>
        public void showOpenLink(string url)
        {
            // Nothing is started for a null or empty link.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Mono's shell execute does not hand URLs on: xdg-open is the system's handler.
                    Process.Start(new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false });
                }
                else
                {
                    // UseShellExecute must be true for a URL to reach the system's handler; on
                    // .NET Core its default is false.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
            }
            catch (Exception e)
            {
                // A failed start is only logged, so the caller gets no error.
                TRACE.ErrorLn("showOpenLink " + url + " failed, " + e.Message);
            }
        }

        public void showPreventAddiction(string text)
        {
            show(() => new PreventAddictionDialog(text));
        }

        public void showFloatBall()
        {
            show(() => new FloatBallDialog());
        }

        public void showVisitorLoginHint(UserInfo userInfo)
        {
            show(() => new VisitorLoginHintDialog());
        }

        public void showVisitorBind(UserInfo userInfo)
        {
            show(() => new VisitorLoginHintDialog());
        }

        public void showAuthenticationHint(UserInfo userInfo)
        {
            // 去认证 opens the verification form after the prompt has closed; 稍后 only closes the
            // prompt.
            showPrompt("根据国家规定，游戏用户需要进行实名认证", 0, false,
                button("去认证", showAuthentication), button("稍后", null));
        }

        public void showWelcome()
        {
            // The user comes from the UserManager service. With no one signed in, the greeting has
            // an empty name.
            showTopWelcome(IOC.GetService<UserManager>().getUserInfo());
        }

        public void showTopicText(string text = "")
        {
            // With no buttons, this is the 80-high prompt at the top of the screen, and it closes
            // itself after 5 seconds.
            showPrompt(text, 5, true);
        }

        public void showFreeCenter(PayParams paras)
        {
            // The pay page is a web page built from the pay parameters and opened in the system
            // browser.
            showOpenLink(Q1Utils.generatePaymentUrl(paras));
        }

        public void showAccountRegister()
        {
            show(() => new AccountRegisterDialog());
        }

        public void showBindAccount()
        {
            show(() => new VisitorLoginBindOldAccountDialog());
        }

        public void showGuestBindingHint()
        {
            showPrompt("游客账号存在丢失风险，建议尽快绑定手机号或账号", 0, false,
                button("去绑定", showBindingPhone), button("知道了", null));
        }

        public void showBindingPhone()
        {
            show(() => new VisitorLoginHintDialog());
        }

        public void showRetrievePassword(string account)
        {
            show(() => new RetrievePassDialog(account));
        }

        public void showSettingPass()
        {
            show(() => new SettingPassDialog());
        }

        public void showAuthentication()
        {
            show(() => new AuthenticationDialog());
        }

        /// <summary>
        /// Once the account is verified, the pay that FreeManager saved goes on to the pay page.
        /// </summary>
        public void showPayAuthentication()
        {
            // The saved pay parameters are read when verification succeeds, not when the form
            // opens, with null as the fallback.
            show(() => new AuthenticationDialog()
            {
                SuccessAction = () => showFreeCenter(Q1Sdk.sharedInstance().getSharedParams<PayParams>(CommConstants.KEY_SHARED_PARAMS_FREE, null))
            });
        }

        /// <summary>
        /// 2: the account has no phone, 3: the phone differs from the account's. Either way the
        /// account signs in with its phone and a captcha, which binds it.
        /// </summary>
        public void showPhoneLoginPrompt(int code)
        {
            // Any code other than 2 gets the mismatch text.
            string text = code == 2 ? "该账号未绑定手机号，请使用手机号验证码登录完成绑定" : "手机号与账号绑定的手机号不一致，请使用手机号验证码登录";
            showPrompt(text, 0, false, button("去验证", () =>
            {
                // The flag goes into the shared params before the phone login window opens, so it
                // is already set when that login runs.
                Q1Sdk.sharedInstance().putSharedParams<bool>("isBind", true);
                showLoginWay(LoginType.TYPE_PHONE);
            }), button("取消", null));
        }

        public void showVisitorFreeHint()
        {
            showPrompt("游客账号无法充值，请先绑定手机号或账号", 0, false,
                button("去绑定", showBindingPhone), button("取消", null));
        }

        /// <summary>
        /// Shows the new account and its password; entering the game finishes the login.
        /// </summary>
        public void showRegisterSuccessDialog(RandomRegisterEntity entity)
        {
            // The text puts the account and password each on its own line. Only 进入游戏 logs in: it
            // saves the tokens from the registration, reads the user from them, then runs
            // handleLoginSuc as after any other login.
            showPrompt("注册成功\r\n账号：" + entity.getAccount() + "\r\n密码：" + entity.getPass(), 0, false, button("进入游戏", () =>
            {
                UserManager userManager = IOC.GetService<UserManager>();
                userManager.handleLoginSuc(userManager.refreshUserInfo(entity.getLoginEntity()));
            }));
        }

        public void showTopWelcome(UserInfo userInfo)
        {
            // A null user gives 欢迎回来， with no name. The prompt shows at the top and closes after 3
            // seconds.
            showPrompt("欢迎回来，" + (userInfo == null ? "" : userInfo.getUserName()), 3, true);
        }

        /// <summary>
        /// Closes every SDK window.
        /// </summary>
        public void Release()
        {
            runOnUi(() =>
            {
                // It loops over a copy because each Close removes the form from mForms, and from
                // mTips for prompts, through its FormClosed handler. IsClosed is set only on
                // BaseForms, before they close.
                foreach (Form form in mForms.ToArray())
                {
                    if (form is BaseForm)
                    {
                        ((BaseForm)form).IsClosed = true;
                    }
                    form.Close();
                }
            });
        }

        // Views that nothing in the SDK opens and that have no form here.
        public void back() { throw new NotSupportedException(); }
        public void showEntry() { throw new NotSupportedException(); }
        public void showPrivacyPolicyConfirm() { throw new NotSupportedException(); }
        public void showOneKeyLogin() { throw new NotSupportedException(); }
        public void showBindByCaptcha(string mobile, string account) { throw new NotSupportedException(); }
        public void showBindByPassword(string account) { throw new NotSupportedException(); }
        public void showEncounterProblems() { throw new NotSupportedException(); }
        public void showResetPass(string account, string captcha) { throw new NotSupportedException(); }
        public void showAgreement(int type) { throw new NotSupportedException(); }
        public void showRegisterPrompt(int type, string phoneNumber) { throw new NotSupportedException(); }
        public void showPermissionSetting(int permissionType) { throw new NotSupportedException(); }
        public void showUserCenter() { throw new NotSupportedException(); }
        public void showUserCenterTermsService() { throw new NotSupportedException(); }
        public void showUserCenterSetting() { throw new NotSupportedException(); }
        public void showUserCenterSelectAccount() { throw new NotSupportedException(); }
        public void showUserCenterWebView(string url) { throw new NotSupportedException(); }
        public void showVisitorUpgradeDialog() { throw new NotSupportedException(); }
        public void showSetAccountInfo(string captcha) { throw new NotSupportedException(); }
        public void showRedPacketWalletDetailsDialog() { throw new NotSupportedException(); }
        public void showRedPacketWalletDialog() { throw new NotSupportedException(); }
        public void showRedPacketWalletRecordDialog() { throw new NotSupportedException(); }
        public void showNoRoleDialog() { throw new NotSupportedException(); }
        public void showQrCodeDialog() { throw new NotSupportedException(); }
        public void hideUserCenter() { throw new NotSupportedException(); }
        public void showRedPacketRuleDescriptionDialog(string url) { throw new NotSupportedException(); }
    }
}
