/*
 * Draws a horizontal scroll thumb under the padded client area of a host control and turns wheel,
 * click and drag input into a horizontal content offset. Draw reads the content width from
 * CalcWidth, rebuilds ClientRectangle from the control's size minus Padding, clamps the offset and
 * places the thumb. The mouse handlers then hit-test against that stored ScrollRect, so they act
 * on the layout of the last paint. AutoScrollOffset.X holds the offset as a positive pixel count,
 * and ScrolledWidth is its negative.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    public class FunScrollX : AModule
    {
        //计算的宽度
        float cxClient = 0f;
        float cyClient = 0f;

        /// <summary>
        /// Distance from the thumb's left edge to the point where the mouse grabbed it; zero means
        /// no thumb drag is in progress.
        /// </summary>
        float cxScrollDrag = 0f;

        public Color BarBackColor { get; set; } = Color.FromArgb(180, 100, 100, 100);
        public Func<float> CalcWidth { get; set; }
        public float Width
        {
            get
            {
                return ClientRectangle.Width;
            }
        }
        public float TotalWidth
        {
            get
            {
                return cxClient;
            }
        }
        public RectangleF ScrollRect { get; private set; }
        public int ScrollHeight { get; set; }
        public bool AutoScroll { get; set; }
        public bool CustomScroll { get; set; }

        public Padding Padding { get; set; }

        public int ScrollOffset { get; set; }

        public float ScrolledWidth { get; set; }
        public Point AutoScrollOffset { get; set; }

        public FunScrollX(Control control) : base(control)
        {
            this.ScrollHeight = 14;
            this.ScrollOffset = 100;

            this.Control.MouseWheel += Control_MouseWheel;
            this.Control.MouseDown += Control_MouseDown;
            this.Control.MouseMove += Control_MouseMove;
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!CustomScroll)
            {
                if (Control.Capture)
                {
                    if (cxScrollDrag > 0)
                    {
                        if (e.X > Padding.Left)
                        {
                            if (e.X < ClientRectangle.Right - ScrollHeight)
                            {
                                // The grab offset keeps the thumb under the same point of the
                                // cursor. The result is clamped to the free track, from 0 to Width
                                // minus the thumb width.
                                float pos = Math.Min(Math.Max(0, e.X - Padding.Left - cxScrollDrag), Width - ScrollRect.Width);
                                Scroll(pos);
                            }
                        }
                    }
                }
                else
                {
                    cxScrollDrag = 0;
                }
            }
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!CustomScroll)
            {
                cxScrollDrag = 0;
                // The strip directly below the client area, ScrollHeight tall, where the thumb is
                // drawn. A click there off the thumb pages one step toward the click.
                RectangleF rect = new RectangleF(Padding.Left, ClientRectangle.Bottom, ClientRectangle.Width, ScrollHeight);
                if (ScrollRect.Contains(e.Location))
                {
                    cxScrollDrag = e.X - ScrollRect.Left;
                }
                else if (rect.Contains(e.Location))
                {
                    Scroll(e.X < ScrollRect.Left);
                }
            }
        }

        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            if (cxClient > Width && AutoScroll)
            {
                if (ClientRectangle.Contains(e.Location))
                {
                    Scroll(e.Delta > 0);
                }
            }
        }

        /// <summary>
        /// 方向滚动， 
        /// </summary>
        /// <param name="bUp"></param>
        public void Scroll(bool bUp)
        {
            // bUp moves left. With cxClient=500, Width=200, offset 250 and step 100, a right step
            // gives 350, which is clamped to 300, the largest offset that still fills the view.
            Point p = AutoScrollOffset;
            int offset = bUp ? -ScrollOffset : ScrollOffset;
            p.X = p.X + offset;
            p.X = Math.Max(0, p.X);
            p.X = Math.Min((int)(cxClient - Width), p.X);
            AutoScrollOffset = p;
            ScrolledWidth = -AutoScrollOffset.X;
            var rect = ClientRectangle;
            // The repaint includes the bar strip below the client area.
            rect.Height += ScrollHeight;
            Invalidate(rect);
        }



        /// <summary>
        /// 跳转到指定位置
        /// </summary>
        /// <param name="pos"></param>
        public void Scroll(float pos)
        {
            // Maps the thumb position to a content offset by proportion: Width 200, thumb 80,
            // cxClient 500 and pos 60 give 60/120*300 = 150.
            float x = pos / (Width - ScrollRect.Width) * (cxClient - Width);
            AutoScrollOffset = new Point((int)x, 0);

            ScrolledWidth = -AutoScrollOffset.X;
            var rect = ClientRectangle;
            rect.Height += ScrollHeight;
            Invalidate(rect);
        }

        public void ResetScrollX(Padding padding)
        {
            this.Padding = padding;
            // Clamps ScrolledWidth into the range from Width - cxClient to 0.
            ScrolledWidth = Math.Max(Width - cxClient, ScrolledWidth);
            ScrolledWidth = Math.Min(0, ScrolledWidth);
        }

        public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle rect)
        {
            if (CalcWidth == null)
            {
                return;
            }
            cxClient = CalcWidth();
            ClientRectangle = new Rectangle(Padding.Left,
                                            Padding.Top,
                                            Control.ClientRectangle.Width - Padding.Horizontal,
                                            Control.ClientRectangle.Height - Padding.Vertical);

            cyClient = ClientRectangle.Height;

            var p = AutoScrollOffset;
            ScrolledWidth = -p.X;
            if (cxClient > Width)
            {
                ScrolledWidth = Math.Max(Width - cxClient, ScrolledWidth);
                ScrolledWidth = Math.Min(0, ScrolledWidth);
                DrawScrollBar(g);
            }
            else
            {
                // Content that fits gets no bar, and its offset returns to the origin.
                AutoScrollOffset = new Point();
            }
        }
        private void DrawScrollBar(Graphics g)
        {
            // The track is Width less ScrollHeight. With Width 200, ScrollHeight 14 and TotalWidth
            // 500, the track is 186 and the thumb is 186*0.372 ≈ 69, never below 10 or above
            // Width. At offset 150 of 300, the thumb sits ≈58 pixels in.
            float barWidth1 = Width - ScrollHeight;
            float ratio = barWidth1 / this.TotalWidth;
            float toatlWidth = Math.Min(Math.Max(10, barWidth1 * ratio), Width);
            float scrollOut = Math.Abs(ScrolledWidth);
            float xoff = scrollOut / (this.TotalWidth - Width) * (barWidth1 - toatlWidth);
            // The thumb sits one pixel below ClientRectangle, inside the bottom padding.
            ScrollRect = new RectangleF(ClientRectangle.Left + xoff, ClientRectangle.Bottom + 1, toatlWidth, ScrollHeight);
            using (SolidBrush brush = new SolidBrush(BarBackColor))
            {
                g.FillRectangle(brush, this.ScrollRect);
            }
        }
    }
}
