/*
 * A 30x30 round floating button that the user can drag, as BaseForm allows, move mostly out of
 * view through its context menu, and close. Hiding moves it to x -20, so 10 of its 30 pixels stay
 * on screen; the next mouse entry brings it back to (5, 100).
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.FloatBallUI
{
    public partial class FloatBallDialog : BaseForm
    {
        private bool IsHide = false;
        private bool IsPlaced = false;
        public FloatBallDialog()
        {
            InitializeComponent();
            MouseEnter += FloatBallDialog_MouseEnter;
        }

        private void FloatBallDialog_MouseEnter(object sender, System.EventArgs e)
        {
            // IsHide stops ordinary hovering over the visible ball from snapping it back to (5,
            // 100) after it has been dragged elsewhere.
            if (IsHide)
            {
                Location = new Point(5, 100);
                IsHide = false;
            }       
        }

        /// <summary>
        /// Every paint clips the form to a 30x30 circle; the first paint also sets Location to (10, 100).
        /// </summary>
        private void FloatBallDialog_Paint(object sender, PaintEventArgs e)
        {
            // Runs from the Paint event that BaseForm.OnPaint raises after setting its
            // rounded-rectangle Region, so the circular Region set here replaces it.
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            GraphicsPath path = new GraphicsPath();
            Rectangle rect = new Rectangle(0, 0, 30, 30);
            path.AddEllipse(rect);
            g.FillPath(new SolidBrush(Color.White), path);
            g.DrawImage(WinSDK_Client.Resource.Show, rect);
            Region = new Region(path);

            if (!IsPlaced)
            {
                Location = new Point(10, 100);
                IsPlaced = true;
            }
        }

        private void 隐藏ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            IsHide = true;
            Location = new Point(-20, 100);
        }

        private void 退出ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
