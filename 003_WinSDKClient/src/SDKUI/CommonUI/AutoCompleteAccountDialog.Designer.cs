namespace WinSDK.Client.SDKUI.CommonUI
{
    partial class AutoCompleteAccountDialog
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
            this.panel_MainControl = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel_MainControl
            // 
            this.panel_MainControl.AutoScroll = true;
            this.panel_MainControl.BackColor = System.Drawing.Color.White;
            this.panel_MainControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_MainControl.Location = new System.Drawing.Point(0, 0);
            this.panel_MainControl.Name = "panel_MainControl";
            this.panel_MainControl.Size = new System.Drawing.Size(244, 100);
            this.panel_MainControl.TabIndex = 0;
            // 
            // AutoCompleteAccountDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(244, 100);
            this.Controls.Add(this.panel_MainControl);
            this.Name = "AutoCompleteAccountDialog";
            this.Text = "";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel_MainControl;
    }
}
