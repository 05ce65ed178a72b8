using WinSDK.Client.SDKUI.CommonUI;
namespace WinSDK.Client.SDKUI.ForgetPasswordUI {
    partial class UCInputNewAccountPassword {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCInputNewAccountPassword));
            this.btn_Bind = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.tbx_Password = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.label_tipAccount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_Bind
            // 
            this.btn_Bind.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_Bind.ControlImage = null;
            this.btn_Bind.CornerRadius = 8;
            this.btn_Bind.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Bind.CustomerInformation = null;
            this.btn_Bind.EnableBrushbackcolor = false;
            this.btn_Bind.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_Bind.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_Bind.ForeColor = System.Drawing.Color.White;
            this.btn_Bind.Location = new System.Drawing.Point(16, 99);
            this.btn_Bind.Name = "btn_Bind";
            this.btn_Bind.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_Bind.Size = new System.Drawing.Size(255, 25);
            this.btn_Bind.TabIndex = 13;
            this.btn_Bind.Text = "确 定";
            this.btn_Bind.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Bind.Click += new System.EventHandler(this.btn_Bind_Click);
            // 
            // tbx_Password
            // 
            this.tbx_Password.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbx_Password.BtnContentBackgroundImage")));
            this.tbx_Password.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Password.ChangeImage = ((System.Drawing.Image)(resources.GetObject("tbx_Password.ChangeImage")));
            this.tbx_Password.DefaultImage = ((System.Drawing.Image)(resources.GetObject("tbx_Password.DefaultImage")));
            this.tbx_Password.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Password.HLineHegiht = 1;
            this.tbx_Password.InputText = "";
            this.tbx_Password.IsAllowShowClearBtnContent = false;
            this.tbx_Password.IsPassword = false;
            this.tbx_Password.IsShowBtnContent = false;
            this.tbx_Password.IsShowClearBtnContent = false;
            this.tbx_Password.IsShowHLine = true;
            this.tbx_Password.IsTextInputEnable = true;
            this.tbx_Password.Location = new System.Drawing.Point(14, 49);
            this.tbx_Password.Name = "tbx_Password";
            this.tbx_Password.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Password.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Password.PromptText = "请输入新密码";
            this.tbx_Password.Size = new System.Drawing.Size(238, 25);
            this.tbx_Password.TabIndex = 10;
            this.tbx_Password.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // label_tipAccount
            // 
            this.label_tipAccount.AutoSize = true;
            this.label_tipAccount.ForeColor = System.Drawing.Color.Red;
            this.label_tipAccount.Location = new System.Drawing.Point(259, 55);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new System.Drawing.Size(11, 12);
            this.label_tipAccount.TabIndex = 18;
            this.label_tipAccount.Text = "*";
            // 
            // UCInputNewAccountPassword
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.label_tipAccount);
            this.Controls.Add(this.btn_Bind);
            this.Controls.Add(this.tbx_Password);
            this.Name = "UCInputNewAccountPassword";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CustomButton btn_Bind;
        private UCTextWithHLine tbx_Password;
        private System.Windows.Forms.Label label_tipAccount;
    }
}
