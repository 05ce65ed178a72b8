namespace WinSDK.Client.SDKUI.BindUI
{
    partial class VisitorLoginHintDialog
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisitorLoginHintDialog));
            this.panel_loginType = new System.Windows.Forms.Panel();
            this.btn_Close = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.ucTextWithHLine_AccountLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.ucTextWithHLine_PhoneLogin = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.SuspendLayout();
            // 
            // panel_loginType
            // 
            this.panel_loginType.Location = new System.Drawing.Point(77, 79);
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
            this.btn_Close.Location = new System.Drawing.Point(433, 6);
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
            this.ucTextWithHLine_AccountLogin.InputText = "个性升级";
            this.ucTextWithHLine_AccountLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsPassword = false;
            this.ucTextWithHLine_AccountLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_AccountLogin.IsShowHLine = true;
            this.ucTextWithHLine_AccountLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_AccountLogin.Location = new System.Drawing.Point(261, 40);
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
            this.ucTextWithHLine_PhoneLogin.InputText = "绑定手机";
            this.ucTextWithHLine_PhoneLogin.IsAllowShowClearBtnContent = false;
            this.ucTextWithHLine_PhoneLogin.IsPassword = false;
            this.ucTextWithHLine_PhoneLogin.IsShowBtnContent = false;
            this.ucTextWithHLine_PhoneLogin.IsShowClearBtnContent = false;
            this.ucTextWithHLine_PhoneLogin.IsShowHLine = true;
            this.ucTextWithHLine_PhoneLogin.IsTextInputEnable = true;
            this.ucTextWithHLine_PhoneLogin.Location = new System.Drawing.Point(95, 40);
            this.ucTextWithHLine_PhoneLogin.Name = "ucTextWithHLine_PhoneLogin";
            this.ucTextWithHLine_PhoneLogin.PromptColor = System.Drawing.Color.Gray;
            this.ucTextWithHLine_PhoneLogin.PromptFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ucTextWithHLine_PhoneLogin.PromptText = "";
            this.ucTextWithHLine_PhoneLogin.Size = new System.Drawing.Size(89, 30);
            this.ucTextWithHLine_PhoneLogin.TabIndex = 1000;
            this.ucTextWithHLine_PhoneLogin.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // VisitorLoginHintDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(467, 274);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.panel_loginType);
            this.Controls.Add(this.ucTextWithHLine_AccountLogin);
            this.Controls.Add(this.ucTextWithHLine_PhoneLogin);
            this.Name = "VisitorLoginHintDialog";
            this.Text = "游客绑定账号";
            this.ResumeLayout(false);

        }

        #endregion

        
    }
}
