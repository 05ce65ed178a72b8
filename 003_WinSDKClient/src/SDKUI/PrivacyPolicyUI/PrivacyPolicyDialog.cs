/*
 * Shows the user-agreement and privacy dialog and reports the user's choice. The constructor fills
 * a custom link label with plain-text and clickable segments, taking the URLs from ConfigManager;
 * the children's policy segment is added only when ConfigManager asks for it. Clicking an enabled
 * segment opens its URL through ViewManager. Agree stores 1 in both saved flags, closes the form
 * and passes true to the callback manager. Refuse first asks for confirmation in a centred frmTip;
 * only a Yes answer stores 0, passes false, closes the form and asks ViewManager to close its
 * small dialog.
 */
using System;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK_Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.PrivacyPolicyUI
{
    public class PrivacyPolicyDialog : BaseForm
    {
        private Label label1;
        private CustomButton btn_refuse;
        private CustomButton btn_aggree;
        private LinkLableCustom linkLableCustom1;
        private System.ComponentModel.IContainer components = null;

        [ShowDialogCustomAttribute(Index = 1, Description = "个人隐私协议")]
        public PrivacyPolicyDialog()
        {
            this.InitializeComponent();
            ReportHelper.track(ReportConstants.SHOW_FIRST_PRI_UI);
            ConfigManager configManager = IOC.GetService<ConfigManager>();
            string protocalUrl = configManager.getUserProtocal();
            string privacyUrl = configManager.getPrivacyPolicy();
            string childredUrl = configManager.getPrivacyChildren();
            // Disabled segments with empty LinkData are plain text. Enabled segments carry a URL
            // and are the only ones meant to raise the select event.
            linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "  亲爱的玩家，欢迎体验我们的游戏。我们非常重视您的个人信息和隐私保护，在您进入游戏世界之前，请您务必谨慎阅读", LinkData = "",Enabled = false });
            linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "《星河互娱用户协议》、", LinkData = protocalUrl ,Enabled = true});
            linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "《隐私政策》、", LinkData = privacyUrl, Enabled = true });
            if (configManager.needShowChildPolicy()) {
                linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = "《儿童隐私政策》", LinkData = childredUrl, Enabled = true });
            }
            linkLableCustom1.Links.Add(new LinkLableCustom.Link() { Description = " ，并充分理解协议条款内容，我们将严格按照您同意的各项条款使用您的个人信息，以便为您提供更好的服务。", LinkData = "", Enabled = false });
            // This runs after InitializeComponent, so it replaces the width of 0 set there.
            linkLableCustom1.TextRectWidth = 355;
            linkLableCustom1.EventSelectLinkHandler += LinkLableCustom1_EventSelectLinkHandler;
        }

        private void LinkLableCustom1_EventSelectLinkHandler(LinkLableCustom.Link obj)
        {
            // LinkData is converted with ToString, and the result is handed to ViewManager as the
            // link to open.
            IOC.GetService<ViewManager>().showOpenLink(obj.LinkData.ToString());
        }

        private void btn_refuse_Click(object sender, EventArgs e)
        {
            ConfigManager configManager = IOC.GetService<ConfigManager>();
            string hintStr = "";
            // Uses the same needShowChildPolicy test as the constructor, so the confirmation names
            // the same documents the dialog listed.
            if (configManager.needShowChildPolicy())
            {
                hintStr = "、《儿童隐私政策》";
            }
            string content = "您确定要拒绝《星河互娱用户协议》、《隐私政策》" + hintStr + "吗？\r\n拒绝后将会直接退出游戏哦!";

            frmTip f = new frmTip(content);
            f.StartPosition = FormStartPosition.Manual;
            // Centres the tip on the primary screen's working area. For example, a 1920-pixel-wide
            // area and a 400-pixel-wide tip give x = (1920 − 400) / 2 = 760.
            f.Location = new System.Drawing.Point(
                (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - f.Width) / 2,
                (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - f.Height) / 2
            );
            IOC.GetService<ViewManager>().AddForm(f);
            // Any result other than Yes leaves this dialog open with nothing saved.
            if (f.ShowDialog() == DialogResult.Yes)
            {
                ReportHelper.track(ReportConstants.PRI_CLICK_AGREEMENT_REFUSE);
                // Refusal saves 0 for agreement and for the login dialog's "SelectPolicy" box.
                Q1SpUtils.saveAgreePrivacyPolicy(0);
                Q1SpUtils.savePolicy("SelectPolicy", 0);
                CallbackManager.getInstance().onAgreeResult(false);
                Release();
                IOC.GetService<ViewManager>().closeSmallDialog();
            }


        }

        private void btn_aggree_Click(object sender, EventArgs e)
        {
            ReportHelper.track(ReportConstants.PRI_CLICK_AGREEMENT_AGREE);
            Q1SpUtils.saveAgreePrivacyPolicy(1);
            Q1SpUtils.savePolicy("SelectPolicy", 1);
            // Here the form closes before the callback runs with true. The refuse path instead
            // calls the callback first.
            Release();
            CallbackManager.getInstance().onAgreeResult(true);
        }

        private void Release()
        {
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
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            this.label1 = new Label();
            this.btn_aggree = new CustomButton();
            this.btn_refuse = new CustomButton();
            this.linkLableCustom1 = new LinkLableCustom();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(145, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(172, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "用户协议和隐私政策";
            // 
            // btn_aggree
            // 
            this.btn_aggree.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_aggree.ControlImage = null;
            this.btn_aggree.CornerRadius = 8;
            this.btn_aggree.CustomerInformation = null;
            this.btn_aggree.EnableBrushbackcolor = false;
            this.btn_aggree.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_aggree.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_aggree.ForeColor = System.Drawing.Color.White;
            this.btn_aggree.Location = new System.Drawing.Point(249, 221);
            this.btn_aggree.Name = "btn_aggree";
            this.btn_aggree.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_aggree.Size = new System.Drawing.Size(85, 25);
            this.btn_aggree.TabIndex = 9;
            this.btn_aggree.Text = "同意";
            this.btn_aggree.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_aggree.Click += new EventHandler(this.btn_aggree_Click);
            // 
            // btn_refuse
            // 
            this.btn_refuse.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_refuse.ControlImage = null;
            this.btn_refuse.CornerRadius = 8;
            this.btn_refuse.CustomerInformation = null;
            this.btn_refuse.EnableBrushbackcolor = false;
            this.btn_refuse.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_refuse.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btn_refuse.ForeColor = System.Drawing.Color.White;
            this.btn_refuse.Location = new System.Drawing.Point(108, 221);
            this.btn_refuse.Name = "btn_refuse";
            this.btn_refuse.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_refuse.Size = new System.Drawing.Size(85, 25);
            this.btn_refuse.TabIndex = 8;
            this.btn_refuse.Text = "拒绝";
            this.btn_refuse.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_refuse.Click += new EventHandler(this.btn_refuse_Click);
            // 
            // linkLableCustom1
            // 
            this.linkLableCustom1.BackColor = System.Drawing.Color.White;
            this.linkLableCustom1.CustomWidth = 367;
            this.linkLableCustom1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.linkLableCustom1.Location = new System.Drawing.Point(48, 50);
            this.linkLableCustom1.Name = "linkLableCustom1";
            this.linkLableCustom1.Size = new System.Drawing.Size(367, 166);
            stringFormat1.Alignment = System.Drawing.StringAlignment.Near;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Near;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.linkLableCustom1.StringFormat = stringFormat1;
            this.linkLableCustom1.TabIndex = 10;
            this.linkLableCustom1.TextFont = new System.Drawing.Font("宋体", 7F);
            this.linkLableCustom1.TextHeight = 5;
            this.linkLableCustom1.TextRectWidth = 0;
            // 
            // PrivacyPolicyDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(467, 272);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_refuse);
            this.Controls.Add(this.btn_aggree);
            this.Controls.Add(this.linkLableCustom1);
            this.Name = "PrivacyPolicyDialog";
            this.Text = "用户协议和隐私政策";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
