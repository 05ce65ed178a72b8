using System;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;

namespace WinSDK.Client.SDKUI.ForgetPasswordUI
{
    [ShowDialogCustomAttribute(CategoryIndex = (int)CategoryType.GameUI, Index = (int)GameUIType.RetrievePassUI,
     FormType = typeof(RetrievePassDialog), Description = "忘记密码")]
    public class RetrievePassDialog : BaseForm
    {
        private UCRetrieveInputAccount retrieveInputAccount = null;
        private UCTextWithHLine ucTextWithHLine_AccountLogin;
        private Panel panel_loginType;
        private CustomButton btn_Close;
        private System.ComponentModel.IContainer components = null;
        public RetrievePassDialog(string existAccount)
        {
            InitializeComponent();
            ReportHelper.track(ReportConstants.SHOW_FORGOT_PASSWORD_UI);
            retrieveInputAccount = new UCRetrieveInputAccount(existAccount);
            retrieveInputAccount.Dock = DockStyle.Fill;
            retrieveInputAccount.CloseAction = (() =>
            {
                retrieveInputAccount.Invoke(new Action(() =>
                {
                    panel_loginType.Controls.Clear();
                    UCRetrievePassNeedHelp uCRetrievePassNeedHelp = new UCRetrievePassNeedHelp();
                    uCRetrievePassNeedHelp.BackAction = (() =>
                    {
                        uCRetrievePassNeedHelp.Invoke(new Action(() =>
                        {
                            retrieveInputAccount.Release();
                            Release();
                        }));
                    });
                    uCRetrievePassNeedHelp.Dock = DockStyle.Fill;
                    panel_loginType.Controls.Add(uCRetrievePassNeedHelp);
                }));

            });

            retrieveInputAccount.InputCaptchaAction = new Action<string>((username) =>
            {
                retrieveInputAccount.Invoke(new Action(() =>
                {
                    panel_loginType.Controls.Clear();
                    UCRetrievePassCaptcha uCRetrievePassCaptcha = new UCRetrievePassCaptcha(username);
                    uCRetrievePassCaptcha.Dock = DockStyle.Fill;
                    uCRetrievePassCaptcha.NextAction = new Action<string, string>((account, captcha) =>
                    {
                        uCRetrievePassCaptcha.Invoke(new Action(() =>
                        {
                            panel_loginType.Controls.Clear();
                            UCInputNewAccountPassword uCInputNewAccountPassword = new UCInputNewAccountPassword(account, captcha);
                            uCInputNewAccountPassword.BackAction = new Action(() =>
                            {
                                uCInputNewAccountPassword.Invoke(new Action(() =>
                                {
                                    retrieveInputAccount.Release();
                                    uCRetrievePassCaptcha.Release();
                                    uCInputNewAccountPassword.Release();
                                    Release();
                                }));
                            });
                            uCInputNewAccountPassword.Dock = DockStyle.Fill;
                            panel_loginType.Controls.Add(uCInputNewAccountPassword);
                        }));
                    });
                    //设置回退事件
                    uCRetrievePassCaptcha.BackAction = new Action(() =>
                    {
                        uCRetrievePassCaptcha.Invoke(new Action(() =>
                        {
                            retrieveInputAccount.Release();
                            uCRetrievePassCaptcha.Release();
                            Release();
                        }));
                    });
                    panel_loginType.Controls.Add(uCRetrievePassCaptcha);
                }));

            });


            panel_loginType.Controls.Add(retrieveInputAccount);
            TRACE.DebugLog("RetrievePassDialog:");
        }
        private void btn_Close_Click(object sender, EventArgs e)
        {
            Release();
            IOC.GetService<ViewManager>().showLoginWay(Q1SpUtils.getLoginType());
        }

        private void Release()
        {
            IsClosed = true;
            this.Hide();
            Close();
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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetrievePassDialog));
            this.panel_loginType = new System.Windows.Forms.Panel();
            this.btn_Close = new CustomButton();
            this.ucTextWithHLine_AccountLogin = new UCTextWithHLine();
            this.SuspendLayout();
            // 
            // panel_loginType
            // 
            this.panel_loginType.Location = new System.Drawing.Point(59, 69);
            this.panel_loginType.Name = "panel_loginType";
            this.panel_loginType.Size = new System.Drawing.Size(325, 199);
            this.panel_loginType.TabIndex = 1002;
            // 
            // btn_Close
            // 
            this.btn_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Close.ControlImage = null;
            this.btn_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Close.CustomerInformation = null;
            this.btn_Close.EnableBrushbackcolor = false;
            this.btn_Close.Location = new System.Drawing.Point(413, 5);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(25, 25);
            this.btn_Close.TabIndex = 900;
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
            this.ucTextWithHLine_AccountLogin.InputText = "找回密码";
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
            // 
            // RetrievePassDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(444, 284);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.panel_loginType);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Name = "RetrievePassDialog";
            this.Text = "找回密码";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
