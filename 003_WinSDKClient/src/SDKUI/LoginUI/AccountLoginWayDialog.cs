/*
 * Shows a login window that switches between a phone-login panel and an account-login panel, and
 * handles agreement to the user and privacy policies. Init reads ConfigManager to decide which tab
 * headers are visible and whether the policy checkbox and links appear. LoginWithType then puts
 * the matching panel into panel_loginType; each panel is created on first use and reused after
 * that. Clicking a tab header changes mType and the panel. Every close path ends in Release, which
 * releases both panels and then hides and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;

namespace WinSDK.Client.SDKUI.LoginUI
{
    [ShowDialogCustom(CategoryIndex = 1, Index = 2, FormType = typeof(AccountLoginWayDialog), Description = "登录页面")]
    public class AccountLoginWayDialog : BaseForm
    {
        private int mType = 1; // 1:手机号登录  2:账号登录
        /// <summary>
        /// Created the first time phone login is shown and kept for reuse. It stays null until
        /// then, which is why Release checks it.
        /// </summary>
        private UCPhoneLogin phoneLogin;
        /// <summary>
        /// Created the first time account login is shown. It is also the only panel whose disposal
        /// closes this dialog.
        /// </summary>
        private UCAccountLogin accountLogin;
        /// <summary>
        /// Tab headers. Init turns off their text input so they act as clickable tabs through
        /// GotFocus, and IsShowHLine underlines the active one.
        /// </summary>
        private UCTextWithHLine ucTextWithHLine_PhoneLogin;
        private UCTextWithHLine ucTextWithHLine_AccountLogin;
        private CheckBox cbc_PrivacyPolicy;
        private Panel panel_loginType;
        private CustomButton btn_Close;
        private LinkLableCustom linkLableCustom1;
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Leaves panel_loginType empty, because this constructor never calls LoginWithType. No
        /// login panel shows until a tab header gets focus.
        /// </summary>
        public AccountLoginWayDialog()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Init can override the type passed in when config enables only one login way. For
        /// example, new AccountLoginWayDialog(1) with only account login enabled ends with mType 2
        /// and shows the account panel.
        /// </summary>
        public AccountLoginWayDialog(int type)
        {
            InitializeComponent();
            mType = type;
            Init();

            LoginWithType(mType);

            TRACE.DebugLog("AccountLoginWayDialog:" + mType.ToString());
        }

        private void Init()
        {
            ucTextWithHLine_PhoneLogin.IsTextInputEnable = false;
            ucTextWithHLine_AccountLogin.IsTextInputEnable = false;
            ucTextWithHLine_PhoneLogin.GotFocus += UcTextWithHLine_PhoneLogin_GotFocus;
            ucTextWithHLine_AccountLogin.GotFocus += UcTextWithHLine_AccountLogin_GotFocus;

            var configM = IOC.GetService<ConfigManager>();
            // InitPolicyLink runs before SetAgreePolicy, so the CheckedChanged handler is already
            // attached. A stored 1 sets Checked to true and saves 1 again. A stored 0 leaves the
            // box at its default unchecked state, which raises no event and so does not open the
            // policy view.
            if (configM.needShowPrivacyPolicy())
            {
                InitPolicyLink();
                SetAgreePolicy();
            }
            else
            {
                cbc_PrivacyPolicy.Visible = false;
                // With no policy to agree to, agreement counts as given (as in
                // AccountRegisterDialog), so the login panels let the user in.
                Q1SpUtils.savePolicy("SelectPolicy", 1);
            }

            var a = configM.needAccountLogin();
            var p = configM.needMobileLogin();
            // When both ways are enabled, both headers stay visible and mType keeps its value.
            // When only one is enabled, its header loses the underline and is centred across the
            // form's width.
            if(a && p)
            {
                //双开
            }
            else if(a)
            {
                //手机登录隐藏
                mType = 2;
                ucTextWithHLine_PhoneLogin.Visible = false;
                ucTextWithHLine_AccountLogin.IsShowHLine = false;
                ControlHelper.SetContorlMiddleLocation(this.Width, ucTextWithHLine_AccountLogin);
            }
            else if (p)
            {
                //账号登录隐藏
                mType = 1;
                ucTextWithHLine_AccountLogin.Visible = false;
                ucTextWithHLine_PhoneLogin.IsShowHLine = false;
                ControlHelper.SetContorlMiddleLocation(this.Width, ucTextWithHLine_PhoneLogin);
            }

        }

        

        /// <summary>
        /// 账户密码登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UcTextWithHLine_AccountLogin_GotFocus(object sender, EventArgs e)
        {
            ReportHelper.track(ReportConstants.PHONE_CLICK_ACCOUNT_LOGIN);
            
            mType = 2;
            LoginWithType(mType);
        }

        /// <summary>
        /// 手机号登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UcTextWithHLine_PhoneLogin_GotFocus(object sender, EventArgs e)
        {
            mType = 1;
            ReportHelper.track(ReportConstants.ACCOUNT_CLICK_PHONE_LOGIN);

            LoginWithType(mType);
        }

        /// <summary>
        /// Clears the panel and adds the phone panel for type 1 or the account panel for type 2,
        /// and the header underlines follow the same choice. Any other value leaves the panel and
        /// headers as they were.
        /// </summary>
        private void LoginWithType(int type)
        {
            if (type == 1)
            {
                panel_loginType.Controls.Clear();
                ucTextWithHLine_PhoneLogin.IsShowHLine = true;
                ucTextWithHLine_AccountLogin.IsShowHLine = false;

                if (phoneLogin == null)
                {
                    phoneLogin = new UCPhoneLogin();
                    // CloseAction is marshalled through Invoke onto the panel's UI thread before
                    // it reports and releases the dialog. This lets it be raised from any thread,
                    // since Release touches controls and the form.
                    phoneLogin.CloseAction = () =>
                    {
                        phoneLogin.Invoke(new Action(() => { ReportHelper.track(ReportConstants.PHONE_CLICK_CLOSE); Release(); }));
                    };
                    phoneLogin.Dock = DockStyle.Fill;
                }
                panel_loginType.Controls.Add(phoneLogin);
            }
            else if (type == 2)
            {
                panel_loginType.Controls.Clear();
                ucTextWithHLine_PhoneLogin.IsShowHLine = false;
                ucTextWithHLine_AccountLogin.IsShowHLine = true;

                if (accountLogin == null)
                {
                    accountLogin = new UCAccountLogin();
                    accountLogin.CloseAction = () =>
                    {
                        accountLogin.Invoke(new Action(() => { ReportHelper.track(ReportConstants.ACCOUNT_CLICK_CLOSE); Release(); }));
                    };
                    // Disposing the account panel from outside also releases and closes this
                    // dialog. The phone panel has no such hook.
                    accountLogin.Disposed += AccountLogin_Disposed;
                    accountLogin.Dock = DockStyle.Fill;
                }
                panel_loginType.Controls.Add(accountLogin);
            }
        }

        void AccountLogin_Disposed(object sender, EventArgs e)
        {
            // While this dialog is itself being disposed, its Close would dispose it again (Mono
            // does so), and round again: nothing is left to release then.
            if (Disposing) return;
            Release();
        }

        /// <summary>
        /// Releases whichever panels exist, marks IsClosed, and then hides and closes the form.
        /// </summary>
        private void Release()
        {
            if(phoneLogin != null)
            {
                phoneLogin.Release();
            }

            if(accountLogin != null)
            {
                accountLogin.Release();
            }

            IsClosed = true;
            this.Hide();
            this.Close();
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            // Only the close button reports a cancelled login to the callback manager. Closing
            // through a panel's CloseAction goes straight to Release without that report.
            CallbackManager.getInstance().onLoginResult(CommResultCode.RESULT_LOGIN_CANCEL, null, "取消登录");

            Release();
        }

        private void InitPolicyLink()
        {
            cbc_PrivacyPolicy.CheckedChanged += cbc_PrivacyPolicy_CheckedChanged;

            var configM = IOC.GetService<ConfigManager>();
            var userUrl = configM.getUserProtocal();
            var priUrl = configM.getPrivacyPolicy();

            // Links appear in the order they are added. The children's privacy link is appended
            // only when config asks for it.
            linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "《示例公司用户协议》、", LinkData = userUrl, Enabled = true });
            linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "《隐私政策》、", LinkData = priUrl, Enabled = true });

            if(configM.needShowChildPolicy())
            {
                var childUrl = configM.getPrivacyChildren();
                linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "《儿童隐私政策》", LinkData = childUrl, Enabled = true });

            }

            linkLableCustom1.TextRectWidth = 330;
            linkLableCustom1.EventSelectLinkHandler += LinkLableCustom1_EventSelectLinkHandler;
        }

        private void LinkLableCustom1_EventSelectLinkHandler(LinkLableCustom.Link obj)
        {
            // LinkData holds the URL that InitPolicyLink read from ConfigManager.
            IOC.GetService<ViewManager>().showOpenLink(obj.LinkData.ToString());
        }

        private void SetAgreePolicy()
        {
            int a = Q1SpUtils.getPolicy("SelectPolicy", 0);
            if (a == 0)
            {
                cbc_PrivacyPolicy.Checked = false;
            }
            else
                cbc_PrivacyPolicy.Checked = true;

        }

        private void cbc_PrivacyPolicy_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking opens the policy view and keeps the box unchecked, but it does not clear
            // the stored agreement. Only checking writes 1 under "SelectPolicy".
            if (cbc_PrivacyPolicy.CheckState == CheckState.Unchecked)
            //点击后显示协议
            {
                IOC.GetService<ViewManager>().showPrivacyPolicy();
                cbc_PrivacyPolicy.CheckState = CheckState.Unchecked;
            }
            else
            {
                Q1SpUtils.savePolicy("SelectPolicy", 1);
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountLoginWayDialog));
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            this.cbc_PrivacyPolicy = new System.Windows.Forms.CheckBox();
            this.panel_loginType = new System.Windows.Forms.Panel();
            this.btn_Close = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.ucTextWithHLine_AccountLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.ucTextWithHLine_PhoneLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.linkLableCustom1 = new WinSDK.Client.SDKUI.CommonUI.LinkLableCustom();
            this.SuspendLayout();
            // 
            // cbc_PrivacyPolicy
            // 
            this.cbc_PrivacyPolicy.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cbc_PrivacyPolicy.Location = new System.Drawing.Point(10, 269);
            this.cbc_PrivacyPolicy.Name = "cbc_PrivacyPolicy";
            this.cbc_PrivacyPolicy.Size = new System.Drawing.Size(145, 20);
            this.cbc_PrivacyPolicy.TabIndex = 5;
            this.cbc_PrivacyPolicy.Text = "请阅读并同意相关协议";
            this.cbc_PrivacyPolicy.UseVisualStyleBackColor = true;
            // 
            // panel_loginType
            // 
            this.panel_loginType.Location = new System.Drawing.Point(109, 79);
            this.panel_loginType.Name = "panel_loginType";
            this.panel_loginType.Size = new System.Drawing.Size(294, 183);
            this.panel_loginType.TabIndex = 1002;
            // 
            // btn_Close
            // 
            this.btn_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Close.ControlImage = null;
            this.btn_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Close.CustomerInformation = null;
            this.btn_Close.EnableBrushbackcolor = false;
            this.btn_Close.Location = new System.Drawing.Point(480, 6);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(25, 25);
            this.btn_Close.TabIndex = 1003;
            this.btn_Close.Text = "×";
            this.btn_Close.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // ucTextWithHLine_AccountLogin
            // 
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.BtnContentBackgroundImage")));
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.ucTextWithHLine_AccountLogin.ChangeImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.ChangeImage")));
            this.ucTextWithHLine_AccountLogin.DefaultImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.DefaultImage")));
            this.ucTextWithHLine_AccountLogin.HLineColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.HLineHegiht = 3;
            this.ucTextWithHLine_AccountLogin.InputText = "账号登录";
            this.ucTextWithHLine_AccountLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsPassword = false;
            this.ucTextWithHLine_AccountLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowHLine = true;
            this.ucTextWithHLine_AccountLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_AccountLogin.Location = new System.Drawing.Point(293, 40);
            this.ucTextWithHLine_AccountLogin.Name = "ucTextWithHLine_AccountLogin";
            this.ucTextWithHLine_AccountLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_AccountLogin.PromptText = "";
            this.ucTextWithHLine_AccountLogin.Size = new System.Drawing.Size(89, 30);
            this.ucTextWithHLine_AccountLogin.TabIndex = 1001;
            this.ucTextWithHLine_AccountLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ucTextWithHLine_PhoneLogin
            // 
            this.ucTextWithHLine_PhoneLogin.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_PhoneLogin.BtnContentBackgroundImage")));
            this.ucTextWithHLine_PhoneLogin.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.ucTextWithHLine_PhoneLogin.ChangeImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_PhoneLogin.ChangeImage")));
            this.ucTextWithHLine_PhoneLogin.DefaultImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_PhoneLogin.DefaultImage")));
            this.ucTextWithHLine_PhoneLogin.HLineColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_PhoneLogin.HLineHegiht = 3;
            this.ucTextWithHLine_PhoneLogin.InputText = "手机登录";
            this.ucTextWithHLine_PhoneLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_PhoneLogin.IsPassword = false;
            this.ucTextWithHLine_PhoneLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_PhoneLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_PhoneLogin.IsShowHLine = true;
            this.ucTextWithHLine_PhoneLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_PhoneLogin.Location = new System.Drawing.Point(127, 40);
            this.ucTextWithHLine_PhoneLogin.Name = "ucTextWithHLine_PhoneLogin";
            this.ucTextWithHLine_PhoneLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_PhoneLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_PhoneLogin.PromptText = "";
            this.ucTextWithHLine_PhoneLogin.Size = new System.Drawing.Size(89, 30);
            this.ucTextWithHLine_PhoneLogin.TabIndex = 1000;
            this.ucTextWithHLine_PhoneLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // linkLableCustom1
            // 
            this.linkLableCustom1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLableCustom1.BackColor = System.Drawing.Color.White;
            this.linkLableCustom1.CustomWidth = 357;
            this.linkLableCustom1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.linkLableCustom1.Location = new System.Drawing.Point(148, 266);
            this.linkLableCustom1.Name = "linkLableCustom1";
            this.linkLableCustom1.Size = new System.Drawing.Size(357, 23);
            stringFormat1.Alignment = System.Drawing.StringAlignment.Near;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Near;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.linkLableCustom1.StringFormat = stringFormat1;
            this.linkLableCustom1.TabIndex = 1012;
            this.linkLableCustom1.TextFont = new System.Drawing.Font("宋体", 7F);
            this.linkLableCustom1.TextHeight = 5;
            this.linkLableCustom1.TextRectWidth = 0;
            // 
            // AccountLoginWayDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(514, 295);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.panel_loginType);
            this.Controls.Add(this.cbc_PrivacyPolicy);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Controls.Add(this.ucTextWithHLine_PhoneLogin);
            this.Controls.Add(this.linkLableCustom1);
            this.Name = "AccountLoginWayDialog";
            this.Text = "登录";
            this.ResumeLayout(false);

        }

        #endregion

    }
}
