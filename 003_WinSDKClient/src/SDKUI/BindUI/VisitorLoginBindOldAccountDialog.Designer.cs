namespace WinSDK.Client.SDKUI.BindUI
{
    partial class VisitorLoginBindOldAccountDialog
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisitorLoginBindOldAccountDialog));
            this.btn_Close = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.ucTextWithHLine_AccountLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.panel_loginType = new System.Windows.Forms.Panel();
            this.SuspendLayout();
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
            this.ucTextWithHLine_AccountLogin.InputText = "绑定账号";
            this.ucTextWithHLine_AccountLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsPassword = false;
            this.ucTextWithHLine_AccountLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowHLine = false;
            this.ucTextWithHLine_AccountLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_AccountLogin.Location = new System.Drawing.Point(177, 29);
            this.ucTextWithHLine_AccountLogin.Name = "ucTextWithHLine_AccountLogin";
            this.ucTextWithHLine_AccountLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_AccountLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_AccountLogin.PromptText = "";
            this.ucTextWithHLine_AccountLogin.Size = new System.Drawing.Size(89, 34);
            this.ucTextWithHLine_AccountLogin.TabIndex = 1001;
            this.ucTextWithHLine_AccountLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // panel_loginType
            // 
            this.panel_loginType.Location = new System.Drawing.Point(74, 63);
            this.panel_loginType.Name = "panel_loginType";
            this.panel_loginType.Size = new System.Drawing.Size(294, 183);
            this.panel_loginType.TabIndex = 1004;
            // 
            // VisitorLoginBindOldAccountDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(444, 251);
            this.Controls.Add(this.panel_loginType);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Name = "VisitorLoginBindOldAccountDialog";
            this.Text = "绑定账号";
            this.ResumeLayout(false);
        }

        private WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine ucTextWithHLine_AccountLogin;
        private WinSDK.Client.SDKUI.CommonUI.CustomButton btn_Close;
        private System.Windows.Forms.Panel panel_loginType;
    }
}
