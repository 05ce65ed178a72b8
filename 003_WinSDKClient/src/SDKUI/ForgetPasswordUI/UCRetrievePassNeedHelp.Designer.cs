using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.ForgetPasswordUI {
    partial class UCRetrievePassNeedHelp {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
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
            this.btn_GotoAccountCenter = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_NextTime = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_GotoAccountCenter
            // 
            this.btn_GotoAccountCenter.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_GotoAccountCenter.ControlImage = null;
            this.btn_GotoAccountCenter.CornerRadius = 8;
            this.btn_GotoAccountCenter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_GotoAccountCenter.CustomerInformation = null;
            this.btn_GotoAccountCenter.EnableBrushbackcolor = false;
            this.btn_GotoAccountCenter.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_GotoAccountCenter.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_GotoAccountCenter.ForeColor = System.Drawing.Color.White;
            this.btn_GotoAccountCenter.Location = new System.Drawing.Point(17, 84);
            this.btn_GotoAccountCenter.Name = "btn_GotoAccountCenter";
            this.btn_GotoAccountCenter.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_GotoAccountCenter.Size = new System.Drawing.Size(255, 25);
            this.btn_GotoAccountCenter.TabIndex = 13;
            this.btn_GotoAccountCenter.Text = "前往云帆账号中心";
            this.btn_GotoAccountCenter.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_GotoAccountCenter.Click += new System.EventHandler(this.btn_Bind_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Orange;
            this.label1.Location = new System.Drawing.Point(15, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 21);
            this.label1.TabIndex = 1006;
            this.label1.Text = "如需帮助，进入云帆账号中心尝试解决吧";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
            this.btn_NextTime.Location = new System.Drawing.Point(195, 127);
            this.btn_NextTime.Name = "btn_NextTime";
            this.btn_NextTime.Size = new System.Drawing.Size(77, 23);
            this.btn_NextTime.TabIndex = 1008;
            this.btn_NextTime.Text = "下次再说";
            this.btn_NextTime.UseVisualStyleBackColor = true;
            this.btn_NextTime.Click += new System.EventHandler(this.btn_NextTime_Click);
            // 
            // UCRetrievePassNeedHelp
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btn_NextTime);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_GotoAccountCenter);
            this.Name = "UCRetrievePassNeedHelp";
            this.Size = new System.Drawing.Size(284, 168);
            this.ResumeLayout(false);

        }

        #endregion

        private CustomButton btn_GotoAccountCenter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_NextTime;
    }
}
