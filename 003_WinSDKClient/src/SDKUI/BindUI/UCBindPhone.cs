/*
 * Lays out the phone-binding control: phone and captcha inputs with red tip labels, plus buttons
 * that request a captcha, bind, or go back.
 */
using System;
using System.ComponentModel;

using System.Drawing;
using System.Windows.Forms;

using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.BindUI
{
	public partial class UCBindPhone : UserControl, IEventExecuteSink
	{
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCBindPhone));
            this.btn_Bind = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.btn_CodeIdentifying = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.btn_NextTime = new System.Windows.Forms.Button();
            this.label_PhoneTip = new System.Windows.Forms.Label();
            this.lbl_CaptchaTip = new System.Windows.Forms.Label();
            this.tbx_Captcha = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.tbx_Phone = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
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
            this.btn_Bind.TabIndex = 8;
            this.btn_Bind.Text = "绑 定";
            this.btn_Bind.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_Bind.Click += new System.EventHandler(this.btn_Bind_Click);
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
            this.btn_CodeIdentifying.Location = new System.Drawing.Point(158, 58);
            this.btn_CodeIdentifying.Name = "btn_CodeIdentifying";
            this.btn_CodeIdentifying.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_CodeIdentifying.Size = new System.Drawing.Size(114, 25);
            this.btn_CodeIdentifying.TabIndex = 7;
            this.btn_CodeIdentifying.Text = "获取短信验证码";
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
            this.btn_NextTime.Location = new System.Drawing.Point(195, 134);
            this.btn_NextTime.Name = "btn_NextTime";
            this.btn_NextTime.Size = new System.Drawing.Size(77, 23);
            this.btn_NextTime.TabIndex = 9;
            this.btn_NextTime.Text = "下次再说";
            this.btn_NextTime.UseVisualStyleBackColor = true;
            this.btn_NextTime.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // label_PhoneTip
            // 
            this.label_PhoneTip.AutoSize = true;
            this.label_PhoneTip.ForeColor = System.Drawing.Color.Red;
            this.label_PhoneTip.Location = new System.Drawing.Point(254, 20);
            this.label_PhoneTip.Name = "label_PhoneTip";
            this.label_PhoneTip.Size = new System.Drawing.Size(11, 12);
            this.label_PhoneTip.TabIndex = 19;
            this.label_PhoneTip.Text = "*";
            // 
            // lbl_CaptchaTip
            // 
            this.lbl_CaptchaTip.AutoSize = true;
            this.lbl_CaptchaTip.ForeColor = System.Drawing.Color.Red;
            this.lbl_CaptchaTip.Location = new System.Drawing.Point(137, 64);
            this.lbl_CaptchaTip.Name = "lbl_CaptchaTip";
            this.lbl_CaptchaTip.Size = new System.Drawing.Size(11, 12);
            this.lbl_CaptchaTip.TabIndex = 20;
            this.lbl_CaptchaTip.Text = "*";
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
            this.tbx_Captcha.Location = new System.Drawing.Point(17, 58);
            this.tbx_Captcha.Name = "tbx_Captcha";
            this.tbx_Captcha.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Captcha.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Captcha.PromptText = "请输入短信验证码";
            this.tbx_Captcha.Size = new System.Drawing.Size(114, 25);
            this.tbx_Captcha.TabIndex = 6;
            this.tbx_Captcha.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // tbx_Phone
            // 
            this.tbx_Phone.BtnContentBackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbx_Phone.BtnContentBackgroundImage")));
            this.tbx_Phone.BtnContentBackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            this.tbx_Phone.ChangeImage = ((System.Drawing.Image)(resources.GetObject("tbx_Phone.ChangeImage")));
            this.tbx_Phone.DefaultImage = ((System.Drawing.Image)(resources.GetObject("tbx_Phone.DefaultImage")));
            this.tbx_Phone.HLineColor = System.Drawing.Color.Gray;
            this.tbx_Phone.HLineHegiht = 1;
            this.tbx_Phone.InputText = "";
            this.tbx_Phone.IsAllowShowClearBtnContent = false;
            this.tbx_Phone.IsPassword = false;
            this.tbx_Phone.IsShowBtnContent = false;
            this.tbx_Phone.IsShowClearBtnContent = false;
            this.tbx_Phone.IsShowHLine = true;
            this.tbx_Phone.IsTextInputEnable = true;
            this.tbx_Phone.Location = new System.Drawing.Point(17, 14);
            this.tbx_Phone.Name = "tbx_Phone";
            this.tbx_Phone.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Phone.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Phone.PromptText = "请输入手机号";
            this.tbx_Phone.Size = new System.Drawing.Size(230, 25);
            this.tbx_Phone.TabIndex = 5;
            this.tbx_Phone.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // UCBindPhone
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lbl_CaptchaTip);
            this.Controls.Add(this.label_PhoneTip);
            this.Controls.Add(this.btn_Bind);
            this.Controls.Add(this.btn_CodeIdentifying);
            this.Controls.Add(this.btn_NextTime);
            this.Controls.Add(this.tbx_Captcha);
            this.Controls.Add(this.tbx_Phone);
            this.Name = "UCBindPhone";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private WinSDK.Client.SDKUI.CommonUI.CustomButton btn_Bind;
        private WinSDK.Client.SDKUI.CommonUI.CustomButton btn_CodeIdentifying;
        private System.Windows.Forms.Button btn_NextTime;
        /// <summary>
        /// Init finds these inputs by scanning Controls for UCTextWithHLine, so they get clear
        /// buttons only because InitializeComponent adds them there.
        /// </summary>
        private UCTextWithHLine tbx_Captcha;
        private UCTextWithHLine tbx_Phone;


       
	}
}
