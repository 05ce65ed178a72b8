/*
 * A fixed 300 by 165 confirmation window built in code. The constructor lays out a label and two
 * buttons; Enter picks 确定 and Esc picks 取消.
 */
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK_Client.SDKUI.CommonUI
{
    /// <summary>
    /// Modal confirmation with a text: ShowDialog returns DialogResult.Yes on 确定 and
    /// DialogResult.No on 取消.
    /// </summary>
    public class frmTip : BaseForm
    {
        private Label label_content;
        private CustomButton btn_ok;
        private CustomButton btn_cancel;

        public frmTip(string content)
        {
            InitializeComponent();
            // This is set after InitializeComponent, because the label does not exist before it.
            label_content.Text = content;
        }

        private void InitializeComponent()
        {
            this.label_content = new Label();
            this.btn_ok = new CustomButton();
            this.btn_cancel = new CustomButton();
            this.SuspendLayout();
            // 
            // label_content
            // 
            this.label_content.Font = new Font("微软雅黑", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.label_content.Location = new Point(20, 20);
            this.label_content.Name = "label_content";
            this.label_content.Size = new Size(260, 80);
            this.label_content.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btn_ok
            // 
            this.btn_ok.CornerRadius = 4;
            this.btn_ok.DialogResult = DialogResult.Yes;
            this.btn_ok.ForeColor = Color.White;
            this.btn_ok.Location = new Point(30, 115);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new Size(110, 30);
            this.btn_ok.Text = "确定";
            // 
            // btn_cancel
            // 
            this.btn_cancel.CornerRadius = 4;
            this.btn_cancel.DialogResult = DialogResult.No;
            this.btn_cancel.ForeColor = Color.White;
            this.btn_cancel.Location = new Point(160, 115);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.OriginalColor = Color.Gray;
            this.btn_cancel.Size = new Size(110, 30);
            this.btn_cancel.Text = "取消";
            // 
            // frmTip
            // 
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.BackColor = Color.White;
            this.ClientSize = new Size(300, 165);
            this.Controls.Add(this.label_content);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.Name = "frmTip";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
