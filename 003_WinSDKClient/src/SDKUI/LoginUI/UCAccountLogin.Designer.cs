namespace WinSDK.Client.SDKUI.LoginUI {
    partial class UCAccountLogin {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCAccountLogin));
            this.btn_ForgetPasswordUI = new System.Windows.Forms.Button();
            this.btn_register = new System.Windows.Forms.Button();
            this.label_tipPassword = new System.Windows.Forms.Label();
            this.label_tipAccount = new System.Windows.Forms.Label();
            this.btn_login = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.tbx_Password = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.tbx_Account = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.SuspendLayout();
            // 
            // btn_ForgetPasswordUI
            // 
            this.btn_ForgetPasswordUI.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_ForgetPasswordUI.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btn_ForgetPasswordUI.FlatAppearance.BorderSize = 0;
            this.btn_ForgetPasswordUI.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btn_ForgetPasswordUI.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btn_ForgetPasswordUI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_ForgetPasswordUI.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btn_ForgetPasswordUI.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.btn_ForgetPasswordUI.Location = new System.Drawing.Point(193, 138);
            this.btn_ForgetPasswordUI.Name = "btn_ForgetPasswordUI";
            this.btn_ForgetPasswordUI.Size = new System.Drawing.Size(77, 23);
            this.btn_ForgetPasswordUI.TabIndex = 14;
            this.btn_ForgetPasswordUI.Text = "忘记密码";
            this.btn_ForgetPasswordUI.UseVisualStyleBackColor = true;
            this.btn_ForgetPasswordUI.Click += new System.EventHandler(this.btn_ForgetPasswordUI_Click);
            // 
            // btn_register
            // 
            this.btn_register.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_register.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btn_register.FlatAppearance.BorderSize = 0;
            this.btn_register.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btn_register.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btn_register.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_register.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btn_register.Location = new System.Drawing.Point(15, 138);
            this.btn_register.Name = "btn_register";
            this.btn_register.Size = new System.Drawing.Size(77, 23);
            this.btn_register.TabIndex = 15;
            this.btn_register.Text = "注册账号";
            this.btn_register.UseVisualStyleBackColor = true;
            this.btn_register.Click += new System.EventHandler(this.btn_register_Click);
            // 
            // label_tipPassword
            // 
            this.label_tipPassword.AutoSize = true;
            this.label_tipPassword.ForeColor = System.Drawing.Color.Red;
            this.label_tipPassword.Location = new System.Drawing.Point(265, 63);
            this.label_tipPassword.Name = "label_tipPassword";
            this.label_tipPassword.Size = new System.Drawing.Size(11, 12);
            this.label_tipPassword.TabIndex = 16;
            this.label_tipPassword.Text = "*";
            // 
            // label_tipAccount
            // 
            this.label_tipAccount.AutoSize = true;
            this.label_tipAccount.ForeColor = System.Drawing.Color.Red;
            this.label_tipAccount.Location = new System.Drawing.Point(265, 19);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new System.Drawing.Size(11, 12);
            this.label_tipAccount.TabIndex = 17;
            this.label_tipAccount.Text = "*";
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
            this.btn_login.Location = new System.Drawing.Point(15, 106);
            this.btn_login.Name = "btn_login";
            this.btn_login.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_login.Size = new System.Drawing.Size(255, 25);
            this.btn_login.TabIndex = 13;
            this.btn_login.Text = "登 录";
            this.btn_login.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_login.Click += new System.EventHandler(this.btn_login_Click);
            // 
            // tbx_Password
            // 
            this.tbx_Password.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbx_Password.BtnContentBackgroundImage")));
            this.tbx_Password.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.tbx_Password.ChangeImage = ((System.Drawing.Image)(resources.GetObject("tbx_Password.ChangeImage")));
            this.tbx_Password.DefaultImage = ((System.Drawing.Image)(resources.GetObject("tbx_Password.DefaultImage")));
            this.tbx_Password.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Password.HLineHegiht = 1;
            this.tbx_Password.InputText = "";
            this.tbx_Password.IsAllowShowClearBtnContent = false;
            this.tbx_Password.IsPassword = true;
            this.tbx_Password.IsShowBtnContent = true;
            this.tbx_Password.IsShowClearBtnContent = false;
            this.tbx_Password.IsShowHLine = true;
            this.tbx_Password.IsTextInputEnable = true;
            this.tbx_Password.Location = new System.Drawing.Point(15, 57);
            this.tbx_Password.Name = "tbx_Password";
            this.tbx_Password.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Password.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Password.PromptText = "请输入密码";
            this.tbx_Password.Size = new System.Drawing.Size(244, 25);
            this.tbx_Password.TabIndex = 11;
            this.tbx_Password.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // tbx_Account
            // 
            this.tbx_Account.BtnContentBackgroundImage = global::WinSDK_Client.Resource.xiala;
            this.tbx_Account.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Account.ChangeImage = global::WinSDK_Client.Resource.tongyong_shangla;
            this.tbx_Account.DefaultImage = global::WinSDK_Client.Resource.xiala;
            this.tbx_Account.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Account.HLineHegiht = 1;
            this.tbx_Account.InputText = "";
            this.tbx_Account.IsAllowShowClearBtnContent = false;
            this.tbx_Account.IsPassword = false;
            this.tbx_Account.IsShowBtnContent = false;
            this.tbx_Account.IsShowClearBtnContent = false;
            this.tbx_Account.IsShowHLine = true;
            this.tbx_Account.IsTextInputEnable = true;
            this.tbx_Account.Location = new System.Drawing.Point(15, 13);
            this.tbx_Account.Name = "tbx_Account";
            this.tbx_Account.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Account.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Account.PromptText = "请输入账号";
            this.tbx_Account.Size = new System.Drawing.Size(244, 25);
            this.tbx_Account.TabIndex = 10;
            this.tbx_Account.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // UCAccountLogin
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.label_tipAccount);
            this.Controls.Add(this.label_tipPassword);
            this.Controls.Add(this.btn_register);
            this.Controls.Add(this.btn_login);
            this.Controls.Add(this.btn_ForgetPasswordUI);
            this.Controls.Add(this.tbx_Password);
            this.Controls.Add(this.tbx_Account);
            this.Name = "UCAccountLogin";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private WinSDK.Client.SDKUI.CommonUI.CustomButton btn_login;
        private System.Windows.Forms.Button btn_ForgetPasswordUI;
        private WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine tbx_Password;
        private WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine tbx_Account;
        public System.Action CloseAction;
        private System.Windows.Forms.Button btn_register;
        private System.Windows.Forms.Label label_tipPassword;
        private System.Windows.Forms.Label label_tipAccount;
    }
}
