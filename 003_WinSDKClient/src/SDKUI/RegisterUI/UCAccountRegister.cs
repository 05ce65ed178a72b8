/*
 * Registers an account from a user-name box and a password box and shows results in the tip label.
 * Init subscribes this control to four event-engine responses: name-exists success and failure,
 * and register success and failure. When the account box loses focus, the name's format is checked
 * and an existence check is sent over HTTP. The register button is gated by IsAgreePolicy; it then
 * validates both fields and hands registerByPassword to IThreadExecuteHelper. Responses come back
 * through OnExecute: an existing name or a failure message is written to the label through Invoke,
 * and success runs CloseAction. Release removes the focus handler and the four subscriptions made
 * in Init.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.RegisterUI
{
    [System.ComponentModel.ToolboxItem(false)]
    public class UCAccountRegister : UserControl, IEventExecuteSink, IEventSink
    {
        /// <summary>
        /// Set by the owner and run by OnExecute after a successful registration. It is called
        /// directly, not through Invoke.
        /// </summary>
        public Action CloseAction;

        //绑定账号
        private bool isBind = false;

        /// <summary>
        /// Report type for the login callback. setAccountRegister sets it to LOGIN_BIND or
        /// LOGIN_REGIST before the request is queued.
        /// </summary>
        private int type = 0;
        /// <summary>
        /// Always set to ETHIRD_TYPE_USER in setAccountRegister before use.
        /// </summary>
        private int loginType = 0;
        private CustomButton btn_Register;
        private UCTextWithHLine tbx_Password;
        private UCTextWithHLine tbx_AccountRegister;
        private Label label_tipAccount;
        private Label label_tipPassword;

        /// <summary>
        /// Set from outside. It gates only the register button; the name check on focus loss runs
        /// regardless of it.
        /// </summary>
        public bool IsAgreePolicy { get; set; }
        /// <summary>
        /// Passed to the login callback through SetIsStorage.
        /// </summary>
        private bool isStoragePermission = false;

        private System.ComponentModel.IContainer components = null;

        public UCAccountRegister()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            //检查通知
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_USERINFO,
                (uint)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_SUC, "AccountRegisterCheckExist");
            // The success and failure ids are subscribed under the same USERINFO source, so both
            // reach OnExecute and are told apart there by dwSrcID.
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_USERINFO,
                (uint)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_FAILED, "AccountRegisterCheckExist");

            //注册通知
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_LOGIN,
                (uint)ResponseEvent.RESPONSE_EVENT_REGISTER_SUC, "AccountRegister");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_LOGIN,
                (uint)ResponseEvent.RESPONSE_EVENT_REGISTER_FAILED, "AccountRegister");

            this.tbx_AccountRegister.LostFocus += Tbx_AccountRegister_LostFocus;

            // Only direct children of type UCTextWithHLine are matched, which here are the account
            // and password boxes.
            foreach (Control c in this.Controls)
            {
                if (c is UCTextWithHLine)
                {
                    UCTextWithHLine uc = c as UCTextWithHLine;
                    uc.IsAllowShowClearBtnContent = true;
                    uc.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        /// <summary>
        /// The clear button is shown only while the box holds text, and is hidden again when the
        /// text becomes null or empty.
        /// </summary>
        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            UCTextWithHLine textbox = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(textbox.InputText))
            {
                textbox.IsShowClearBtnContent = false;
            }
            else
                textbox.IsShowClearBtnContent = true;
        }

        private void Tbx_AccountRegister_LostFocus(object sender, EventArgs e)
        {
            // 失去焦点 fix Bug:无法失去获取事件的焦点，导致状态不会实时更新
            label_tipAccount.Focus();
            // Runs on every focus loss, even when the text has not changed, so each time can send
            // a new request.
            checkUserNameExist();
        }

        private void checkUserNameExist()
        {
            string accountRegister = tbx_AccountRegister.InputText;

            // Tracked before the format check, so empty or malformed names are reported too.
            ReportHelper.track(ReportConstants.REQUEST_CLICK_ACCOUNT_EXIST, ParamsHelper.createParams(ReportConstants.ACCOUNT, accountRegister));

            if (!checkUserNameFormat(accountRegister))
                return;

            // Only this path warns about the network with a message box. setAccountRegister
            // returns silently on the same condition.
            if (!NetWorkHelper.getNetworkStatus())
            {
                MessageBoxHelper.MessageBoxShowError("网络故障，请检查您的网络！", "网络提示");
                return;
            }
            // The callback is tagged with the USERINFO source and the success id; OnExecute
            // matches responses on that pair.
            HttpRequestHelper.checkUserNameExist(accountRegister, new HttpRequestReturnCallback<bool>(ESrcType.ESRC_TYPE_USERINFO, (ushort)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_SUC));
        }

        private bool checkUserNameFormat(string userName)
        {
            if (Utils.TextUtils.isEmpty(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名不能为空！");
                return false;
            }

            if (!MatcherUtils.matchUserName(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名格式不正确！");
                return false;
            }
            // Takes no label argument, so a valid name clears the prompt without naming a target.
            ControlHelper.ClearErrotPrompt();
            return true;
        }

        private bool checkPasswordFormat(string password)
        {
            if (Utils.TextUtils.isEmpty(password))
            {
                // Password errors are also written to label_tipAccount; label_tipPassword keeps
                // only its red asterisk.
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码不能为空！");
                return false;
            }

            if (!Utils.StringUtil.checkPwd(password))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码格式不正确！");
                return false;
            }
            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /// <summary>
        /// Without agreement, only an info box is shown and no field is validated.
        /// </summary>
        private void btn_Register_Click(object sender, EventArgs e)
        {
            if (!this.IsAgreePolicy)
            {
                MessageBoxHelper.MessageBoxShowInfo("请阅读并同意相关的的协议和政策内容", "提示");
            }
            else
                requestRegister();
        }

        private void requestRegister()
        {
            TRACE.DebugLog("requestLogin Account");
            string accountRegister = tbx_AccountRegister.InputText;
            string password = tbx_Password.InputText;
            setAccountRegister(accountRegister, password);
        }

        /// <summary>
        /// Checks run in a fixed order: name, then password, then network. The first failure stops
        /// the request, and the register report is sent only after all three pass.
        /// </summary>
        private void setAccountRegister(string userName, string pass)
        {
            if (!checkUserNameFormat(userName))
                return;

            if (!checkPasswordFormat(pass))
                return;

            if (!NetWorkHelper.getNetworkStatus())
                return;

            ReportHelper.track(ReportConstants.REGISTER_CLICK_REGISTER, ParamsHelper.createParams(ReportConstants.ACCOUNT, userName));

            loginType = (int)EthirdType.ETHIRD_TYPE_USER;
            TRACE.DebugLog(" loginType:" + loginType.ToString() + ",isBind:" + isBind.ToString());
            // isBind decides both the report type and the bind flag passed to registerByPassword.
            if (isBind)
            {
                type = (int)ReportConstants.ELoginType.LOGIN_BIND;
            }
            else
            {
                type = (int)ReportConstants.ELoginType.LOGIN_REGIST;
            }
            // The callback is built and the request sent inside the delegate given to
            // IThreadExecuteHelper. The lambda captures this control, so loginType, type and
            // isStoragePermission are read when the delegate runs, not when it is queued.
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                DefaultLoginCallback callback = new DefaultLoginCallback.Builder()
                .SetUserName(userName)
                .SetPassWord(pass)
                .SetLoginType(loginType)
                .SetReportType(type)
                .SetIsStorage(isStoragePermission)
                .build();
                HttpRequestHelper.registerByPassword(userName, pass, isBind, callback);
            });
        }

        /// <summary>
        /// Dispatches first on source type, then on response id. pContext is cast with as, so a
        /// context of another type gives a null response.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == (int)ESrcType.ESRC_TYPE_USERINFO)
            {
                Response<bool> response = pContext as Response<bool>;
                if (dwSrcID == (ushort)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_SUC)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_SUC, response.getMessage(), 0);
                    // A true result means the name is taken. The prompt is set and handling stops;
                    // a false result leaves the label as it was.
                    if (response.getResult())
                    {
                        // Invoke runs the label update on the control's own thread, whichever
                        // thread delivered the event.
                        this.Invoke(new Action(() =>
                        {
                            ControlHelper.SetErrorPrompt(label_tipAccount, "账户名已存在！");
                        }));
                        return;
                    }
                }

                if (dwSrcID == (ushort)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_FAILED)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_FAILED, response.getMessage(), response.getErrorCode());
                }
            }

            if (bSrcType == (int)ESrcType.ESRC_TYPE_LOGIN)
            {
                Response<LoginEntity> response = pContext as Response<LoginEntity>;
                if (dwSrcID == (ushort)ResponseEvent.RESPONSE_EVENT_REGISTER_SUC)
                {
                    // Reporting is guarded, so an exception there is only logged and CloseAction
                    // still runs.
                    try
                    {
                        ReportHelper.setReport(ReportConstants.REQUEST_REGISTER_SUC, response.getMessage(), 0);
                    }
                    catch (Exception e)
                    {
                        TRACE.DebugLog("Exception 关闭注册界面"+e.Message);
                    }
                    TRACE.DebugLog(" 关闭注册界面");

                    if (CloseAction!=null)
                    {
                        TRACE.DebugLog(" kaishi关闭注册界面 this.InvokeRequired="+this.InvokeRequired);
                        CloseAction();
                    }
                    TRACE.DebugLog(" 关闭注册界面成功");

                }

                if (dwSrcID == (ushort)ResponseEvent.RESPONSE_EVENT_REGISTER_FAILED)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_REGISTER_FAILED, response.getMessage(), response.getErrorCode());

                    
                        // The server's failure message is shown as given, in the account tip
                        // label.
                        this.Invoke(new Action(() =>
                        {
                            ControlHelper.SetErrorPrompt(label_tipAccount, response.getMessage());
                        }));
                }
            }
        }

        /// <summary>
        /// Must be paired with Init. Each UnSubscibe uses the same event, source and id as one of
        /// the four subscriptions made there.
        /// </summary>
        public void Release()
        {
            this.tbx_AccountRegister.LostFocus -= Tbx_AccountRegister_LostFocus;
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_USERINFO,
                (uint)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_SUC);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_USERINFO,
                (uint)ResponseEvent.RESPONSE_EVENT_CHECK_USERNAME_EXIST_FAILED);

            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_LOGIN,
                (uint)ResponseEvent.RESPONSE_EVENT_REGISTER_SUC);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventExecute_Main.EVENT_MAIN_DATABASE, (byte)ESrcType.ESRC_TYPE_LOGIN,
                (uint)ResponseEvent.RESPONSE_EVENT_REGISTER_FAILED);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCAccountRegister));
            this.btn_Register = new CustomButton();
            this.tbx_Password = new UCTextWithHLine();
            this.tbx_AccountRegister = new UCTextWithHLine();
            this.label_tipAccount = new Label();
            this.label_tipPassword = new Label();
            this.SuspendLayout();
            // 
            // btn_Register
            // 
            this.btn_Register.ActiveColor = Color.CadetBlue;
            this.btn_Register.ControlImage = null;
            this.btn_Register.CornerRadius = 8;
            this.btn_Register.Cursor = Cursors.Hand;
            this.btn_Register.CustomerInformation = null;
            this.btn_Register.EnableBrushbackcolor = false;
            this.btn_Register.EnableColor = Color.CadetBlue;
            this.btn_Register.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_Register.ForeColor = Color.White;
            this.btn_Register.Location = new Point(15, 106);
            this.btn_Register.Name = "btn_Register";
            this.btn_Register.OriginalColor = Color.CadetBlue;
            this.btn_Register.Size = new Size(255, 25);
            this.btn_Register.TabIndex = 13;
            this.btn_Register.Text = "注 册";
            this.btn_Register.TextstringAlignment = StringAlignment.Center;
            this.btn_Register.Click += new EventHandler(this.btn_Register_Click);
            // 
            // tbx_Password
            // 
            this.tbx_Password.BtnContentBackgroundImage = ((Image)(resources.GetObject("tbx_Password.BtnContentBackgroundImage")));
            this.tbx_Password.BtnContentBackgroundImageLayout = ImageLayout.Center;
            this.tbx_Password.ChangeImage = ((Image)(resources.GetObject("tbx_Password.ChangeImage")));
            this.tbx_Password.DefaultImage = ((Image)(resources.GetObject("tbx_Password.DefaultImage")));
            this.tbx_Password.HLineColor = Color.Gray;
            this.tbx_Password.HLineHegiht = 1;
            this.tbx_Password.InputText = "";
            this.tbx_Password.IsAllowShowClearBtnContent = false;
            this.tbx_Password.IsPassword = true;
            this.tbx_Password.IsShowBtnContent = true;
            this.tbx_Password.IsShowClearBtnContent = false;
            this.tbx_Password.IsShowHLine = true;
            this.tbx_Password.IsTextInputEnable = true;
            this.tbx_Password.Location = new Point(15, 57);
            this.tbx_Password.Name = "tbx_Password";
            this.tbx_Password.PromptColor = Color.Gray;
            this.tbx_Password.PromptFont = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tbx_Password.PromptText = "请输入密码";
            this.tbx_Password.Size = new Size(238, 25);
            this.tbx_Password.TabIndex = 11;
            this.tbx_Password.TextHorizontalAlignment = HorizontalAlignment.Left;
            // 
            // tbx_AccountRegister
            // 
            this.tbx_AccountRegister.BtnContentBackgroundImage = ((Image)(resources.GetObject("tbx_AccountRegister.BtnContentBackgroundImage")));
            this.tbx_AccountRegister.BtnContentBackgroundImageLayout = ImageLayout.Tile;
            this.tbx_AccountRegister.ChangeImage = ((Image)(resources.GetObject("tbx_AccountRegister.ChangeImage")));
            this.tbx_AccountRegister.DefaultImage = ((Image)(resources.GetObject("tbx_AccountRegister.DefaultImage")));
            this.tbx_AccountRegister.HLineColor = Color.Gray;
            this.tbx_AccountRegister.HLineHegiht = 1;
            this.tbx_AccountRegister.InputText = "";
            this.tbx_AccountRegister.IsAllowShowClearBtnContent = false;
            this.tbx_AccountRegister.IsPassword = false;
            this.tbx_AccountRegister.IsShowBtnContent = false;
            this.tbx_AccountRegister.IsShowClearBtnContent = false;
            this.tbx_AccountRegister.IsShowHLine = true;
            this.tbx_AccountRegister.IsTextInputEnable = true;
            this.tbx_AccountRegister.Location = new Point(15, 13);
            this.tbx_AccountRegister.Name = "tbx_AccountRegister";
            this.tbx_AccountRegister.PromptColor = Color.Gray;
            this.tbx_AccountRegister.PromptFont = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tbx_AccountRegister.PromptText = "请输入账号";
            this.tbx_AccountRegister.Size = new Size(238, 25);
            this.tbx_AccountRegister.TabIndex = 10;
            this.tbx_AccountRegister.TextHorizontalAlignment = HorizontalAlignment.Left;
            // 
            // label_tipAccount
            // 
            this.label_tipAccount.AutoSize = true;
            this.label_tipAccount.ForeColor = Color.Red;
            this.label_tipAccount.Location = new Point(260, 19);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new Size(11, 12);
            this.label_tipAccount.TabIndex = 18;
            this.label_tipAccount.Text = "*";
            // 
            // label_tipPassword
            // 
            this.label_tipPassword.AutoSize = true;
            this.label_tipPassword.ForeColor = Color.Red;
            this.label_tipPassword.Location = new Point(260, 63);
            this.label_tipPassword.Name = "label_tipPassword";
            this.label_tipPassword.Size = new Size(11, 12);
            this.label_tipPassword.TabIndex = 19;
            this.label_tipPassword.Text = "*";
            // 
            // UCAccountRegister
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.Controls.Add(this.label_tipPassword);
            this.Controls.Add(this.label_tipAccount);
            this.Controls.Add(this.btn_Register);
            this.Controls.Add(this.tbx_Password);
            this.Controls.Add(this.tbx_AccountRegister);
            this.Name = "UCAccountRegister";
            this.Size = new Size(284, 147);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
