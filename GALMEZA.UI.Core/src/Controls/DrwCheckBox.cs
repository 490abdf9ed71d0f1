/*
 * Paints a check box with an optional caption onto a host control, instead of being a window of
 * its own. The constructor pulls font and colours from the style table, keyed by the runtime type,
 * and hooks the host's mouse move and click events. Draw stores the rectangle it is given in
 * ClientRectangle. The mouse handlers hit-test against that stored rectangle, so hover and Click
 * only react inside the area of the last paint. Setting Checked, MouseEntered or IsFocused
 * invalidates that area, so the next Draw shows the new state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using UI.Style;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwCheckBox : AModule
    {
        public DrwCheckBox(Control control) : base(control)
        {
            this.Init();
        }

        private void Init()
        {
            var t = this.GetType();
            // Style values are looked up by the concrete runtime type held in t, not by a fixed
            // DrwCheckBox key.
            this.Font = Style.FontProperty.GetValue<Font>(t);
            this.ForeColor = Style.ForeColorProperty.GetValue<Color>(t);
            this.MouseEnterColor = Style.MouseEnteredBgColorProperty.GetValue<Color>(t);
            // The box, checked box and tick colours all start as the hover colour; Draw picks
            // among them by state, so assign them separately afterwards to tell the states apart.
            this.CheckedBoxColor = this.MouseEnterColor;
            this.TickColor = this.MouseEnterColor;
            this.BoxColor = this.MouseEnterColor;

            this.BoxAlign = ContentAlignment.MiddleLeft;
            // BoxSize starts at -1. Draw uses it directly as the box width and height, and it only
            // raises the text row height when it exceeds the font height, so give it a positive
            // size before the first paint.
            this.BoxSize = -1;

            this.Control.MouseMove += this.Control_MouseMove;
            this.Control.MouseClick += this.Control_MouseClick;
            this.IsFocused = false;
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Click is raised only for clicks inside the rectangle from the last Draw. It does not
            // toggle Checked, so handlers must do that themselves.
            if (this.ClientRectangle.Contains(e.Location))
                this.Click?.Invoke(this, e);
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            // Every move over the host re-evaluates hover, but the setter repaints only when the
            // state actually flips.
            if (this.ClientRectangle.Contains(e.Location))
                this.MouseEntered = true;
            else
                this.MouseEntered = false;
        }

        public event EventHandler<EventArgs> Click;

        public string Text { get; set; }

        bool mouseEntered;
        public bool MouseEntered
        {
            get { return this.mouseEntered; }
            set
            {
                if (value != this.mouseEntered)
                {
                    this.mouseEntered = value;
                    this.Invalidate(this.ClientRectangle);
                }
            }
        }

        bool check;
        public bool Checked
        {
            get { return this.check; }
            set
            {
                if (value != this.check)
                {
                    this.check = value;
                    this.Invalidate(this.ClientRectangle);
                }
            }
        }

        /// <summary>
        /// Box image size
        /// </summary>
        public int BoxSize;

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Color BoxColor { get; set; }

        public Color MouseEnterColor { get; set; }

        public Color CheckedBoxColor { get; set; }

        public Color TickColor { get; set; }

        public Image TickImage { get; set; }

        bool isFocused;
        public bool IsFocused
        {
            get
            {
                return this.isFocused;
            }
            set
            {
                // Unlike Checked and MouseEntered, this setter invalidates even when the value is
                // unchanged.
                this.isFocused = value;
                this.Invalidate(this.ClientRectangle);
            }
        }

        public ContentAlignment BoxAlign { get; set; }

        public Action<Graphics, RectangleF> CustomDrwBox { get; set; }

        public Action<Graphics, RectangleF> CustomDrwMouseEnterBox { get; set; }

        public Action<Graphics, RectangleF> CustomDrwCheckedBox { get; set; }

        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            var baseX = this.ClientRectangle.Left;
            var baseY = this.ClientRectangle.Top;
            var boxColor = this.BoxColor;

            // Checked takes priority over hover: a checked box keeps CheckedBoxColor even under
            // the mouse. The chosen colour only feeds the default outline pen; custom box
            // delegates ignore it.
            if (this.Checked)
            {
                boxColor = this.CheckedBoxColor;
            }
            else
            {
                if (this.MouseEntered)
                {
                    boxColor = this.MouseEnterColor;
                }
            }

            var strHei = this.Font.Height;
            // A Font.Height of zero falls back to measuring a single digit, rounded up to whole
            // pixels.
            if (strHei == 0)
            {
                strHei = (int)Math.Ceiling(g.MeasureString("0", this.Font).Height);
            }

            // The text row is at least as tall as the box, so the caption centres on the same line
            // as the box.
            if (this.BoxSize > strHei)
            {
                strHei = this.BoxSize;
            }

            g.SmoothingMode = SmoothingMode.AntiAlias;
            switch (this.BoxAlign)
            {
                case ContentAlignment.MiddleLeft:
                    using (var boxPen = new Pen(boxColor, 0.5f))
                    {
                        // The box sits at the left edge and is centred vertically with integer
                        // division: height 20 and BoxSize 14 give a top offset of 3, and height 21
                        // also gives 3.
                        RectangleF boxRect = new RectangleF(
                            baseX, baseY + (rect.Height - this.BoxSize) / 2,
                            this.BoxSize, this.BoxSize);
                        // Under hover, drawing prefers CustomDrwMouseEnterBox, then CustomDrwBox,
                        // then a 0.5-pixel outline; without hover the first option is skipped.
                        if (this.MouseEntered)
                        {
                            if (this.CustomDrwMouseEnterBox != null)
                            {
                                this.CustomDrwMouseEnterBox(g, boxRect);
                            }
                            else
                            {
                                if (this.CustomDrwBox != null)
                                {
                                    this.CustomDrwBox(g, boxRect);
                                }
                                else
                                {
                                    g.DrawRectangle(boxPen, boxRect.X, boxRect.Y, boxRect.Width, boxRect.Height);
                                }
                            }
                        }
                        else
                        {
                            if (this.CustomDrwBox != null)
                            {
                                this.CustomDrwBox(g, boxRect);
                            }
                            else
                            {
                                g.DrawRectangle(boxPen, boxRect.X, boxRect.Y, boxRect.Width, boxRect.Height);
                            }
                        }
                        // The check mark is drawn over whatever the box step produced. A
                        // CustomDrwCheckedBox replaces both the stroked tick and TickImage.
                        if (this.Checked)
                        {
                            if (this.CustomDrwCheckedBox != null)
                            {
                                this.CustomDrwCheckedBox(g, boxRect);
                            }
                            else
                            {
                                if (this.TickImage == null)
                                {
                                    using (var borderBrush = new SolidBrush(this.TickColor))
                                    {
                                        using (var borderPen2 = new Pen(borderBrush, 2f))
                                        {
                                            // Two 2-pixel strokes form the tick: for a 14x14 box
                                            // at (0,0) they run from (2,7) to (5.6,10.5) and on to
                                            // (12,3.5).
                                            g.DrawLine(borderPen2, boxRect.X + 2, boxRect.Top + boxRect.Height / 2, boxRect.X + boxRect.Width * 2 / 5, boxRect.Bottom - boxRect.Height / 4);
                                            g.DrawLine(borderPen2, boxRect.X + boxRect.Width * 2 / 5, boxRect.Bottom - boxRect.Height / 4, boxRect.Right - 2, boxRect.Top + boxRect.Height / 4);
                                        }
                                    }
                                }
                                else
                                {
                                    // The image is inset one pixel on the left and right and two
                                    // pixels from the top, and ends flush with the box bottom.
                                    var imgRect = new Rectangle((int)boxRect.X + 1, (int)boxRect.Y + 2, (int)boxRect.Width - 2, (int)boxRect.Height - 2);
                                    g.DrawImage(this.TickImage, imgRect);
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(this.Text))
                        {
                            // The caption starts 0.3 box widths after the box and runs to the
                            // client's right edge. Width 100 and box 14 give x = left + 18.2 and
                            // width 81.8.
                            RectangleF strRect = new RectangleF(boxRect.Right + boxRect.Width * 0.3f,
                            baseY + (rect.Height - strHei) / 2, this.ClientRectangle.Width - boxRect.Width * 1.3f, strHei);

                            using (var strBrush = new SolidBrush(this.ForeColor))
                            {
                                g.DrawString(this.Text, this.Font, strBrush, strRect);
                            }
                        }
                    }
                    // The focus cue is a white dotted rectangle inflated 2 pixels, so it lies just
                    // outside the rectangle passed in.
                    if (this.IsFocused)
                    {
                        using (var focusPen = new Pen(Color.FromArgb(255, 255, 255), 1))
                        {
                            focusPen.DashStyle = DashStyle.Dot;
                            g.DrawRectangle(focusPen, Rectangle.Inflate(this.ClientRectangle, 2, 2));
                        }
                    }
                    break;
            }
            // The Graphics belongs to the caller, so anti-aliasing is switched back to the default
            // before returning.
            g.SmoothingMode = SmoothingMode.Default;
        }
    }
}
