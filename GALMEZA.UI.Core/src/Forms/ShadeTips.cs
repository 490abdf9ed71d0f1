/*
 * A hidden-by-default popup control that paints a panel with a header strip, a centered title, a
 * close icon and optional caller drawing. Show must run before it is displayed, because it
 * computes the panel and close rectangles that OnPaint and OnMouseClick read from the current
 * size. A click inside the close rectangle hides the control again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Forms
{
    public partial class ShadeTips : UserControl
    {
        public Color ShadeColor { get; set; } = Color.FromArgb(102, 0, 0, 0);
        public float BorderRound { get; set; } = 3F;

        public Action<Graphics, Rectangle> CustomDraw { get; set; }

        Rectangle panleRect;
        Rectangle closeRect;
        public string Title;
        public Font TitleFont;
        public Brush TitleBrush;
        public Point ShadeLocation
        {
            get { return Location; }
            set { Location = value; }
        }

        public ShadeTips(Size size, Point location)
        {
            // Double buffering with painting only in WM_PAINT avoids flicker when the parent is
            // invalidated on Show.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            Visible = false;
            TitleFont = FontCommon.TextFontBigBold;
            TitleBrush = BrushCommon.LabelBrush3;
            BackColor = Style.FrmBack;
            Size = size;
            Location = location;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // The path is inset one pixel from panleRect; a positive BorderRound keeps the corner
            // rounding, while zero or less passes RoundPos.Null.
            var path = BorderRound > 0 ?
                DrawUtil.DrawRoundRect(panleRect.X + 1, panleRect.Y + 1, panleRect.Width - 2, panleRect.Height - 2, 3) :
                DrawUtil.DrawRoundRect(panleRect.X + 1, panleRect.Y + 1, panleRect.Width - 2, panleRect.Height - 2, 3, DrawUtil.RoundPos.Null);
            using (var shadeBrush = new SolidBrush(BackColor))
            using (var panleBrush = new SolidBrush(Style.CmptBack))
            {
                g.FillRectangle(shadeBrush, ClientRectangle);
                g.FillPath(shadeBrush, path);
                // Header strip, 35 pixels high across the full width, behind the title and close
                // icon.
                g.FillRectangle(panleBrush, new RectangleF(0, 0, ClientRectangle.Width, 35));
            }
            g.DrawRectangle(Style.PenBorderSelected, new Rectangle(1, 1, Width - 2, Height - 2));
            // Caller drawing runs after the background but before the close icon and title, so
            // those stay on top.
            if (CustomDraw != null)
                CustomDraw(e.Graphics, panleRect);
            g.DrawImage(Core.Resources.CoreRes.icon_32_close, closeRect);
            float titleWidth = g.MeasureString(Title, TitleFont).Width;
            // Centering example: a 228-pixel-wide control with a 100-pixel title starts the text
            // at x = 64.
            g.DrawString(Title, TitleFont, TitleBrush, ClientRectangle.Left + (ClientRectangle.Width - titleWidth) / 2, 8);
            using (Pen p = new Pen(Style.FrmTitleBack))
            {
                g.DrawLine(p, 1, 33, 227, 35);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            Point point = e.Location;
            // closeRect is empty until Show runs, so earlier clicks never hide the control.
            if (closeRect.Contains(point))
            {
                Hide();
            }
        }

        /// <summary>
        /// Because this hides Control.Show with new, a call through a Control reference skips the
        /// rectangle setup. Parent must be set, or Parent.Invalidate throws.
        /// </summary>
        public new void Show()
        {
            panleRect = new Rectangle(Point.Empty, Size);
            // For a width of 228 the close icon sits at x = 206, y = 13, 14 pixels square.
            closeRect = new Rectangle(ClientRectangle.Right - 22, ClientRectangle.Top + 13, 14, 14);
            Parent.Invalidate();
            base.Show();
            BringToFront();
        }

    }
}
