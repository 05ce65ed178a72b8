/*
 * Asks the current user to set a login password, sends it on a background thread, and handles the
 * server's answer through the event engine. Submit validates the text, checks the network and
 * queues HttpRequestHelper.changePassword. The result arrives in OnExecute. On success it queues a
 * session refresh with the user name and the new password, then closes the form. On failure it
 * shows the server message next to the box. Skipping closes the form and queues the authentication
 * hint.
 */
using System;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.LoginUI
{
    public class SettingPassDialog : BaseForm, IEventExecuteSink, IEventSink
    {

        private System.Windows.Forms.Button btn_NextTime;
        private CustomButton btn_Submit;
        private System.Windows.Forms.Label label_tipPassword;
        private WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine tbx_Password;
        private WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine ucTextWithHLine_AccountLogin;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SettingPassDialog()
        {
            InitializeComponent();
            ReportHelper.track(ReportConstants.SHOW_SET_PW_UI);
            Init();
        }

        /// <summary>
        /// OnExecute handles source type 3 with IDs 1 and 2, which are the values subscribed here.
        /// </summary>
        private void Init()
        {
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 3, 1, "SettingPassDialog");
            IOC.GetService<IEventEngine>().Subscibe(this, 1, 3, 2, "SettingPassDialog");
        }

        /// <summary>
        /// Returns true only for non-empty text that passes StringUtil.checkPwd. Empty input sets
        /// its prompt and then falls through to the final return false.
        /// </summary>
        private bool checkPasswordFormat(string password)
        {
            if (TextUtils.isEmpty(password))
            {
                ControlHelper.SetErrorPrompt(label_tipPassword, "密码不能为空！");
            }
            else if (!StringUtil.checkPwd(password))
            {
                ControlHelper.SetErrorPrompt(label_tipPassword, "密码格式不正确！");
                return false;
            }
            else
            {
                ControlHelper.ClearErrotPrompt();
                return true;
            }
            return false;
        }

        private void setPass()
        {
            // Read on the UI thread before queuing, so the background task uses this value without
            // touching the control.
            string mPass = tbx_Password.InputText;

            if (!checkPasswordFormat(mPass))
            {
                return;
            }

            // With no network the method returns without setting any prompt of its own.
            if (!NetWorkHelper.getNetworkStatus())
                return;


            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                ReportHelper.track(ReportConstants.SETTING_PW_CLICK_SUBMIT);
                HttpRequestHelper.changePassword(mPass, new HttpRequestReturnCallback<string>(1, 3));
            });
        }

        private void btn_Submit_Click(object sender, EventArgs e)
        {
            setPass();
        }

        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            ReportHelper.track(ReportConstants.SETTING_PW_NEXT_TIME);

            // The form closes first. The hint is then queued on the thread helper and shown with
            // the current user info.
            Close();

            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                var userInfo = IOC.GetService<UserManager>().getUserInfo();
                IOC.GetService<ViewManager>().showAuthenticationHint(userInfo);
            });
        }

        #region IEventExecuteSink 成员

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == 3)
            {
                var r = pContext as Response<string>;
                // ID 1 is the success path and ID 2 the failure path. r is the Response<string>
                // cast from the context.
                if (dwSrcID == 1)
                {
                    ReportHelper.track(ReportConstants.REQUEST_SETTING_PW_SUC, ReportHelper.getPropertiesMap(r.message, 0));

                    // The stored login type is only logged; the refresh below always uses login
                    // type 2.
                    int mLoginType = Q1SpUtils.getLoginType();
                    TRACE.DebugLog("changePassword loginType:" + mLoginType.ToString());

                    this.Invoke(new Action(() =>
                    {
                        // The password is read again inside Invoke because the control has to be
                        // read on its UI thread. The session refresh is queued to the thread
                        // helper rather than run here.
                        var pwd = tbx_Password.InputText;
                        //自动登录
                        IOC.GetService<IThreadExecuteHelper>().AddMethod(() => {
                            var callback = new DefaultLoginCallback.Builder().SetUserName(IOC.GetService<UserManager>().getUserInfo().getUserName()).SetPassWord(pwd).SetLoginType(2).build();
                            HttpRequestHelper.refreshSession(callback, true);
                        });

                        IsClosed = true;
                        this.Hide();
                        this.Close();
                    }));
                }
                else if (dwSrcID == 2)
                {
                    // The error prompt is set on the UI thread, while the failure report is sent
                    // from the thread that called OnExecute.
                    this.Invoke(new Action(() =>
                    {
                        ControlHelper.SetErrorPrompt(label_tipPassword, r.getMessage());
                    }));
                    ReportHelper.setReport(ReportConstants.REQUEST_SETTING_PW_FAILED, r.getMessage(), r.getErrorCode());
                }
            }
        }

        #endregion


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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingPassDialog));
            this.btn_NextTime = new System.Windows.Forms.Button();
            this.btn_Submit = new CustomButton();
            this.label_tipPassword = new System.Windows.Forms.Label();
            this.tbx_Password = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.ucTextWithHLine_AccountLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.SuspendLayout();
            // 
            // btn_NextTime
            // 
            this.btn_NextTime.FlatAppearance.BorderSize = 0;
            this.btn_NextTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_NextTime.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_NextTime.Location = new System.Drawing.Point(222, 167);
            this.btn_NextTime.Name = "btn_NextTime";
            this.btn_NextTime.Size = new System.Drawing.Size(77, 23);
            this.btn_NextTime.TabIndex = 1010;
            this.btn_NextTime.Text = "下次再说";
            this.btn_NextTime.UseVisualStyleBackColor = true;
            this.btn_NextTime.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // btn_Submit
            // 
            this.btn_Submit.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_Submit.ControlImage = null;
            this.btn_Submit.CornerRadius = 8;
            this.btn_Submit.CustomerInformation = null;
            this.btn_Submit.EnableBrushbackcolor = false;
            this.btn_Submit.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_Submit.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_Submit.ForeColor = System.Drawing.Color.White;
            this.btn_Submit.Location = new System.Drawing.Point(44, 124);
            this.btn_Submit.Name = "btn_Submit";
            this.btn_Submit.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_Submit.Size = new System.Drawing.Size(255, 25);
            this.btn_Submit.TabIndex = 1009;
            this.btn_Submit.Text = "提 交";
            this.btn_Submit.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Submit.Click += new System.EventHandler(this.btn_Submit_Click);
            // 
            // label_tipPassword
            // 
            this.label_tipPassword.AutoSize = true;
            this.label_tipPassword.ForeColor = System.Drawing.Color.Red;
            this.label_tipPassword.Location = new System.Drawing.Point(294, 76);
            this.label_tipPassword.Name = "label_tipPassword";
            this.label_tipPassword.Size = new System.Drawing.Size(11, 12);
            this.label_tipPassword.TabIndex = 1012;
            this.label_tipPassword.Text = "*";
            // 
            // tbx_Password
            // 
            this.tbx_Password.BtnContentBackgroundImage = WinSDK_Client.Resource.xiala;
            this.tbx_Password.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Password.ChangeImage = WinSDK_Client.Resource.tongyong_shangla;
            this.tbx_Password.DefaultImage = WinSDK_Client.Resource.xiala;
            this.tbx_Password.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Password.HLineHegiht = 1;
            this.tbx_Password.InputText = "";
            this.tbx_Password.IsAllowShowClearBtnContent = false;
            this.tbx_Password.IsPassword = false;
            this.tbx_Password.IsShowBtnContent = false;
            this.tbx_Password.IsShowClearBtnContent = false;
            this.tbx_Password.IsShowHLine = true;
            this.tbx_Password.IsTextInputEnable = true;
            this.tbx_Password.Location = new System.Drawing.Point(44, 70);
            this.tbx_Password.Name = "tbx_Password";
            this.tbx_Password.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Password.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Password.PromptText = "请输入密码";
            this.tbx_Password.Size = new System.Drawing.Size(244, 25);
            this.tbx_Password.TabIndex = 1011;
            this.tbx_Password.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // ucTextWithHLine_AccountLogin
            // 
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.BtnContentBackgroundImage")));
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.ucTextWithHLine_AccountLogin.ChangeImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.ChangeImage")));
            this.ucTextWithHLine_AccountLogin.DefaultImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.DefaultImage")));
            this.ucTextWithHLine_AccountLogin.HLineColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.HLineHegiht = 3;
            this.ucTextWithHLine_AccountLogin.InputText = "设置登录密码";
            this.ucTextWithHLine_AccountLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsPassword = false;
            this.ucTextWithHLine_AccountLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowHLine = false;
            this.ucTextWithHLine_AccountLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_AccountLogin.Location = new System.Drawing.Point(93, 12);
            this.ucTextWithHLine_AccountLogin.Name = "ucTextWithHLine_AccountLogin";
            this.ucTextWithHLine_AccountLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_AccountLogin.PromptText = "";
            this.ucTextWithHLine_AccountLogin.Size = new System.Drawing.Size(147, 34);
            this.ucTextWithHLine_AccountLogin.TabIndex = 1013;
            this.ucTextWithHLine_AccountLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // SettingPassDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(342, 211);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Controls.Add(this.label_tipPassword);
            this.Controls.Add(this.tbx_Password);
            this.Controls.Add(this.btn_NextTime);
            this.Controls.Add(this.btn_Submit);
            this.Name = "SettingPassDialog";
            this.Text = "设置登录密码";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
