using System;
using System.Windows.Forms;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.LoginUI
{
    [global::System.ComponentModel.ToolboxItem(false)]
    public class UCPhoneLogin : UserControl, IEventExecuteSink, IEventSink
    {
        public Action CloseAction;
        private CommonUI.CustomButton btn_login;
        private CommonUI.CustomButton btn_CodeIdentifying;
        private System.Windows.Forms.Button btn_OneKeyLogin;
        private CommonUI.UCTextWithHLine tbx_Captcha;
        private CommonUI.UCTextWithHLine tbx_Phone;
        private System.Windows.Forms.Label label_PhoneTip;
        private System.Windows.Forms.Label lbl_CaptchaTip;

        private System.ComponentModel.IContainer components = null;
        public UCPhoneLogin()
        {
            InitializeComponent();

            ReportHelper.track(ReportConstants.SHOW_PHONE_LOGIN_UI);

            tbx_Phone.InputText = Q1SpUtils.getSavePhone();
            Init();
        }

        private void guestLogin()
        {
            ReportHelper.track(ReportConstants.PHONE_LOGIN_CLICK_VISITOR_LOGIN);
            if (!NetWorkHelper.getNetworkStatus())
                return;
            CloseAction();
            var callback = new DefaultLoginCallback.Builder().SetLoginType((int)LoginType.GUEST)
                .build();

            HttpRequestHelper.guestLogin(callback);
        }

        private void requestLogin()
        {
            TRACE.DebugLog("requestLogin mType: Phone");
            var phone = tbx_Phone.InputText;
            var captcha = tbx_Captcha.InputText;
            if (MatcherUtils.isNumber11(phone))
            {
                phone = StringUtil.getStarMobile(phone);
            }


            ReportHelper.track(ReportConstants.PHONE_CLICK_LOGIN, ParamsHelper.createParams(ReportConstants.MOBILE, phone));

            setPhoneLogin();
        }

        private void setPhoneLogin()
        {
            var phoneNumber = tbx_Phone.InputText;
            var captcha = tbx_Captcha.InputText;
            if (!checkCaptcha(captcha))
                return;
            if (!NetWorkHelper.getNetworkStatus())
                return;

            ReportHelper.track(ReportConstants.PHONE_CLICK_LOGIN, ParamsHelper.createParams(ReportConstants.MOBILE, StringUtil.getStarMobile(phoneNumber)));
            
            var instance = Q1Sdk.sharedInstance();
            var executeHelper = IOC.GetService<IThreadExecuteHelper>();
            executeHelper.AddMethod(() =>
            {
                var isBind = instance.getSharedParams<bool>("isBind", false);
                var callback = new DefaultLoginCallback.Builder().SetUserName(phoneNumber).SetPassWord("")
                     .SetLoginType((int)LoginType.PHONE)
                     .build();
                HttpRequestHelper.loginByCaptcha(phoneNumber, captcha, isBind, callback);
                instance.removeSharedParams("isBind");
            });
        }

        private void Init()
        {

            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)MainCmdID.CMD_TCP_ASSIST, (byte)SubCmdID.SUB_S_REGISTER_INPUTTED, 1, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)MainCmdID.CMD_TCP_ASSIST, (byte)SubCmdID.SUB_S_REGISTER_INPUTTED, 2, "AccountRegisterCheckExist");

            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)MainCmdID.CMD_TCP_ACCOUNTS, (byte)SubCmdID.SUB_C_CHECK_CELLPHONE, 1, "AccountRegisterCheckExist"); IOC.GetService<IEventEngine>().Subscibe(this, (ushort)MainCmdID.CMD_TCP_ACCOUNTS, (byte)SubCmdID.SUB_C_CHECK_CELLPHONE, 2, "AccountRegisterCheckExist");

            tbx_Phone.LostFocus += Tbx_Phone_LostFocus;

            foreach (var item in Controls)
            {
                if (item is CommonUI.UCTextWithHLine)
                {
                    CommonUI.UCTextWithHLine input = item as CommonUI.UCTextWithHLine;
                    input.IsAllowShowClearBtnContent = true;
                    input.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            var textBox = sender as CommonUI.UCTextWithHLine;
            if (string.IsNullOrEmpty(textBox.InputText))
            {
                textBox.IsShowClearBtnContent = false;
            }
            else
                textBox.IsShowClearBtnContent = true;
        }

        private void Tbx_Phone_LostFocus(object sender, EventArgs e)
        {
            label_PhoneTip.Focus();
            var phoneNumber = tbx_Phone.InputText;
            checkPhone(phoneNumber);
        }

        private void getCaptcha()
        {
            var phoneNumber = tbx_Phone.InputText;
            if (!checkPhone(phoneNumber))
            {
                return;
            }
            if (!NetWorkHelper.getNetworkStatus())
                return;
            int codeType = 1;
            ReportHelper.track(ReportConstants.PHONE_CLICK_CAPTCHA, ParamsHelper.createParams(ReportConstants.MOBILE, phoneNumber));
            HttpRequestHelper.getCaptcha(phoneNumber, codeType, new DefaultCodeCallback(codeType, btn_CodeIdentifying));
        }

        private bool checkCaptcha(string captcha)
        {
            var phoneNumber = tbx_Phone.InputText;
            if (!checkPhone(phoneNumber))
            {
                return false;
            }
            if (TextUtils.isEmpty(captcha))
            {
                ControlHelper.SetErrorPrompt(lbl_CaptchaTip, "手机验证码不能为空！");
                return false;
            }
            else
            {
                ControlHelper.ClearErrotPrompt();
                return true;
            }
        }

        private bool checkPhone(string phoneNumber)
        {
            if (TextUtils.isEmpty(phoneNumber))
            {
                ControlHelper.SetErrorPrompt(label_PhoneTip, "手机号不能为空！");
                return false;
            }

            if (!MatcherUtils.isNumber11(phoneNumber))
            {
                ControlHelper.SetErrorPrompt(label_PhoneTip, "请输入正确的手机号！");
                return false;
            }
            else
            {
                ControlHelper.ClearErrotPrompt();
                return true;
            }
        }


        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MainCmdID.CMD_TCP_ASSIST, (byte)SubCmdID.SUB_S_REGISTER_INPUTTED, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MainCmdID.CMD_TCP_ASSIST, (byte)SubCmdID.SUB_S_REGISTER_INPUTTED, 2);

            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MainCmdID.CMD_TCP_ACCOUNTS, (byte)SubCmdID.SUB_C_CHECK_CELLPHONE, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MainCmdID.CMD_TCP_ACCOUNTS, (byte)SubCmdID.SUB_C_CHECK_CELLPHONE, 2);

            tbx_Phone.LostFocus -= Tbx_Phone_LostFocus;
        }

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (wEventID == (ushort)MainCmdID.CMD_TCP_ASSIST) //辅助消息
            {
                if (bSrcType == (byte)SubCmdID.SUB_S_REGISTER_INPUTTED)
                {
                    if (dwSrcID == 1)
                    {
                        return;
                    }
                    if (dwSrcID == 2)
                    {
                        Response<bool> result = pContext as Response<bool>;
                        this.Invoke(new Action(() =>
                        {
                            ControlHelper.SetErrorPrompt(lbl_CaptchaTip, result.message);

                        }));
                        return;
                    }
                }
            }

            if (wEventID == (ushort)MainCmdID.CMD_TCP_ACCOUNTS)
            {
                if (bSrcType == (byte)SubCmdID.SUB_C_CHECK_CELLPHONE)
                {
                    if (dwSrcID == 1)
                    {
                        //记住登陆信息
                        this.Invoke(new Action(() =>
                        {
                            var phone = tbx_Phone.InputText;
                            Q1SpUtils.savePhone(phone);
                            CloseAction();
                        }));
                        return;
                    }
                    if (dwSrcID == 2)
                    {
                        Response<LoginEntity> result = pContext as Response<LoginEntity>;
                        this.Invoke(new Action(() =>
                        {
                            ControlHelper.SetErrorPrompt(label_PhoneTip, result.message);

                        }));
                        return;
                    }
                }
            }
        }
        private void btn_CodeIdentifying_Click(object sender, EventArgs e)
        {
            getCaptcha();
        }

        private void btn_login_Click(object sender, EventArgs e)
        {
            if (Q1SpUtils.getPolicy("SelectPolicy", 0) == 0)
            {
                MessageBoxHelper.MessageBoxShowInfo("请阅读并同意相关的的协议和政策内容", "提示");
                return;
            }
            requestLogin();
        }

        private void btn_OneKeyLogin_Click(object sender, EventArgs e)
        {
            if (Q1SpUtils.getPolicy("SelectPolicy", 0) == 0)
            {
                MessageBoxHelper.MessageBoxShowInfo("请阅读并同意相关的的协议和政策内容", "提示");
                return;
            }

            guestLogin();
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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCPhoneLogin));
            this.btn_login = new CommonUI.CustomButton();
            this.btn_CodeIdentifying = new CommonUI.CustomButton();
            this.btn_OneKeyLogin = new System.Windows.Forms.Button();
            this.tbx_Captcha = new CommonUI.UCTextWithHLine();
            this.tbx_Phone = new CommonUI.UCTextWithHLine();
            this.label_PhoneTip = new System.Windows.Forms.Label();
            this.lbl_CaptchaTip = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // btn_login
            //
            this.btn_login.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_login.ControlImage = null;
            this.btn_login.CornerRadius = 8;
            this.btn_login.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_login.CustomerInformation = null;
            this.btn_login.EnableBrushbackcolor = false;
            this.btn_login.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_login.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_login.ForeColor = System.Drawing.Color.White;
            this.btn_login.Location = new System.Drawing.Point(17, 107);
            this.btn_login.Name = "btn_login";
            this.btn_login.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_login.Size = new System.Drawing.Size(255, 25);
            this.btn_login.TabIndex = 8;
            this.btn_login.Text = "登 录";
            this.btn_login.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_login.Click += new System.EventHandler(this.btn_login_Click);
            //
            // btn_CodeIdentifying
            //
            this.btn_CodeIdentifying.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_CodeIdentifying.ControlImage = null;
            this.btn_CodeIdentifying.CornerRadius = 8;
            this.btn_CodeIdentifying.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_CodeIdentifying.CustomerInformation = null;
            this.btn_CodeIdentifying.EnableBrushbackcolor = false;
            this.btn_CodeIdentifying.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_CodeIdentifying.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_CodeIdentifying.ForeColor = System.Drawing.Color.White;
            this.btn_CodeIdentifying.Location = new System.Drawing.Point(158, 58);
            this.btn_CodeIdentifying.Name = "btn_CodeIdentifying";
            this.btn_CodeIdentifying.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_CodeIdentifying.Size = new System.Drawing.Size(114, 25);
            this.btn_CodeIdentifying.TabIndex = 7;
            this.btn_CodeIdentifying.Text = "获取短信验证码";
            this.btn_CodeIdentifying.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_CodeIdentifying.Click += new System.EventHandler(this.btn_CodeIdentifying_Click);
            //
            // btn_OneKeyLogin
            //
            this.btn_OneKeyLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_OneKeyLogin.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btn_OneKeyLogin.FlatAppearance.BorderSize = 0;
            this.btn_OneKeyLogin.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btn_OneKeyLogin.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btn_OneKeyLogin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_OneKeyLogin.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_OneKeyLogin.Location = new System.Drawing.Point(195, 134);
            this.btn_OneKeyLogin.Name = "btn_OneKeyLogin";
            this.btn_OneKeyLogin.Size = new System.Drawing.Size(77, 23);
            this.btn_OneKeyLogin.TabIndex = 9;
            this.btn_OneKeyLogin.Text = "一键试玩";
            this.btn_OneKeyLogin.UseVisualStyleBackColor = true;
            this.btn_OneKeyLogin.Click += new System.EventHandler(this.btn_OneKeyLogin_Click);
            //
            // tbx_Captcha
            //
            this.tbx_Captcha.BtnContentBackgroundImage = (System.Drawing.Image)(resources.GetObject("tbx_Captcha.BtnContentBackgroundImage"));
            this.tbx_Captcha.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Captcha.ChangeImage = (System.Drawing.Image)(resources.GetObject("tbx_Captcha.ChangeImage"));
            this.tbx_Captcha.DefaultImage = (System.Drawing.Image)(resources.GetObject("tbx_Captcha.DefaultImage"));
            this.tbx_Captcha.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Captcha.HLineHegiht = 1;
            this.tbx_Captcha.InputText = "";
            this.tbx_Captcha.IsAllowShowClearBtnContent = false;
            this.tbx_Captcha.IsPassword = false;
            this.tbx_Captcha.IsShowBtnContent = false;
            this.tbx_Captcha.IsShowClearBtnContent = false;
            this.tbx_Captcha.IsShowHLine = true;
            this.tbx_Captcha.IsTextInputEnable = true;
            this.tbx_Captcha.Location = new System.Drawing.Point(17, 58);
            this.tbx_Captcha.Name = "tbx_Captcha";
            this.tbx_Captcha.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Captcha.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Captcha.PromptText = "请输入短信验证码";
            this.tbx_Captcha.Size = new System.Drawing.Size(115, 25);
            this.tbx_Captcha.TabIndex = 6;
            this.tbx_Captcha.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            //
            // tbx_Phone
            //
            this.tbx_Phone.BtnContentBackgroundImage = (System.Drawing.Image)(resources.GetObject("tbx_Phone.BtnContentBackgroundImage"));
            this.tbx_Phone.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Phone.ChangeImage = (System.Drawing.Image)(resources.GetObject("tbx_Phone.ChangeImage"));
            this.tbx_Phone.DefaultImage = (System.Drawing.Image)(resources.GetObject("tbx_Phone.DefaultImage"));
            this.tbx_Phone.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Phone.HLineHegiht = 1;
            this.tbx_Phone.InputText = "";
            this.tbx_Phone.IsAllowShowClearBtnContent = false;
            this.tbx_Phone.IsPassword = false;
            this.tbx_Phone.IsShowBtnContent = false;
            this.tbx_Phone.IsShowClearBtnContent = false;
            this.tbx_Phone.IsShowHLine = true;
            this.tbx_Phone.IsTextInputEnable = true;
            this.tbx_Phone.Location = new System.Drawing.Point(17, 14);
            this.tbx_Phone.Name = "tbx_Phone";
            this.tbx_Phone.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Phone.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Phone.PromptText = "请输入手机号(手机新用户可直接登录)";
            this.tbx_Phone.Size = new System.Drawing.Size(230, 25);
            this.tbx_Phone.TabIndex = 5;
            this.tbx_Phone.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            //
            // label_PhoneTip
            //
            this.label_PhoneTip.AutoSize = true;
            this.label_PhoneTip.ForeColor = System.Drawing.Color.Red;
            this.label_PhoneTip.Location = new System.Drawing.Point(253, 20);
            this.label_PhoneTip.Name = "label_PhoneTip";
            this.label_PhoneTip.Size = new System.Drawing.Size(11, 12);
            this.label_PhoneTip.TabIndex = 20;
            this.label_PhoneTip.Text = "*";
            //
            // lbl_CaptchaTip
            //
            this.lbl_CaptchaTip.AutoSize = true;
            this.lbl_CaptchaTip.ForeColor = System.Drawing.Color.Red;
            this.lbl_CaptchaTip.Location = new System.Drawing.Point(137, 64);
            this.lbl_CaptchaTip.Name = "lbl_CaptchaTip";
            this.lbl_CaptchaTip.Size = new System.Drawing.Size(11, 12);
            this.lbl_CaptchaTip.TabIndex = 21;
            this.lbl_CaptchaTip.Text = "*";
            //
            // UCPhoneLogin
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lbl_CaptchaTip);
            this.Controls.Add(this.label_PhoneTip);
            this.Controls.Add(this.btn_login);
            this.Controls.Add(this.btn_CodeIdentifying);
            this.Controls.Add(this.btn_OneKeyLogin);
            this.Controls.Add(this.tbx_Captcha);
            this.Controls.Add(this.tbx_Phone);
            this.Name = "UCPhoneLogin";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion


    }
}
