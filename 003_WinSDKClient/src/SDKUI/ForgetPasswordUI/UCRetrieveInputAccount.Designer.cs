namespace WinSDK.Client.SDKUI.ForgetPasswordUI
{
    partial class UCRetrieveInputAccount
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCRetrieveInputAccount));
            this.btn_Nextstep = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.tbx_AccountRegister = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.label_tipAccount = new System.Windows.Forms.Label();
            this.btn_NeedHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_Nextstep
            // 
            this.btn_Nextstep.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_Nextstep.ControlImage = null;
            this.btn_Nextstep.CornerRadius = 8;
            this.btn_Nextstep.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Nextstep.CustomerInformation = null;
            this.btn_Nextstep.EnableBrushbackcolor = false;
            this.btn_Nextstep.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_Nextstep.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_Nextstep.ForeColor = System.Drawing.Color.White;
            this.btn_Nextstep.Location = new System.Drawing.Point(17, 90);
            this.btn_Nextstep.Name = "btn_Nextstep";
            this.btn_Nextstep.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_Nextstep.Size = new System.Drawing.Size(255, 25);
            this.btn_Nextstep.TabIndex = 13;
            this.btn_Nextstep.Text = "下一步";
            this.btn_Nextstep.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Nextstep.Click += new System.EventHandler(this.btn_Register_Click);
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
            this.tbx_AccountRegister.Location = new System.Drawing.Point(15, 40);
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
            this.label_tipAccount.Location = new System.Drawing.Point(260, 46);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new System.Drawing.Size(11, 12);
            this.label_tipAccount.TabIndex = 18;
            this.label_tipAccount.Text = "*";
            // 
            // btn_NeedHelp
            // 
            this.btn_NeedHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_NeedHelp.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btn_NeedHelp.FlatAppearance.BorderSize = 0;
            this.btn_NeedHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btn_NeedHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btn_NeedHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_NeedHelp.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_NeedHelp.Location = new System.Drawing.Point(195, 127);
            this.btn_NeedHelp.Name = "btn_NeedHelp";
            this.btn_NeedHelp.Size = new System.Drawing.Size(77, 23);
            this.btn_NeedHelp.TabIndex = 20;
            this.btn_NeedHelp.Text = "需要帮助";
            this.btn_NeedHelp.UseVisualStyleBackColor = true;
            this.btn_NeedHelp.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // UCRetrieveInputAccount
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btn_NeedHelp);
            this.Controls.Add(this.label_tipAccount);
            this.Controls.Add(this.btn_Nextstep);
            this.Controls.Add(this.tbx_AccountRegister);
            this.Name = "UCRetrieveInputAccount";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private WinSDK.Client.SDKUI.CommonUI.CustomButton btn_Nextstep;
        private WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine tbx_AccountRegister;
        private System.Windows.Forms.Label label_tipAccount;
        private System.Windows.Forms.Button btn_NeedHelp;
    }
}
