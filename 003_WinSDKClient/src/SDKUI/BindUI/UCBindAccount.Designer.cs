namespace WinSDK.Client.SDKUI.BindUI
{
    partial class UCBindAccount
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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCBindAccount));
            this.btn_Register = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.tbx_Password = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.tbx_AccountRegister = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.label_tipAccount = new System.Windows.Forms.Label();
            this.label_tipPassword = new System.Windows.Forms.Label();
            this.btn_NextTime = new System.Windows.Forms.Button();
            this.SuspendLayout();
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
            this.btn_Register.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btn_Register.ForeColor = System.Drawing.Color.White;
            this.btn_Register.Location = new System.Drawing.Point(17, 107);
            this.btn_Register.Name = "btn_Register";
            this.btn_Register.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_Register.Size = new System.Drawing.Size(255, 25);
            this.btn_Register.TabIndex = 13;
            this.btn_Register.Text = "绑 定";
            this.btn_Register.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Register.Click += new System.EventHandler(this.btn_Register_Click);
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
            this.tbx_Password.Size = new System.Drawing.Size(238, 25);
            this.tbx_Password.TabIndex = 11;
            this.tbx_Password.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // tbx_AccountRegister
            // 
            this.tbx_AccountRegister.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbx_AccountRegister.BtnContentBackgroundImage")));
            this.tbx_AccountRegister.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_AccountRegister.ChangeImage = ((System.Drawing.Image)(resources.GetObject("tbx_AccountRegister.ChangeImage")));
            this.tbx_AccountRegister.DefaultImage = ((System.Drawing.Image)(resources.GetObject("tbx_AccountRegister.DefaultImage")));
            this.tbx_AccountRegister.HLineColor = System.Drawing.Color.Gray;
            this.tbx_AccountRegister.HLineHegiht = 1;
            this.tbx_AccountRegister.InputText = "";
            this.tbx_AccountRegister.IsAllowShowClearBtnContent = false;
            this.tbx_AccountRegister.IsPassword = false;
            this.tbx_AccountRegister.IsShowBtnContent = false;
            this.tbx_AccountRegister.IsShowClearBtnContent = false;
            this.tbx_AccountRegister.IsShowHLine = true;
            this.tbx_AccountRegister.IsTextInputEnable = true;
            this.tbx_AccountRegister.Location = new System.Drawing.Point(15, 13);
            this.tbx_AccountRegister.Name = "tbx_AccountRegister";
            this.tbx_AccountRegister.PromptColor = System.Drawing.Color.Gray;
            this.tbx_AccountRegister.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_AccountRegister.PromptText = "请输入账号";
            this.tbx_AccountRegister.Size = new System.Drawing.Size(238, 25);
            this.tbx_AccountRegister.TabIndex = 10;
            this.tbx_AccountRegister.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // label_tipAccount
            // 
            this.label_tipAccount.AutoSize = true;
            this.label_tipAccount.ForeColor = System.Drawing.Color.Red;
            this.label_tipAccount.Location = new System.Drawing.Point(260, 19);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new System.Drawing.Size(11, 12);
            this.label_tipAccount.TabIndex = 18;
            this.label_tipAccount.Text = "*";
            // 
            // label_tipPassword
            // 
            this.label_tipPassword.AutoSize = true;
            this.label_tipPassword.ForeColor = System.Drawing.Color.Red;
            this.label_tipPassword.Location = new System.Drawing.Point(260, 63);
            this.label_tipPassword.Name = "label_tipPassword";
            this.label_tipPassword.Size = new System.Drawing.Size(11, 12);
            this.label_tipPassword.TabIndex = 19;
            this.label_tipPassword.Text = "*";
            // 
            // btn_NextTime
            // 
            this.btn_NextTime.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_NextTime.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btn_NextTime.FlatAppearance.BorderSize = 0;
            this.btn_NextTime.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btn_NextTime.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btn_NextTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_NextTime.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_NextTime.Location = new System.Drawing.Point(195, 134);
            this.btn_NextTime.Name = "btn_NextTime";
            this.btn_NextTime.Size = new System.Drawing.Size(77, 23);
            this.btn_NextTime.TabIndex = 20;
            this.btn_NextTime.Text = "下次再说";
            this.btn_NextTime.UseVisualStyleBackColor = true;
            this.btn_NextTime.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // UCBindAccount
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btn_NextTime);
            this.Controls.Add(this.label_tipPassword);
            this.Controls.Add(this.label_tipAccount);
            this.Controls.Add(this.btn_Register);
            this.Controls.Add(this.tbx_Password);
            this.Controls.Add(this.tbx_AccountRegister);
            this.Name = "UCBindAccount";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CommonUI.CustomButton btn_Register;
        private CommonUI.UCTextWithHLine tbx_Password;
        private CommonUI.UCTextWithHLine tbx_AccountRegister;
        private System.Windows.Forms.Label label_tipAccount;
        private System.Windows.Forms.Label label_tipPassword;
        private System.Windows.Forms.Button btn_NextTime;
        private bool isBind = true;
    }
}
