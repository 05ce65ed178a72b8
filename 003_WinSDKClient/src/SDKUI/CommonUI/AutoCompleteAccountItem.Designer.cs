namespace WinSDK.Client.SDKUI.CommonUI
{
    partial class AutoCompleteAccountItem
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
            this.label_accountName = new System.Windows.Forms.Label();
            this.btn_delete = new WinSDK.Client.SDKUI.CommonUI.CustomButton();
            this.SuspendLayout();
            // 
            // label_accountName
            // 
            this.label_accountName.AutoSize = true;
            this.label_accountName.Location = new System.Drawing.Point(11, 6);
            this.label_accountName.Name = "label_accountName";
            this.label_accountName.Size = new System.Drawing.Size(0, 12);
            this.label_accountName.TabIndex = 0;
            // 
            // btn_delete
            // 
            this.btn_delete.ActiveColor = System.Drawing.Color.CadetBlue;
            this.btn_delete.ControlImage = null;
            this.btn_delete.CornerRadius = 8;
            this.btn_delete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_delete.CustomerInformation = null;
            this.btn_delete.EnableBrushbackcolor = false;
            this.btn_delete.EnableColor = System.Drawing.Color.CadetBlue;
            this.btn_delete.ForeColor = System.Drawing.Color.White;
            this.btn_delete.Location = new System.Drawing.Point(195, 3);
            this.btn_delete.Name = "btn_delete";
            this.btn_delete.OriginalColor = System.Drawing.Color.CadetBlue;
            this.btn_delete.Size = new System.Drawing.Size(20, 18);
            this.btn_delete.TabIndex = 14;
            this.btn_delete.Text = "×";
            this.btn_delete.TextstringAlignment = System.Drawing.StringAlignment.Center;
            this.btn_delete.Click += new System.EventHandler(this.btn_delete_Click);
            // 
            // AutoCompleteAccountItem
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btn_delete);
            this.Controls.Add(this.label_accountName);
            this.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.Name = "AutoCompleteAccountItem";
            this.Size = new System.Drawing.Size(225, 25);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label_accountName;
        private CustomButton btn_delete;
    }
}
