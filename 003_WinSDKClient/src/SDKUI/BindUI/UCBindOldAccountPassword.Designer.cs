using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using WinSDK.Client.SDKUI.CommonUI;
using System.Resources;

namespace WinSDK.Client.SDKUI.BindUI
{
    partial class UCBindOldAccountPassword
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CustomButton btn_Bind;
        private UCTextWithHLine tbx_Password;
        private System.Windows.Forms.Label label_tipAccount;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_NextTime;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCBindOldAccountPassword));
            this.btn_Bind = new CustomButton();
            this.tbx_Password = new WinSDK.Client.SDKUI.CommonUI.UCTextWithHLine();
            this.label_tipAccount = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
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
            this.btn_Bind.Text = "绑 定";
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
            this.tbx_Password.Location = new System.Drawing.Point(15, 57);
            this.tbx_Password.Name = "tbx_Password";
            this.tbx_Password.PromptColor = System.Drawing.Color.Gray;
            this.tbx_Password.PromptFont = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tbx_Password.PromptText = "请输入密码";
            this.tbx_Password.Size = new System.Drawing.Size(238, 25);
            this.tbx_Password.TabIndex = 10;
            this.tbx_Password.TextHorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // label_tipAccount
            // 
            this.label_tipAccount.AutoSize = true;
            this.label_tipAccount.ForeColor = System.Drawing.Color.Red;
            this.label_tipAccount.Location = new System.Drawing.Point(260, 63);
            this.label_tipAccount.Name = "label_tipAccount";
            this.label_tipAccount.Size = new System.Drawing.Size(11, 12);
            this.label_tipAccount.TabIndex = 18;
            this.label_tipAccount.Text = "*";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Orange;
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 21);
            this.label1.TabIndex = 1006;
            this.label1.Text = "  请输入账号密码进行验证";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btn_NextTime
            // 
            this.btn_NextTime.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_NextTime.FlatAppearance.BorderColor = Color.White;
            this.btn_NextTime.FlatAppearance.BorderSize = 0;
            this.btn_NextTime.FlatAppearance.MouseDownBackColor = Color.White;
            this.btn_NextTime.FlatAppearance.MouseOverBackColor = Color.White;
            this.btn_NextTime.FlatStyle = FlatStyle.Flat;
            this.btn_NextTime.Font = new Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_NextTime.Location = new System.Drawing.Point(195, 138);
            this.btn_NextTime.Name = "btn_NextTime";
            this.btn_NextTime.Size = new System.Drawing.Size(77, 23);
            this.btn_NextTime.TabIndex = 1007;
            this.btn_NextTime.Text = "返回";
            this.btn_NextTime.UseVisualStyleBackColor = true;
            this.btn_NextTime.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // UCBindOldAccountPassword
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btn_NextTime);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_tipAccount);
            this.Controls.Add(this.btn_Bind);
            this.Controls.Add(this.tbx_Password);
            this.Name = "UCBindOldAccountPassword";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
