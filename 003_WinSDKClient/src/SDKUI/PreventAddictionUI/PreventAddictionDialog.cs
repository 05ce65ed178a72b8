/*
 * Shows a notice dialog whose body text comes from the caller, and ends the whole process when the
 * form closes, whether by the confirm button or any other close path.
 */
using System;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;

namespace WinSDK.Client.SDKUI.PreventAddictionUI
{
    [ShowDialogCustomAttribute(Index = 1, Description = "防沉迷")]
    public class PreventAddictionDialog : BaseForm
    {
        private Label label_title;
        private Label label_content;
        private CustomButton btn_ok;
        private System.ComponentModel.IContainer components = null;

        public PreventAddictionDialog(string text)
        {
            InitializeComponent();
            // Every close path reaches this handler, so the dialog cannot be dismissed without the
            // application exiting.
            this.FormClosed += PreventAddictionDialog_FormClosed;
            this.label_content.Text = text;
        }

        private void PreventAddictionDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Exit code 0 is used whichever way the form was closed.
            System.Environment.Exit(0);
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            // The report is sent before Close, because Close raises FormClosed and the process
            // exits inside that handler.
            ReportHelper.track(ReportConstants.PREVENT_ADDICTION_KILL_PROC, ReportHelper.getPropertiesMap("防沉迷kill当前进程", 0));
            this.IsClosed = true;
            this.Hide();
            Close();
        }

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
            this.label_title = new Label();
            this.label_content = new Label();
            this.btn_ok = new CustomButton();
            this.SuspendLayout();
            // 
            // label_title
            // 
            this.label_title.AutoSize = true;
            this.label_title.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label_title.Location = new System.Drawing.Point(206, 35);
            this.label_title.Name = "label_title";
            this.label_title.Size = new System.Drawing.Size(46, 24);
            this.label_title.TabIndex = 4;
            this.label_title.Text = "提示";
            // 
            // label_content
            // 
            this.label_content.AutoSize = true;
            this.label_content.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.label_content.Location = new System.Drawing.Point(100, 100);
            this.label_content.Name = "label_content";
            this.label_content.Size = new System.Drawing.Size(251, 12);
            this.label_content.TabIndex = 5;
            this.label_content.Text = "您今日累计游戏时长已达上限，请注意休息哦~";
            // 
            // btn_ok
            // 
            this.btn_ok.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_ok.ControlImage = null;
            this.btn_ok.CornerRadius = 8;
            this.btn_ok.CustomerInformation = null;
            this.btn_ok.EnableBrushbackcolor = false;
            this.btn_ok.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_ok.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(134)));
            this.btn_ok.ForeColor = System.Drawing.Color.White;
            this.btn_ok.Location = new System.Drawing.Point(102, 264);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_ok.Size = new System.Drawing.Size(255, 25);
            this.btn_ok.TabIndex = 14;
            this.btn_ok.Text = "确 认";
            this.btn_ok.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_ok.Click += new EventHandler(this.bt_ok_Click);
            // 
            // PreventAddictionDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(493, 348);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.label_content);
            this.Controls.Add(this.label_title);
            this.Name = "PreventAddictionDialog";
            this.Text = "";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
