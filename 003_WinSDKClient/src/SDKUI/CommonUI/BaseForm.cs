/*
 * Base for the borderless pop-ups: it makes the form slightly transparent and, on every paint,
 * clips it to a rounded rectangle outlined in blue. It also lets the user drag the form by holding
 * the left button on its surface. The only drag state is the client point saved on mouse down,
 * which each later move uses as its anchor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WinSDK.Client.SDKUI.CommonUI
{
    public partial class BaseForm : Form
    {
        private Point mPoint;
        public bool IsClosed { get; set; }
        private int roundCorner = 10;
        public BaseForm()
        {
            IsClosed = false;
            
            Opacity = 0.91; //窗体显示的透明度（1为不透明,0为透明）

            InitializeComponent();

            MouseDown += AccountLoginWayDialog_MouseDown;
            MouseMove += AccountLoginWayDialog_MouseMove;
        }

        /// <summary>
        /// 绘制窗体圆角
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            GraphicsPath path = new GraphicsPath();

            // With roundCorner 10, each corner is an arc in a 20x20 box. For a 577-wide form, the
            // top edge runs from x 10 to 566 and the top-right arc spans x 556 to 576, which is
            // Width - 1, so the outline stays inside the form's pixels.
            path.AddLine(roundCorner, 0, this.Width - roundCorner - 1, 0);
            path.AddArc(this.Width - roundCorner * 2 - 1, 0, roundCorner * 2, roundCorner * 2, 270, 90);
            path.AddLine(this.Width - 1, roundCorner, this.Width - 1, this.Height - roundCorner - 1);
            path.AddArc(this.Width - roundCorner * 2 - 1, this.Height - roundCorner * 2 - 1, roundCorner * 2, roundCorner * 2, 0, 90);
            path.AddLine(this.Width - roundCorner - 1, this.Height - 1, roundCorner, this.Height - 1);
            path.AddArc(0, this.Height - roundCorner * 2 - 1, roundCorner * 2, roundCorner * 2, 90, 90);
            path.AddLine(0, this.Height - roundCorner - 1, 0, roundCorner);
            path.AddArc(0, 0, roundCorner * 2, roundCorner * 2, 180, 90);

            this.Region = new Region(path);
            e.Graphics.DrawPath(new Pen(new SolidBrush(Color.FromArgb(80, 160, 255)), 2), path);

            path.Dispose();
            base.OnPaint(e);
        }

        private void AccountLoginWayDialog_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The form moves by how far the cursor has drifted from the saved point. If the
                // button was pressed at (50, 20) and the cursor is now at (60, 25), Location
                // shifts by (10, 5), which keeps the cursor over the same spot.
                Location = new Point(Location.X + e.X - mPoint.X, Location.Y + e.Y - mPoint.Y);
            }

        }

        private void AccountLoginWayDialog_MouseDown(object sender, MouseEventArgs e)
        {
            mPoint = new Point(e.X, e.Y);
        }
    }
}
