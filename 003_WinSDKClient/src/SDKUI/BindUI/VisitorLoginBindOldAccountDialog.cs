/*
 * Hosts the guest-to-existing-account binding flow in one panel, swapping step pages in and out of
 * it. It starts on the account entry page, whose reply picks the captcha step or the password
 * step. Each step page is built on first use, and its back action restores the entry page. Every
 * way out goes through Release, which releases each page still held and then hides and closes the
 * dialog.
 */
using System;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common;

namespace WinSDK.Client.SDKUI.BindUI
{
    /// <summary>
    /// 游客绑定老账号
    /// </summary>
    [ShowDialogCustomAttribute(CategoryIndex = 1, Index = 2, FormType = typeof(VisitorLoginBindOldAccountDialog), Description = "游客绑定老帐号")]
    public partial class VisitorLoginBindOldAccountDialog : BaseForm
    {
        /// <summary>
        /// Kept for the life of the dialog and added back to the panel whenever a step page goes
        /// back.
        /// </summary>
        UCBindOldAccount uCBindOld;
        /// <summary>
        /// Null until the captcha step is first shown, and null again after its back action.
        /// </summary>
        UCBindOldAccountCaptcha bindOldAccountCaptcha;
        UCBindOldAccountPassword bindOldAccountPassword;
        public VisitorLoginBindOldAccountDialog()
        {
            this.InitializeComponent();

            this.uCBindOld = new UCBindOldAccount();
            // Skipping the bind closes the dialog first, then queues the welcome view on the
            // thread helper.
            this.uCBindOld.CloseAction = () =>
            {
                this.Release();  
                IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>  IOC.GetService<ViewManager>().showWelcome());
            };
            // OnExecute already calls this on the UI thread, where Invoke runs the delegate
            // directly.
            this.uCBindOld.ShowBindTypeAction = (string username, int a) =>
            {
                this.uCBindOld.Invoke(new Action(()=> {
                    this.BindWithType(username, a);
                }));
                
            };
            this.uCBindOld.Dock = DockStyle.Fill;
            this.panel_loginType.Controls.Add(this.uCBindOld);

            TRACE.DebugLog("VisitorLoginBindOldAccountDialog:");
        }

        /// <summary>
        /// 通过不同类型的账号绑定
        /// </summary>
        /// <param name="type">1验证码 2密码</param>
        void BindWithType(string username, int type)
        {
            // Any type other than 1 or 2 leaves the panel as it is.
            if (type == 1)
            {
                // Clear only detaches the entry page without disposing it, so the back actions can
                // add it again.
                this.panel_loginType.Controls.Clear();
                // Each step page is built once and cached until the user goes back, which drops
                // it, so that the next request builds it for the username then entered.
                if (this.bindOldAccountCaptcha == null)
                {
                    bindOldAccountCaptcha = new UCBindOldAccountCaptcha(username);
                    bindOldAccountCaptcha.CloseAction = () =>
                    {
                        // The reply comes on a worker thread: the dialog closes on its own thread.
                        this.Invoke(new Action(() =>
                        {
                            this.panel_loginType.Controls.Clear();
                            this.Release();
                        }));
                    };
                    bindOldAccountCaptcha.BackAction = () =>
                    {
                        this.panel_loginType.Controls.Clear();
                        bindOldAccountCaptcha.Release();
                        bindOldAccountCaptcha = null;
                        panel_loginType.Controls.Add(this.uCBindOld);
                    };
                    bindOldAccountCaptcha.Dock = DockStyle.Fill;
                }
                this.panel_loginType.Controls.Add(this.bindOldAccountCaptcha);
            }
            else if (type == 2)
            {
                this.panel_loginType.Controls.Clear();
                if (this.bindOldAccountPassword == null)
                {
                    this.bindOldAccountPassword = new UCBindOldAccountPassword(username);
                    this.bindOldAccountPassword.CloseAction = () =>
                    {
                        // The reply comes on a worker thread: the dialog closes on its own thread.
                        this.Invoke(new Action(() =>
                        {
                            this.panel_loginType.Controls.Clear();
                            this.Release();
                        }));
                    };
                    this.bindOldAccountPassword.BackAction = () =>
                    {
                        this.panel_loginType.Controls.Clear();
                        this.bindOldAccountPassword.Release();
                        this.bindOldAccountPassword = null;
                        this.panel_loginType.Controls.Add(this.uCBindOld);
                    };
                    this.bindOldAccountPassword.Dock = DockStyle.Fill;
                }
                this.panel_loginType.Controls.Add(this.bindOldAccountPassword);
            }
        }

        /// <summary>
        /// The close button releases the dialog and then shows the guest binding hint directly,
        /// unlike skipping, which queues the welcome view.
        /// </summary>
        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Release();
            IOC.GetService<ViewManager>().showGuestBindingHint();
        }

        void Release()
        {
            // Each page still held is released before the dialog closes. A page never built, or
            // dropped by its back action, is null and skipped.
            if (this.uCBindOld != null)
            {
                this.uCBindOld.Release();
            }
            if (this.bindOldAccountCaptcha != null)
            {
                this.bindOldAccountCaptcha.Release();
            }
            if (this.bindOldAccountPassword != null)
            {
                this.bindOldAccountPassword.Release();
            }
            this.IsClosed = true;
            this.Hide();
            this.Close();
        }
    }
}
