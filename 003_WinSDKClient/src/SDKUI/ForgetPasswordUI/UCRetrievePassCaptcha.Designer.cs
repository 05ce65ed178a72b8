using WinSDK.Client.SDKUI.CommonUI;
namespace WinSDK.Client.SDKUI.ForgetPasswordUI {
    partial class UCRetrievePassCaptcha {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCRetrievePassCaptcha));
            this.btn_Bind = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.tbx_Captcha = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.label_tipCaptcha = new System.Windows.Forms.Label();
            this.label_Title = new System.Windows.Forms.Label();
            this.btn_CodeIdentifying = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.btn_NextTime = new System.Windows.Forms.Button();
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
            this.btn_Bind.Location = new System.Drawing.Point(17, 107);
            this.btn_Bind.Name = "btn_Bind";
            this.btn_Bind.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_Bind.Size = new System.Drawing.Size(255, 25);
            this.btn_Bind.TabIndex = 13;
            this.btn_Bind.Text = "确 定";
            this.btn_Bind.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Bind.Click += new System.EventHandler(this.btn_Bind_Click);
            // 
            // tbx_Captcha
            // 
            this.tbx_Captcha.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbx_Captcha.BtnContentBackgroundImage")));
            this.tbx_Captcha.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Captcha.ChangeImage = ((System.Drawing.Image)(resources.GetObject("tbx_Captcha.ChangeImage")));
            this.tbx_Captcha.DefaultImage = ((System.Drawing.Image)(resources.GetObject("tbx_Captcha.DefaultImage")));
            this.tbx_Captcha.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Captcha.HLineHegiht = 1;
            this.tbx_Captcha.InputText = "";
            this.tbx_Captcha.IsAllowShowClearBtnContent = false;
            this.tbx_Captcha.IsPassword = false;
            this.tbx_Captcha.IsShowBtnContent = false;
            this.tbx_Captcha.IsShowClearBtnContent = false;
            this.tbx_Captcha.IsShowHLine = true;
            this.tbx_Captcha.IsTextInputEnable = true;
            this.tbx_Captcha.Location = new System.Drawing.Point(15, 57);
            this.tbx_Captcha.Name = "tbx_Captcha";
            this.tbx_Captcha.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Captcha.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Captcha.PromptText = "请输入短信验证码";
            this.tbx_Captcha.Size = new System.Drawing.Size(128, 25);
            this.tbx_Captcha.TabIndex = 10;
            this.tbx_Captcha.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // label_tipCaptcha
            // 
            this.label_tipCaptcha.AutoSize = true;
            this.label_tipCaptcha.ForeColor = System.Drawing.Color.Red;
            this.label_tipCaptcha.Location = new System.Drawing.Point(148, 63);
            this.label_tipCaptcha.Name = "label_tipCaptcha";
            this.label_tipCaptcha.Size = new System.Drawing.Size(11, 12);
            this.label_tipCaptcha.TabIndex = 18;
            this.label_tipCaptcha.Text = "*";
            // 
            // label_Title
            // 
            this.label_Title.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.label_Title.ForeColor = System.Drawing.Color.Orange;
            this.label_Title.Location = new System.Drawing.Point(12, 14);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(259, 21);
            this.label_Title.TabIndex = 1006;
            this.label_Title.Text = "已向您的安全手机发送安全验证信息";
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
            this.btn_CodeIdentifying.Location = new System.Drawing.Point(165, 57);
            this.btn_CodeIdentifying.Name = "btn_CodeIdentifying";
            this.btn_CodeIdentifying.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_CodeIdentifying.Size = new System.Drawing.Size(107, 25);
            this.btn_CodeIdentifying.TabIndex = 1007;
            this.btn_CodeIdentifying.Text = "重新获取";
            this.btn_CodeIdentifying.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_CodeIdentifying.Click += new System.EventHandler(this.btn_CodeIdentifying_Click);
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
            this.btn_NextTime.Location = new System.Drawing.Point(195, 138);
            this.btn_NextTime.Name = "btn_NextTime";
            this.btn_NextTime.Size = new System.Drawing.Size(77, 23);
            this.btn_NextTime.TabIndex = 1008;
            this.btn_NextTime.Text = "下次再说";
            this.btn_NextTime.UseVisualStyleBackColor = true;
            this.btn_NextTime.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // UCRetrievePassCaptcha
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btn_NextTime);
            this.Controls.Add(this.btn_CodeIdentifying);
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.label_tipCaptcha);
            this.Controls.Add(this.btn_Bind);
            this.Controls.Add(this.tbx_Captcha);
            this.Name = "UCRetrievePassCaptcha";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CustomButton btn_Bind;
        private UCTextWithHLine tbx_Captcha;
        private System.Windows.Forms.Label label_tipCaptcha;
        private System.Windows.Forms.Label label_Title;
        private CustomButton btn_CodeIdentifying;
        private System.Windows.Forms.Button btn_NextTime;
    }
}
