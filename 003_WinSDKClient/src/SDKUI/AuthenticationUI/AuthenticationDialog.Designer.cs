using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WinSDK.Common.Def;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.AuthenticationUI
{
    [ShowDialogCustomAttribute(CategoryIndex = 1, Index = 2, FormType = typeof(AuthenticationDialog), Description = "实名制认证")]
    public class AuthenticationDialog : BaseForm
    {
        private UCAuthentication authentication;
        private UCTextWithHLine ucTextWithHLine_AccountLogin;
        private System.Windows.Forms.Panel panel_loginType;
        private CustomButton btn_Close;

        /// <summary>Runs once the verification has succeeded and the dialog has closed.</summary>
        public Action SuccessAction;

        //必需的设计器变量。
		private System.ComponentModel.IContainer components = null;

		#region 构造函数，Dispose

		public AuthenticationDialog()
		{
			InitializeComponent();
            ReportHelper.track(ReportConstants.SHOW_AUTH_UI);
            UserInfo userInfo = IOC.GetService<UserManager>().getUserInfo();

            // 根据是否强制认证显示不同界面
            ConfigManager configManager = IOC.GetService<ConfigManager>();
            bool isForceAuth = configManager.shouldForceAuth();
            btn_Close.Visible = !isForceAuth;
            // 强制认证不需要登录账号，UI 不同
            authentication = new UCAuthentication (!isForceAuth);

            authentication.SuccessAction = () =>
            {
                // The reply comes on a worker thread: the dialog closes on its own thread.
                this.Invoke(new Action(this.Release));    //关闭界面
                if (SuccessAction != null)
                {
                    SuccessAction.Invoke();
                }
            };

            authentication.CloseAction = () =>
            {
                this.Release();    //关闭界面
            };

            authentication.Dock = DockStyle.Fill;
            this.panel_loginType.Controls.Add(authentication);
            TRACE.DebugLog("AuthenticationDialog:");
        }

        /// <summary>清理所有正在使用的资源。</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 控件事件
        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Release();
        }

        #endregion

        #region 释放调用
        private void Release()
        {
            authentication.Release();
            IsClosed = true;
            this.Hide();    //隐藏界面
            Close();
        }
        #endregion

        #region 界面设计
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationDialog));
            this.panel_loginType = new System.Windows.Forms.Panel();
            this.btn_Close = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.ucTextWithHLine_AccountLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.SuspendLayout();
            ////////////////////////////////
            //
            //  panel_loginType 控件
            //
            ////////////////////////////////
            this.panel_loginType.Location = new System.Drawing.Point(59, 59 + 10);
            this.panel_loginType.Name = "panel_loginType";
            this.panel_loginType.Size = new System.Drawing.Size(325, 238 + 1);
            this.panel_loginType.TabIndex = 800;

            ////////////////////////////////
            //
            //  btn_Close 控件
            //
            ////////////////////////////////
            this.btn_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Close.ControlImage = null;
            this.btn_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Close.CustomerInformation = null;
            this.btn_Close.EnableBrushbackcolor = false;
            this.btn_Close.Location = new System.Drawing.Point(354 + 34, 5);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(25, 25);
            this.btn_Close.TabIndex = 900;
            this.btn_Close.Text = "×";
            this.btn_Close.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            ////////////////////////////////
            //
            //  ucTextWithHLine_AccountLogin 控件
            //
            ////////////////////////////////
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.BtnContentBackgroundImage")));
            this.ucTextWithHLine_AccountLogin.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.ucTextWithHLine_AccountLogin.ChangeImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.ChangeImage")));
            this.ucTextWithHLine_AccountLogin.DefaultImage = ((System.Drawing.Image)(resources.GetObject("ucTextWithHLine_AccountLogin.DefaultImage")));
            this.ucTextWithHLine_AccountLogin.HLineColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.HLineHegiht = 3;
            this.ucTextWithHLine_AccountLogin.InputText = "实名认证";
            this.ucTextWithHLine_AccountLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsPassword = false;
            this.ucTextWithHLine_AccountLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowHLine = false;
            this.ucTextWithHLine_AccountLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_AccountLogin.Location = new System.Drawing.Point(171, 29);
            this.ucTextWithHLine_AccountLogin.Name = "ucTextWithHLine_AccountLogin";
            this.ucTextWithHLine_AccountLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_AccountLogin.PromptText = "";
            this.ucTextWithHLine_AccountLogin.Size = new System.Drawing.Size(89, 34);
            this.ucTextWithHLine_AccountLogin.TabIndex = 1001;
            this.ucTextWithHLine_AccountLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            ////////////////////////////////
            //
            //  AuthenticationDialog 控件
            //
            ////////////////////////////////
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(419, 320);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.panel_loginType);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Name = "AuthenticationDialog";
            this.Text = "实名认证";

            this.ResumeLayout(false);
        }
        #endregion
    }
}
