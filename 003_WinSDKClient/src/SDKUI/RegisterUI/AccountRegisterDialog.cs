/*
 * Shows a username and password registration form and sends the registration request to the
 * server. The username is checked when its box loses focus: its format is checked locally, then
 * the server is asked whether the name already exists. Clicking register checks the policy
 * agreement, validates both fields again, and queues the registration call through
 * IThreadExecuteHelper. Replies to both requests come back through the event engine into
 * OnExecute, keyed by request and outcome. Release undoes the subscriptions made in Init and
 * closes the form; both the close button and a successful registration call it.
 */
using System;
using System.Drawing;
using WinSDK.Client.SDKUI.CommonUI;
using System.Windows.Forms;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.RegisterUI
{
    [ShowDialogCustomAttribute(Index = 1, Description = "账号注册")]
    public class AccountRegisterDialog : BaseForm, IEventExecuteSink
    {
        /// <summary>
        /// Chooses between the bind and register report types in setAccountRegister, and is passed
        /// as-is to registerByPassword.
        /// </summary>
        private bool isBind;
        /// <summary>
        /// Passed to the login callback builder as its storage flag when the registration task
        /// runs.
        /// </summary>
        private bool isStoragePermission = false;
        /// <summary>
        /// Gates btn_Register_Click. It starts false and becomes true either from the checkbox or,
        /// when no policy is shown, directly in the constructor.
        /// </summary>
        private bool IsAgreePolicy = false;
        /// <summary>
        /// Report type that setAccountRegister picks from isBind just before queuing the request.
        /// </summary>
        private int type;
        private int loginType;

        /// <summary>
        /// Designer-built text control showing "注册账号" without an underline. It is the only
        /// UCTextWithHLine added directly to the form's Controls.
        /// </summary>
        private UCTextWithHLine ucTextWithHLine_AccountLogin;

        /// <summary>
        /// Holds both input boxes, their two red star labels and the register button.
        /// </summary>
        private Panel panel_loginType;

        private CustomButton btn_Close;
        private CheckBox cbc_PrivacyPolicy;
        private LinkLableCustom linkLableCustom1;
        private Label label_tipPassword;
        /// <summary>
        /// Every validation and server error prompt in this form, including password errors, is
        /// written to this label.
        /// </summary>
        private Label label_tipAccount;
        private CustomButton btn_Register;
        private UCTextWithHLine tbx_Password;
        private UCTextWithHLine tbx_AccountRegister;

        public AccountRegisterDialog() : base()
        {
            InitializeComponent();
            Init();
            // The constructor reads this ConfigManager once for the policy switch. InitPolicyLink
            // reads it again for the link URLs.
            ConfigManager configManager = IOC.GetService<ConfigManager>();
            if (configManager.needShowPrivacyPolicy())
            {
                InitPolicyLink();
            }
            else
            {
                // With no policy to show, the checkbox is hidden and agreement is assumed, so
                // registration is never blocked by the policy gate.
                cbc_PrivacyPolicy.Visible = false;
                IsAgreePolicy = true;
            }

            ReportHelper.track(ReportConstants.SHOW_REGISTER_UI);

            TRACE.DebugLog("AccountRegisterDialog:");
        }

        private void Init()
        {
            // Each subscription is keyed by request type (1 = existence check, 2 = register) and
            // outcome (1 = success, 2 = failure). Release removes exactly these four keys.
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 1, 1, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 1, 2, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 2, 1, "AccountRegister");
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 2, 2, "AccountRegister");

            tbx_AccountRegister.LostFocus += Tbx_AccountRegister_LostFocus;

            // Controls holds only the form's direct children, so controls nested in
            // panel_loginType are not visited by this loop.
            foreach (var item in Controls)
            {
                if (item is UCTextWithHLine)
                {
                    //显示清除用户名
                    UCTextWithHLine uc = item as UCTextWithHLine;
                    uc.IsAllowShowClearBtnContent = true;
                    uc.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        /// <summary>
        /// 输入文本编辑代理
        /// </summary>
        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            // Shows the clear button only while the box has text. An empty string and null both
            // hide it.
            UCTextWithHLine uC = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(uC.InputText))
            {
                uC.IsShowClearBtnContent = false;
            }
            else
                uC.IsShowClearBtnContent = true;
        }

        /// <summary>
        /// 账号注册输入框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tbx_AccountRegister_LostFocus(object sender, EventArgs e)
        {
            // Moves focus onto the tip label before running the existence check.
            label_tipAccount.Focus();
            checkUserNameExist();
        }

        private void checkUserNameExist()
        {
            string account = tbx_AccountRegister.InputText;
            ReportHelper.track(ReportConstants.REQUEST_CLICK_ACCOUNT_EXIST,
                ParamsHelper.createParams(ReportConstants.ACCOUNT, account));
            // A bad format stops here with a prompt already shown, so no request is sent.
            if (!checkUserNameFormat(account))
                return;
            if (!NetWorkHelper.getNetworkStatus())
            {
                MessageBoxHelper.MessageBoxShowError("网络故障，请检查您的网络！", "网络提示");
            }
            else
                HttpRequestHelper.checkUserNameExist(account, new HttpRequestReturnCallback<bool>(1, 1));
        }

        /// <summary>
        /// 检测账号格式
        /// </summary>
        /// <returns></returns>
        private bool checkUserNameFormat(string userName)
        {
            // Emptiness is tested before the pattern, so an empty name gets the "cannot be empty"
            // message rather than the format one.
            if (TextUtils.isEmpty(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名不能为空！");
                return false;
            }

            if (!MatcherUtils.matchUserName(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名格式不正确！");
                return false;
            }

            // Clears the prompt only after both tests pass, so an earlier error stays until the
            // name is valid.
            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /// <summary>
        /// 检测密码格式
        /// </summary>
        /// <returns></returns>
        private bool checkPasswordFormat(string password)
        {
            if (TextUtils.isEmpty(password))
            {
                // Shares label_tipAccount with the username checks, so a password message replaces
                // any username message shown there.
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码不能为空！");
                return false;
            }

            if (!StringUtil.checkPwd(password))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码格式不正确！");
                return false;
            }

            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /// <summary>
        /// 点击注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Register_Click(object sender, EventArgs e)
        {
            // Rejects the click before any field is validated.
            if (!IsAgreePolicy)
            {
                MessageBoxHelper.MessageBoxShowInfo("请阅读并同意相关的的协议和政策内容", "提示");
                return;
            }

            requestRegister();
        }

        /// <summary>
        /// 请求注册
        /// </summary>
        private void requestRegister()
        {
            TRACE.DebugLog("requestLogin Account");
            String account = tbx_AccountRegister.InputText;
            String pass = tbx_Password.InputText;
            setAccountRegister(account, pass);
        }

        private void setAccountRegister(string userName, string pass)
        {
            // Validation runs in this order: username, then password, then network. Each step
            // returns at the first failure.
            if (!checkUserNameFormat(userName))
                return;
            if (!checkPasswordFormat(pass))
                return;
            // Unlike checkUserNameExist, an offline network here returns without showing a
            // message.
            if (!NetWorkHelper.getNetworkStatus())
                return;
            ReportHelper.track(ReportConstants.REGISTER_CLICK_REGISTER,
                ParamsHelper.createParams(ReportConstants.ACCOUNT, userName));
            // loginType and type are fields read by the queued lambda when it runs, not when it is
            // queued. Any change to them before the task executes is what the task will see.
            loginType = LoginType.PASSWORD;
            TRACE.DebugLog(" loginType:" + loginType + ",isBind:" + isBind);
            if (isBind)
            {
                type = (int) ReportType.BIND_BY_PASSWORD;
            }
            else
            {
                type = (int) ReportType.REGISTER_BY_PASSWORD;
            }

            // The request is built and sent on the IThreadExecuteHelper queue. Its result arrives
            // later through OnExecute with request type 2.
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                DefaultLoginCallback callback = new DefaultLoginCallback.Builder().SetUserName(userName)
                    .SetPassWord(pass).SetLoginType(loginType).SetReportType(type).SetIsStorage(isStoragePermission)
                    .build();
                HttpRequestHelper.registerByPassword(userName, pass, isBind, callback);
            });
        }

        /// <summary>
        /// bSrcType selects the request: 1 is the name-existence check and 2 is registration.
        /// dwSrcID selects the outcome: 1 is success and 2 is failure. These pairs must stay in
        /// step with the subscriptions in Init and with the (1, 1) callback built in
        /// checkUserNameExist. Label updates and the close go through Invoke so they run on the
        /// form's thread.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == 1)
            {
                // The existence check replies with a bool Response, where true means the name is
                // taken.
                var response = pContext as Response<bool>;
                if (dwSrcID == 1)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_SUC,
                        response.getMessage(), (int) ReportErrorCode.correct);
                    // A false result on success falls through and matches neither branch below, so
                    // the prompt is left as checkUserNameFormat set it.
                    if (response.getResult())
                    {
                        this.Invoke(new Action(() =>
                        {
                            ControlHelper.SetErrorPrompt(label_tipAccount, "账户名已存在！");
                        }));
                        return;
                    }
                }

                if (dwSrcID == 2)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_FAILED,
                        response.getMessage(), response.getErrorCode());
                }
            }
            else if (bSrcType == 2)
            {
                // The registration reply carries a LoginEntity Response.
                var response = pContext as Response<LoginEntity>;
                if (dwSrcID == 1)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_REGISTER_SUC, response.getMessage(),
                        (int) ReportErrorCode.correct);
                    // On success the form is released through Invoke, because this event may
                    // arrive off the form's thread.
                    this.Invoke(new Action(Release));
                }
                else if (dwSrcID == 2)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_REGISTER_FAILED, response.getMessage(),
                        response.getErrorCode());
                    this.Invoke(new Action(() =>
                    {
                        // On failure the server's own message is shown as the prompt.
                        ControlHelper.SetErrorPrompt(label_tipAccount, response.getMessage());
                    }));
                }
            }
        }

        public void Release()
        {
            //取消订阅
            tbx_AccountRegister.LostFocus -= Tbx_AccountRegister_LostFocus;

            // These keys match the four Subscibe calls in Init one for one. Unsubscribing before
            // Close stops further replies from reaching a closed form.
            IOC.GetService<IEventEngine>().UnSubscibe(this, 1, 1, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 1, 1, 2);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 1, 2, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 1, 2, 2);
            // Sets IsClosed before hiding and closing the form.
            IsClosed = true;
            this.Hide();
            Close();
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            // Closing by the button follows the same teardown as a successful registration.
            Release();
        }

        /// <summary>
        /// 初始化用户协议link
        /// </summary>
        private void InitPolicyLink()
        {
            // The checkbox handler is attached only when the policy is shown, so a hidden checkbox
            // never changes IsAgreePolicy.
            cbc_PrivacyPolicy.CheckedChanged += cbc_PrivacyPolicy_CheckedChanged;
            ConfigManager configManager = IOC.GetService<ConfigManager>();
            string userProtocolUrl = configManager.getUserProtocal();
            string policyUrl = configManager.getPrivacyPolicy();
            linkLableCustom1.Links.Add(
                new LinkLableCustom.Link()
                {
                    Description = "《远航科技用户协议》、",
                    LinkData = userProtocolUrl,
                    Enabled = true
                });
            linkLableCustom1.Links.Add(
                new LinkLableCustom.Link()
                {
                    Description = "《隐私政策》、",
                    LinkData = policyUrl,
                    Enabled = true,
                });
            // Adds a third link only when configuration asks for the children's policy, so the
            // label holds two or three links.
            if (configManager.needShowChildPolicy())
            {
                string childrenPolicyUrl = configManager.getPrivacyChildren();
                linkLableCustom1.Links.Add(
                    new LinkLableCustom.Link()
                    {
                        Description = "《儿童隐私政策》",
                        LinkData = childrenPolicyUrl,
                        Enabled = true,
                    });
            }

            linkLableCustom1.TextRectWidth = 330; ////行宽度要设定，否则不会换行

            linkLableCustom1.EventSelectLinkHandler += LinkLableCustom1_EventSelectLinkHandler;
        }

        private void LinkLableCustom1_EventSelectLinkHandler(LinkLableCustom.Link obj)
        {
            // LinkData holds the URL string stored in InitPolicyLink, and ViewManager opens it.
            IOC.GetService<ViewManager>().showOpenLink(obj.LinkData.ToString());
        }

        /// <summary>
        /// 复选框状态更改，重新弹出用户协议界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbc_PrivacyPolicy_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking shows the policy view again and withdraws agreement. Setting Unchecked
            // again does not change the state, so it raises no second event.
            if (this.cbc_PrivacyPolicy.CheckState == System.Windows.Forms.CheckState.Unchecked)
            {
                IOC.GetService<ViewManager>().showPrivacyPolicy();
                this.cbc_PrivacyPolicy.CheckState = System.Windows.Forms.CheckState.Unchecked;
                this.IsAgreePolicy = false;
            }
            else
            {
                // Any other state, checked or indeterminate, counts as agreement.
                this.IsAgreePolicy = true;
            }
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it was created and this is an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts as null. Dispose checks for null before using it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AccountRegisterDialog));
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            this.panel_loginType = new System.Windows.Forms.Panel();
            this.label_tipPassword = new System.Windows.Forms.Label();
            this.label_tipAccount = new System.Windows.Forms.Label();
            this.btn_Register = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.tbx_Password = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.tbx_AccountRegister = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.btn_Close = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.ucTextWithHLine_AccountLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.cbc_PrivacyPolicy = new System.Windows.Forms.CheckBox();
            this.linkLableCustom1 = new WinSDK.Client.SDKUI.CommonUI.LinkLableCustom();
            this.panel_loginType.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_loginType
            // 
            this.panel_loginType.Controls.Add(this.label_tipPassword);
            this.panel_loginType.Controls.Add(this.label_tipAccount);
            this.panel_loginType.Controls.Add(this.btn_Register);
            this.panel_loginType.Controls.Add(this.tbx_Password);
            this.panel_loginType.Controls.Add(this.tbx_AccountRegister);
            this.panel_loginType.Location = new System.Drawing.Point(100, 84);
            this.panel_loginType.Name = "panel_loginType";
            this.panel_loginType.Size = new System.Drawing.Size(294, 183);
            this.panel_loginType.TabIndex = 1002;
            // 
            // label_tipPassword
            // 
            this.label_tipPassword.AutoSize = true;
            this.label_tipPassword.ForeColor = System.Drawing.Color.Red;
            this.label_tipPassword.Location = new System.Drawing.Point(264, 74);
            this.label_tipPassword.Name = "label_tipPassword";
            this.label_tipPassword.Size = new System.Drawing.Size(11, 12);
            this.label_tipPassword.TabIndex = 24;
            this.label_tipPassword.Text = "*";
            // 
            // label_tipAccount
            // 
            this.label_tipAccount.AutoSize = true;
            this.label_tipAccount.ForeColor = System.Drawing.Color.Red;
            this.label_tipAccount.Location = new System.Drawing.Point(264, 30);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new System.Drawing.Size(11, 12);
            this.label_tipAccount.TabIndex = 23;
            this.label_tipAccount.Text = "*";
            // 
            // btn_Register
            // 
            this.btn_Register.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_Register.ControlImage = null;
            this.btn_Register.CornerRadius = 8;
            this.btn_Register.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Register.CustomerInformation = null;
            this.btn_Register.EnableBrushbackcolor = false;
            this.btn_Register.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_Register.ForeColor = System.Drawing.Color.White;
            this.btn_Register.Location = new System.Drawing.Point(19, 117);
            this.btn_Register.Name = "btn_Register";
            this.btn_Register.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_Register.Size = new System.Drawing.Size(255, 25);
            this.btn_Register.TabIndex = 22;
            this.btn_Register.Text = "注 册";
            this.btn_Register.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Register.Click += new System.EventHandler(this.btn_Register_Click);
            // 
            // tbx_Password
            // 
            this.tbx_Password.BtnContentBackgroundImage =
                ((System.Drawing.Image) (resources.GetObject("tbx_Password.BtnContentBackgroundImage")));
            this.tbx_Password.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.tbx_Password.ChangeImage = ((System.Drawing.Image) (resources.GetObject("tbx_Password.ChangeImage")));
            this.tbx_Password.DefaultImage = ((System.Drawing.Image) (resources.GetObject("tbx_Password.DefaultImage")));
            this.tbx_Password.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Password.HLineHegiht = 1;
            this.tbx_Password.InputText = "";
            this.tbx_Password.IsAllowShowClearBtnContent = false;
            this.tbx_Password.IsPassword = true;
            this.tbx_Password.IsShowBtnContent = true;
            this.tbx_Password.IsShowClearBtnContent = false;
            this.tbx_Password.IsShowHLine = true;
            this.tbx_Password.IsTextInputEnable = true;
            this.tbx_Password.Location = new System.Drawing.Point(19, 68);
            this.tbx_Password.Name = "tbx_Password";
            this.tbx_Password.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Password.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Password.PromptText = "请输入密码";
            this.tbx_Password.Size = new System.Drawing.Size(238, 25);
            this.tbx_Password.TabIndex = 21;
            this.tbx_Password.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // tbx_AccountRegister
            // 
            this.tbx_AccountRegister.BtnContentBackgroundImage =
                ((System.Drawing.Image) (resources.GetObject("tbx_AccountRegister.BtnContentBackgroundImage")));
            this.tbx_AccountRegister.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_AccountRegister.ChangeImage =
                ((System.Drawing.Image) (resources.GetObject("tbx_AccountRegister.ChangeImage")));
            this.tbx_AccountRegister.DefaultImage =
                ((System.Drawing.Image) (resources.GetObject("tbx_AccountRegister.DefaultImage")));
            this.tbx_AccountRegister.HLineColor = System.Drawing.Color.Gray;
            this.tbx_AccountRegister.HLineHegiht = 1;
            this.tbx_AccountRegister.InputText = "";
            this.tbx_AccountRegister.IsAllowShowClearBtnContent = false;
            this.tbx_AccountRegister.IsPassword = false;
            this.tbx_AccountRegister.IsShowBtnContent = false;
            this.tbx_AccountRegister.IsShowClearBtnContent = false;
            this.tbx_AccountRegister.IsShowHLine = true;
            this.tbx_AccountRegister.IsTextInputEnable = true;
            this.tbx_AccountRegister.Location = new System.Drawing.Point(19, 24);
            this.tbx_AccountRegister.Name = "tbx_AccountRegister";
            this.tbx_AccountRegister.PromptColor = System.Drawing.Color.Gray;
            this.tbx_AccountRegister.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            this.tbx_AccountRegister.PromptText = "请输入账号";
            this.tbx_AccountRegister.Size = new System.Drawing.Size(238, 25);
            this.tbx_AccountRegister.TabIndex = 20;
            this.tbx_AccountRegister.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // btn_Close
            // 
            this.btn_Close.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top |
                                                                           System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Close.ControlImage = null;
            this.btn_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Close.CustomerInformation = null;
            this.btn_Close.EnableBrushbackcolor = false;
            this.btn_Close.Location = new System.Drawing.Point(463, 5);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(25, 25);
            this.btn_Close.TabIndex = 900;
            this.btn_Close.Text = "×";
            this.btn_Close.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // ucTextWithHLine_AccountLogin
            // 
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImage =
                ((System.Drawing.Image) (resources.GetObject("ucTextWithHLine_AccountLogin.BtnContentBackgroundImage")));
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.ucTextWithHLine_AccountLogin.ChangeImage =
                ((System.Drawing.Image) (resources.GetObject("ucTextWithHLine_AccountLogin.ChangeImage")));
            this.ucTextWithHLine_AccountLogin.DefaultImage =
                ((System.Drawing.Image) (resources.GetObject("ucTextWithHLine_AccountLogin.DefaultImage")));
            this.ucTextWithHLine_AccountLogin.HLineColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.HLineHegiht = 3;
            this.ucTextWithHLine_AccountLogin.InputText = "注册账号";
            this.ucTextWithHLine_AccountLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsPassword = false;
            this.ucTextWithHLine_AccountLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowHLine = false;
            this.ucTextWithHLine_AccountLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_AccountLogin.Location = new System.Drawing.Point(203, 44);
            this.ucTextWithHLine_AccountLogin.Name = "ucTextWithHLine_AccountLogin";
            this.ucTextWithHLine_AccountLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_AccountLogin.PromptText = "";
            this.ucTextWithHLine_AccountLogin.Size = new System.Drawing.Size(89, 34);
            this.ucTextWithHLine_AccountLogin.TabIndex = 1001;
            this.ucTextWithHLine_AccountLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbc_PrivacyPolicy
            // 
            this.cbc_PrivacyPolicy.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            this.cbc_PrivacyPolicy.Location = new System.Drawing.Point(6, 289);
            this.cbc_PrivacyPolicy.Name = "cbc_PrivacyPolicy";
            this.cbc_PrivacyPolicy.Size = new System.Drawing.Size(120, 18);
            this.cbc_PrivacyPolicy.TabIndex = 1007;
            this.cbc_PrivacyPolicy.Text = "请阅读并同意相关协议";
            this.cbc_PrivacyPolicy.UseVisualStyleBackColor = true;
            // 
            // linkLableCustom1
            // 
            this.linkLableCustom1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top |
                                                                                  System.Windows.Forms.AnchorStyles.Left) |
                                                                                 System.Windows.Forms.AnchorStyles.Right)));
            this.linkLableCustom1.BackColor = System.Drawing.Color.White;
            this.linkLableCustom1.CustomWidth = 357;
            this.linkLableCustom1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            this.linkLableCustom1.Location = new System.Drawing.Point(132, 284);
            this.linkLableCustom1.Name = "linkLableCustom1";
            this.linkLableCustom1.Size = new System.Drawing.Size(357, 23);
            stringFormat1.Alignment = System.Drawing.StringAlignment.Near;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Near;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.linkLableCustom1.StringFormat = stringFormat1;
            this.linkLableCustom1.TabIndex = 1011;
            this.linkLableCustom1.TextFont = new System.Drawing.Font("宋体", 7F);
            this.linkLableCustom1.TextHeight = 5;
            this.linkLableCustom1.TextRectWidth = 0;
            // 
            // AccountRegisterDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(494, 315);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Controls.Add(this.panel_loginType);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.cbc_PrivacyPolicy);
            this.Controls.Add(this.linkLableCustom1);
            this.Name = "AccountRegisterDialog";
            this.Text = "用户注册";
            this.panel_loginType.ResumeLayout(false);
            this.panel_loginType.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
