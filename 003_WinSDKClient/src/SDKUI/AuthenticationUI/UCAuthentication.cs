/*
 * Shows a real-name verification panel where the user enters a name and an ID card number. On
 * submit, the name is checked locally and then the ID card, and if the network is up the request
 * is queued on a worker thread through IThreadExecuteHelper. The outcome arrives through the event
 * engine: OnExecute handles source type 5 with source ID 1 as success and 2 as failure, the same
 * pairs Init subscribes to. Results go to CallbackManager and, on success, to SuccessAction. The
 * owner must call Release to drop both subscriptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using WinSDK.Client;
using WinSDK.Client.SDKUI;

namespace WinSDK.Client.SDKUI.AuthenticationUI
{
    [ToolboxItem(false)]
    public class UCAuthentication : UserControl, IEventExecuteSink
    {
        /// <summary>
        /// Invoked from OnExecute after a success event, once setResult has run; a null value is
        /// skipped.
        /// </summary>
        public Action SuccessAction;
        /// <summary>
        /// Invoked only by the skip button; a null value is skipped.
        /// </summary>
        public Action CloseAction;
        /// <summary>
        /// Written by checkIDCardValidation and passed to setResult on both success and failure, so
        /// it holds the age from the last ID check that got past the format checks.
        /// </summary>
        int age;

        private CustomButton btn_Authentication;
        private Button btn_NotAuthentication;
        private UCTextWithHLine tbx_IDCard;
        private UCTextWithHLine tbx_RealName;
        private Label label_tipIdCard;
        private Label label_tipRealname;
        private Label lbl_SecurityTip;
        private IContainer components = null;

        /// <summary>
        /// Init must follow InitializeComponent because it walks Controls, which is empty until the
        /// designer code adds the text boxes. Passing false hides the skip button.
        /// </summary>
        public UCAuthentication(Boolean isShowNextTime = true)
        {
            InitializeComponent();
            if (!isShowNextTime)
            {
                this.btn_NotAuthentication.Visible = false;
            }
            Init();
        }

        private void Init()
        {
            // Release removes exactly these two subscriptions.
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 5, 1u, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 5, 2u, "AccountRegisterCheckExist");
            foreach (Control c in this.Controls)
            {
                if (c is UCTextWithHLine)
                {
                    UCTextWithHLine tbx = c as UCTextWithHLine;
                    tbx.IsAllowShowClearBtnContent = true;
                    tbx.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        /// <summary>
        /// Shows the clear button only while the box holds text.
        /// </summary>
        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            UCTextWithHLine tbx = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(tbx.InputText))
            {
                tbx.IsShowClearBtnContent = false;
            }
            else
                tbx.IsShowClearBtnContent = true;
        }

        /// <summary>
        /// Runs four checks in order: empty, format, age computable, and age above 8. The first
        /// failure writes its message to the ID prompt label and returns false. An age of 8 is
        /// rejected and an age of 9 passes. As a side effect, this sets the age field.
        /// </summary>
        private Boolean checkIDCardValidation()
        {
            string idCard = tbx_IDCard.InputText;
            if (TextUtils.isEmpty(idCard))
            {
                ControlHelper.SetErrorPrompt(label_tipIdCard, "身份证不能为空！");
                return false;
            }
            if (!MatcherUtils.personIdValidation(idCard))
            {
                ControlHelper.SetErrorPrompt(label_tipIdCard, "身份证格式不正确！");
                return false;
            }
            if (!StringUtil.getAgeIsValidation(idCard))
            {
                ControlHelper.SetErrorPrompt(label_tipIdCard, "身份证年龄无法认证！");
                return false;
            }
            age = StringUtil.getAgeByIdCard(idCard);
            if (age <= 8)
            {
                ControlHelper.SetErrorPrompt(label_tipIdCard, "身份证年龄未满8周岁，无法认证！");
                return false;
            }
            ControlHelper.ClearErrotPrompt();
            return true;
        }

        private Boolean checkNameValidation()
        {
            string name = tbx_RealName.InputText;
            if (TextUtils.isEmpty(name))
            {
                ControlHelper.SetErrorPrompt(label_tipRealname, "姓名不能为空！");
                return false;
            }
            if (!MatcherUtils.isVaildationName(name))
            {
                ControlHelper.SetErrorPrompt(label_tipRealname, "姓名格式不正确！");
                return false;
            }
            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /// <summary>
        /// The name is validated first, so ID card errors appear only once the name passes. With no
        /// network the method returns without any prompt. The name and ID values read here are the
        /// ones captured by the queued request.
        /// </summary>
        private void authentication()
        {
            String name = tbx_RealName.InputText;
            String idCard = tbx_IDCard.InputText;
            if (!checkNameValidation())
            {
                return;
            }
            if (!checkIDCardValidation())
            {
                return;
            }
            if (!NetWorkHelper.getNetworkStatus()) return;
            // No result is returned here; it comes back later through OnExecute.
            IOC.GetService<IThreadExecuteHelper>().AddMethod((System.Action)(() =>
            {
                HttpRequestHelper.idAuth(name, idCard, new HttpRequestReturnCallback<string>(1, 5));
            }));
        }

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == 5)
            {
                // If pContext is not a Response<string>, the as cast gives null.
                Response<string> response = pContext as Response<string>;
                if (dwSrcID == 1)
                {
                    // The online-time report and session refresh are queued, so setResult and
                    // SuccessAction below run without waiting for them.
                    IOC.GetService<IThreadExecuteHelper>().AddMethod((System.Action)(() =>
                    {
                        IOC.GetService<OnlineTimeManager>().reportOnlineTimeInternal();
                        ReportHelper.setReport(ReportConstants.REQUEST_REAL_AUTH_SUC, response.getMessage(), 0);
                        // 认证成功后重新刷新session
                        DefaultLoginCallback callback = new DefaultLoginCallback.Builder()
                           .SetIsAuth(true)
                           .build();
                        HttpRequestHelper.refreshSession(callback, true);
                    }));
                    // A success is reported with code 0.
                    setResult(0, response.message, age);
                    if (SuccessAction != null)
                    {
                        SuccessAction.Invoke();
                    }
                }
                else if (dwSrcID == 2)
                {
                    setResult(response.errorCode, response.message, age);
                    ReportHelper.setReport(ReportConstants.REQUEST_REAL_AUTH_FAILED, response.getMessage(), response.getErrorCode());
                    // Invoke moves the prompt update onto the control's thread, while setResult
                    // and the report above run on the caller's thread.
                    this.Invoke((System.Action)(() =>
                    {
                        ControlHelper.SetErrorPrompt(label_tipIdCard, response.getMessage());
                    }));
                }
            }
        }

        /// <summary>
        /// Packs the code, message and age into an AuthResult and hands it to the CallbackManager
        /// instance.
        /// </summary>
        private void setResult(int code, String msg, int age)
        {
            AuthResult result = new AuthResult();
            result.setResult(code);
            result.setMessage(msg);
            result.setAge(age);
            CallbackManager.getInstance().onAuthResult(result);
        }


        /// <summary>
        /// Dispose does not unsubscribe, so the owner must call this to stop event delivery to this
        /// control.
        /// </summary>
        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, 1, 5, 1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 1, 5, 2u);
        }

        private void btn_Authentication_Click(object sender, System.EventArgs e)
        {
            // The click is tracked before validation, so clicks that fail validation are reported
            // too.
            ReportHelper.track(ReportConstants.AUTH_CLICK_AUTH_CONFIRM, ParamsHelper.createParams().build());
            authentication();
        }

        private void btn_NotAuthentication_Click(object sender, System.EventArgs e)
        {
            if (CloseAction != null)
            {
                CloseAction.Invoke();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both text boxes start with the clear button disallowed; Init enables it after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UCAuthentication));
            this.btn_Authentication = new CustomButton();
            this.btn_NotAuthentication = new Button();
            this.tbx_IDCard = new UCTextWithHLine();
            this.tbx_RealName = new UCTextWithHLine();
            this.label_tipIdCard = new Label();
            this.label_tipRealname = new Label();
            this.lbl_SecurityTip = new Label();
            this.SuspendLayout();
            // 
            // btn_Authentication
            // 
            this.btn_Authentication.ActiveColor = Color.CadetBlue;
            this.btn_Authentication.ControlImage = null;
            this.btn_Authentication.CornerRadius = 8;
            this.btn_Authentication.Cursor = Cursors.Hand;
            this.btn_Authentication.CustomerInformation = null;
            this.btn_Authentication.EnableBrushbackcolor = false;
            this.btn_Authentication.EnableColor = Color.CadetBlue;
            this.btn_Authentication.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.btn_Authentication.ForeColor = Color.White;
            this.btn_Authentication.Location = new Point(15, 144);
            this.btn_Authentication.Name = "btn_Authentication";
            this.btn_Authentication.OriginalColor = Color.CadetBlue;
            this.btn_Authentication.Size = new Size(255, 25);
            this.btn_Authentication.TabIndex = 13;
            this.btn_Authentication.Text = "提交认证";
            this.btn_Authentication.TextstringAlignment = StringAlignment.Center;
            this.btn_Authentication.Click += new EventHandler(this.btn_Authentication_Click);
            // 
            // btn_NotAuthentication
            // 
            this.btn_NotAuthentication.Cursor = Cursors.Hand;
            this.btn_NotAuthentication.FlatAppearance.BorderColor = Color.White;
            this.btn_NotAuthentication.FlatAppearance.BorderSize = 0;
            this.btn_NotAuthentication.FlatAppearance.MouseDownBackColor = Color.White;
            this.btn_NotAuthentication.FlatAppearance.MouseOverBackColor = Color.White;
            this.btn_NotAuthentication.FlatStyle = FlatStyle.Flat;
            this.btn_NotAuthentication.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.btn_NotAuthentication.ForeColor = SystemColors.MenuHighlight;
            this.btn_NotAuthentication.Location = new Point(193, 171);
            this.btn_NotAuthentication.Name = "btn_NotAuthentication";
            this.btn_NotAuthentication.Size = new Size(77, 23);
            this.btn_NotAuthentication.TabIndex = 14;
            this.btn_NotAuthentication.Text = "暂不认证";
            this.btn_NotAuthentication.UseVisualStyleBackColor = true;
            this.btn_NotAuthentication.Click += new EventHandler(this.btn_NotAuthentication_Click);
            // 
            // tbx_IDCard
            // 
            this.tbx_IDCard.BtnContentBackgroundImage = ((Image)(resources.GetObject("tbx_IDCard.BtnContentBackgroundImage")));
            this.tbx_IDCard.BtnContentBackgroundImageLayout = ImageLayout.Center;
            this.tbx_IDCard.ChangeImage = ((Image)(resources.GetObject("tbx_IDCard.ChangeImage")));
            this.tbx_IDCard.DefaultImage = ((Image)(resources.GetObject("tbx_IDCard.DefaultImage")));
            this.tbx_IDCard.HLineColor = Color.Gray;
            this.tbx_IDCard.HLineHegiht = 1;
            this.tbx_IDCard.InputText = "";
            this.tbx_IDCard.IsAllowShowClearBtnContent = false;
            this.tbx_IDCard.IsPassword = false;
            this.tbx_IDCard.IsShowBtnContent = false;
            this.tbx_IDCard.IsShowClearBtnContent = false;
            this.tbx_IDCard.IsShowHLine = true;
            this.tbx_IDCard.IsTextInputEnable = true;
            this.tbx_IDCard.Location = new Point(15, 106);
            this.tbx_IDCard.Name = "tbx_IDCard";
            this.tbx_IDCard.PromptColor = Color.Gray;
            this.tbx_IDCard.PromptFont = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tbx_IDCard.PromptText = "请输入身份证号码";
            this.tbx_IDCard.Size = new Size(244, 25);
            this.tbx_IDCard.TabIndex = 11;
            this.tbx_IDCard.TextHorizontalAlignment = HorizontalAlignment.Left;
            // 
            // tbx_RealName
            // 
            this.tbx_RealName.BtnContentBackgroundImage = ((Image)(resources.GetObject("tbx_RealName.BtnContentBackgroundImage")));
            this.tbx_RealName.BtnContentBackgroundImageLayout = ImageLayout.Tile;
            this.tbx_RealName.ChangeImage = ((Image)(resources.GetObject("tbx_RealName.ChangeImage")));
            this.tbx_RealName.DefaultImage = ((Image)(resources.GetObject("tbx_RealName.DefaultImage")));
            this.tbx_RealName.HLineColor = Color.Gray;
            this.tbx_RealName.HLineHegiht = 1;
            this.tbx_RealName.InputText = "";
            this.tbx_RealName.IsAllowShowClearBtnContent = false;
            this.tbx_RealName.IsPassword = false;
            this.tbx_RealName.IsShowBtnContent = false;
            this.tbx_RealName.IsShowClearBtnContent = false;
            this.tbx_RealName.IsShowHLine = true;
            this.tbx_RealName.IsTextInputEnable = true;
            this.tbx_RealName.Location = new Point(15, 62);
            this.tbx_RealName.Name = "tbx_RealName";
            this.tbx_RealName.PromptColor = Color.Gray;
            this.tbx_RealName.PromptFont = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tbx_RealName.PromptText = "请输入真实姓名";
            this.tbx_RealName.Size = new Size(244, 25);
            this.tbx_RealName.TabIndex = 10;
            this.tbx_RealName.TextHorizontalAlignment = HorizontalAlignment.Left;
            // 
            // label_tipIdCard
            // 
            this.label_tipIdCard.AutoSize = true;
            this.label_tipIdCard.ForeColor = Color.Red;
            this.label_tipIdCard.Location = new Point(265, 112);
            this.label_tipIdCard.Name = "label_tipIdCard";
            this.label_tipIdCard.Size = new Size(11, 12);
            this.label_tipIdCard.TabIndex = 16;
            this.label_tipIdCard.Text = "*";
            // 
            // label_tipRealname
            // 
            this.label_tipRealname.AutoSize = true;
            this.label_tipRealname.ForeColor = Color.Red;
            this.label_tipRealname.Location = new Point(265, 68);
            this.label_tipRealname.Name = "label_tipRealname";
            this.label_tipRealname.Size = new Size(11, 12);
            this.label_tipRealname.TabIndex = 17;
            this.label_tipRealname.Text = "*";
            // 
            // lbl_SecurityTip
            // 
            this.lbl_SecurityTip.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.lbl_SecurityTip.ForeColor = SystemColors.ControlDarkDark;
            this.lbl_SecurityTip.Location = new Point(3, 9);
            this.lbl_SecurityTip.Name = "lbl_SecurityTip";
            this.lbl_SecurityTip.Size = new Size(273, 46);
            this.lbl_SecurityTip.TabIndex = 1005;
            this.lbl_SecurityTip.Text = "  根据国家新闻出版署《关于防止未成年人沉迷网络游戏的通知》，所有游戏用户（含未成年人）均须实名认证，请确保认证信息真实有效。";
            // 
            // UCAuthentication
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.Controls.Add(this.lbl_SecurityTip);
            this.Controls.Add(this.label_tipRealname);
            this.Controls.Add(this.label_tipIdCard);
            this.Controls.Add(this.btn_Authentication);
            this.Controls.Add(this.btn_NotAuthentication);
            this.Controls.Add(this.tbx_IDCard);
            this.Controls.Add(this.tbx_RealName);
            this.Name = "UCAuthentication";
            this.Size = new Size(284, 198);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
