/*
 * Draws a vertical scroll thumb at the right edge of a host control's padded area and turns wheel,
 * click and drag input into a vertical content offset. Draw does nothing while ShowScrollBar is
 * false. Otherwise it reads the content height from CalcHeight, rebuilds ClientRectangle, clamps
 * the offset and draws the bar, and the mouse handlers hit-test against the ScrollRect and sizes
 * stored by that paint. NeedScrollBar switches between a plain translucent thumb and a styled
 * track with an arrow image and a fixed-height thumb.
 */
using GALMEZA.UI.Core.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    public class FunScrollY : AModule
    {
        public Color BarBackColorWhenNeedScrollBar { get; set; } = Color.FromArgb(180, 180, 199);
        public Color BarBackColorWhenNotNeedScrollBar { get; set; } = Color.FromArgb(80, 100, 100, 100);

        public Func<float> CalcHeight { get; set; }
        
        public float Height
        {
            get
            {
                return ClientRectangle.Height;
            }
        }
        public float TotalHeight
        {
            get
            {
                return cyClient;
            }
        }
        public int ScrollWidth { get;  set; }
        public bool AutoScroll { get;  set; }
        public bool CustomScroll { get;  set; }
        /// <summary>
        /// When set, this alone decides whether a wheel turn scrolls, replacing the default test on
        /// content height, CustomScroll, AutoScroll and pointer position.
        /// </summary>
        public Func<MouseEventArgs, bool> EnableMouseWheel;

        public Padding Padding { get; set; }

        public int ScrollOffset { get;  set; }

        public float ScrolledHeight { get; set; }

        public bool ShowScrollBar;
        
        public Point AutoScrollOffset { get; set; }

        //计算的高度
        float cxClient = 0f;
        /// <summary>
        /// cyClient is the content height from CalcHeight; cxClient is the client width, less
        /// ScrollWidth while the bar is shown.
        /// </summary>
        float cyClient = 0f;

        /// <summary>
        /// Distance from the thumb's top to the grab point; zero means no thumb drag is in
        /// progress.
        /// </summary>
        float cyScrollDrag = 0f;

        public RectangleF ScrollRect { get; private set; }
        public RectangleF ScrollBackgroundRect { get; private set; }


        public FunScrollY(Control control) : base(control)
        {
            this.Init();
        }
        private void Init()
        {
            // Defaults: a 6 pixel bar, a 30 pixel step per wheel notch or page click, and wheel
            // scrolling on.
            this.ScrollWidth = 6;
            this.ScrollOffset = 30;
            AutoScroll = true;
            this.Control.MouseWheel += Control_MouseWheel;
            this.Control.MouseDown += Control_MouseDown;
            this.Control.MouseMove += Control_MouseMove;


        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!CustomScroll)
            {
                Control control = sender as Control;
                if (Control.Capture)
                {
                    if (cyScrollDrag > 0)
                    {
                        if(e.Y > this.Padding.Top)
                        {
                            // A drag only acts while the pointer is vertically within the padded
                            // area of the sending control.
                            if (e.Y < control.ClientRectangle.Bottom - this.Padding.Bottom)
                            {
                                // Clamped to the free track, from 0 to Height minus the thumb
                                // height, then mapped to a content offset by Scroll(float).
                                float pos = Math.Min(Math.Max(0, e.Y - Padding.Top - cyScrollDrag), Height - ScrollRect.Height);
                                Scroll(pos);
                            }
                        }
                    }
                }
                else
                {
                    cyScrollDrag = 0;
                }
            }
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!CustomScroll)
            {
                cyScrollDrag = 0;
                if (ScrollRect.Contains(e.Location))
                {
                    cyScrollDrag = e.Y - ScrollRect.Top;
                    return;
                }
                //有滚动条
                if (ClientRectangle.Contains(e.Location))
                {
                    // cxClient already excludes ScrollWidth while the bar shows, so this paging
                    // zone starts two ScrollWidths from the client area's right edge. A click
                    // above the thumb pages up.
                    if (e.X >= Padding.Left + cxClient - this.ScrollWidth)
                    {
                        this.Scroll(e.Y < ScrollRect.Top);
                    }
                }
            }
        }
        /// <summary>
        /// 滚动滚轮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            bool enable = false;
            if(EnableMouseWheel != null)
            {
                enable = EnableMouseWheel(e);
            }else
            {
                enable = this.cyClient > this.Height && !this.CustomScroll && this.AutoScroll && ClientRectangle.Contains(e.Location);
            }

            if (enable)
            {
                Scroll(e.Delta > 0);
            }
        }

        public bool NeedScrollBar;

        private void DrawScrollBar(Graphics g)
        {
            // Thumb height is proportional to the visible share. Height 300 and cyClient 900 give
            // a 100 pixel thumb, and at offset 300 of 600 it sits 100 pixels down.
            float barHeight = Height;
            float ratio = barHeight / this.cyClient;
            float barScrollHeight = Math.Min(Math.Max(10, barHeight * ratio), barHeight);
            float scrollOut = Math.Abs(ScrolledHeight);
            float yoff = scrollOut / (this.cyClient - barHeight) * (barHeight - barScrollHeight);

            int scrollOffset = 8;
            if (NeedScrollBar)
            {
                // Styled mode uses a fixed 70 pixel thumb; in the example above, its offset
                // becomes 300/600*230 = 115.
                barScrollHeight = 70;
                yoff = scrollOut / (this.cyClient - barHeight) * (barHeight - barScrollHeight);

                ScrollBackgroundRect = new RectangleF(Control.ClientRectangle.Right - Padding.Right - ScrollWidth, Padding.Top, ScrollWidth, Height);

                using (SolidBrush brush = new SolidBrush(Color.FromArgb(75, 85, 104))) //75 85 104
                {
                    g.FillRectangle(brush, ScrollBackgroundRect);
                }

                var rect1 = new RectangleF(Control.ClientRectangle.Right - Padding.Right - ScrollWidth - 1, Padding.Top + 3, ScrollWidth + 1, 4);

                g.DrawImage(CoreRes.icon_arrow, rect1);

                // Thumb offset and height shrink by (Height-8)/Height, and the thumb moves down 8.
                // This keeps it below the arrow drawn from Padding.Top+3 to +7 and inside the
                // track: for Height 300, 115 becomes about 112 and 70 about 68.
                ratio = (barHeight - scrollOffset) / barHeight;
                yoff *= ratio;
                barScrollHeight *= ratio;
                ScrollRect = new RectangleF(Control.ClientRectangle.Right - Padding.Right -ScrollWidth, Padding.Top + yoff + scrollOffset, ScrollWidth, barScrollHeight);
                using (SolidBrush brush = new SolidBrush(BarBackColorWhenNeedScrollBar))
                {
                    g.FillRectangle(brush, ScrollRect);
                }
            }
            else
            {
                // Plain mode places the thumb with no top margin.
                ScrollRect = new RectangleF(Control.ClientRectangle.Right - Padding.Right - ScrollWidth, Padding.Top + yoff, ScrollWidth, barScrollHeight);
                using (SolidBrush brush = new SolidBrush(BarBackColorWhenNotNeedScrollBar))
                {
                    g.FillRectangle(brush, ScrollRect);
                }
            }
        }


        /// <summary>
        /// 方向滚动， 
        /// </summary>
        /// <param name="bUp"></param>
        public void Scroll(bool bUp)
        {
            Point p = AutoScrollOffset;
            // bUp moves toward the top. The result is clamped from 0 to cyClient - Height, and the
            // whole client rectangle is repainted.
            int offset = bUp ? 
                -ScrollOffset : 
                ScrollOffset;
            p.Y = p.Y + offset;
            p.Y = Math.Max(0, p.Y);
            p.Y = Math.Min((int)(cyClient - Height), p.Y);
            AutoScrollOffset = p;
            ScrolledHeight = -AutoScrollOffset.Y;
            Invalidate();
        }


        /// <summary>
        /// 跳转到指定位置
        /// </summary>
        /// <param name="pos"></param>
        public void Scroll(float pos)
        {
            float y = pos / (Height - ScrollRect.Height) * (cyClient - Height);
            // When the thumb fills the track and pos is 0, the division is 0/0 and gives NaN,
            // which becomes offset 0.
            if(float.IsNaN(y))
            {
                y = 0;
            }
            AutoScrollOffset = new Point(0, (int)y);

            ScrolledHeight = -AutoScrollOffset.Y;
            Invalidate();
        }

        public void ResetScrollY(Padding padding)
        {
            this.Padding = padding;
            // Clamps ScrolledHeight into the range from Height - cyClient to 0.
            ScrolledHeight = Math.Max(Height - cyClient, ScrolledHeight);
            ScrolledHeight = Math.Min(0, ScrolledHeight);
        }

        public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle rect)
        {
            // Returning here leaves cyClient and ClientRectangle from the last full paint, and the
            // wheel and Scroll methods keep using those values.
            if (this.ShowScrollBar == false)
            {
                return;
            }
            if (CalcHeight == null)
            {
                return;
            }
            cyClient = CalcHeight();
            ClientRectangle = new Rectangle(Padding.Left,
                                Padding.Top,
                               Control.ClientRectangle.Width - Padding.Horizontal,
                                Control.ClientRectangle.Height - Padding.Vertical);
            cxClient = ClientRectangle.Width;

            var p = AutoScrollOffset;
            ScrolledHeight = -p.Y;
            if (cyClient > Height)
            {
                // The bar takes ScrollWidth from the width left for content.
                cxClient -= ScrollWidth;
                ScrolledHeight = Math.Max(Height - cyClient, ScrolledHeight);
                ScrolledHeight = Math.Min(0, ScrolledHeight);
                DrawScrollBar(g);
            }
            else
            {
                // Fitting content shows no bar, and its offset returns to the origin.
                ScrolledHeight = 0;
                AutoScrollOffset = new Point();
            }
        }
        
    }
}
