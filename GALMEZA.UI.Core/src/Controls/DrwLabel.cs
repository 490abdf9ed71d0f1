/*
 * Draws one text string onto a region of a host control, with optional background fill, alignment,
 * edge clipping and an underline, and tracks hover and clicks through the host's mouse events. The
 * constructor copies the host's text and fore color, then Init applies defaults and style values
 * and subscribes the two mouse handlers. Draw stores the rectangle it receives as ClientRectangle,
 * and both handlers hit-test against that stored value, so hover and click only match once Draw
 * has run. The hover flag decides whether the text and underline use EnterColor or ForeColor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using GALMEZA.UI.Core.ExtendEventArgs;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwLabel : AModule
    {
        private Color foreColor;
        /// <summary>
        /// While EnterColor still equals the host control's fore color, setting ForeColor also
        /// copies the new value into EnterColor, so the hover color follows ForeColor. Once
        /// EnterColor is set to anything else, it stays independent.
        /// </summary>
        public Color ForeColor { get=>foreColor; set { if (this.EnterColor == this.Control.ForeColor) this.EnterColor = value; this.foreColor = value; } }
        public Color EnterColor { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; }
        public int PaddingDis { get; set; }
        public bool EnabelClick { get; set; }
        public bool LinkLine { get; set; }
        public bool IsClip { get; set; }
        public DashStyle LineSytle { get; set; }
        public object Tag { get; set; }
        public ContentAlignment TextAlign { get; set; }
        public event EventHandler<EventArgs> Click;
        private bool MouseHand { get; set; } 
        /// <summary>
        /// Rebuilt on every Draw; it is a field so GetTextPoint can position it by ref.
        /// </summary>
        private Rectangle TextRect;

        private bool enter;
        /// <summary>
        /// Repaints only when the value actually changes; the mouse-move handler writes the backing
        /// field directly instead.
        /// </summary>
        public bool MouseEntered
        {
            get => enter;
            set
            {
                if (value != enter)
                {
                    enter = value;
                    Invalidate(ClientRectangle);
                }
            }
        }

        public DrwLabel(Control control) : base(control)
        {
            // Assigned before Init. When Init then sets ForeColor from the style, the setter sees
            // EnterColor equal to the host's fore color and carries the style color into
            // EnterColor as well.
            EnterColor = control.ForeColor;
            Text = control.Text;
            Init();
        }


        private void Init()
        {
            TextAlign = ContentAlignment.TopLeft;
            LineSytle = DashStyle.Solid;
            LinkLine = false;
            PaddingDis = 0;
            enter = false;
            Type type = this.GetType();
            // The style lookup is keyed by the runtime type from GetType.
            ForeColor = Style.ForeColorProperty.GetValue<Color>(type);
            Font = Style.FontProperty.GetValue<Font>(type);
            // Color.Empty is not equal to Color.Transparent, so Draw still runs its background
            // fill. Empty has zero alpha, though, and leaves the area visually unchanged.
            this.BackColor = Color.Empty;
            this.Control.MouseMove += OnMouseMove;
            this.Control.MouseClick += OnMouseClick;
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // Null or empty text paints nothing, not even the background, and leaves
            // ClientRectangle at its previous value.
            if (string.IsNullOrEmpty(Text)) return;
            //抗锯齿
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Size fontSize = g.MeasureString(Text, Font).ToSize();
            // A zero or negative size auto-sizes to the measured text: text measured at 60×15
            // gives a 60×15 rectangle at the given location.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                rect.Width = fontSize.Width;
                rect.Height = fontSize.Height;
            }
            ClientRectangle = rect;
            if (BackColor != Color.Transparent)
            {
                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    g.FillRectangle(brush, ClientRectangle);
                }
            }
          
            // ToSize truncates the measured width, so adding 2 keeps the layout box at least as
            // wide as the text: a width of 57.6 becomes 57, then 59.
            TextRect.Width = fontSize.Width + 2;
            TextRect.Height = fontSize.Height;
            GetTextPoint(ClientRectangle, ref TextRect);
            // Trims the layout box to the client's right and bottom edges. With rect.Right 100,
            // TextRect.Left 40 and width 80, the width becomes 60 and DrawString cuts the text
            // there.
            if(IsClip)
            {
                if (TextRect.Right > rect.Right)
                    TextRect.Width = rect.Right - TextRect.Left;
                if (TextRect.Bottom > rect.Bottom)
                    TextRect.Height = rect.Bottom - TextRect.Top;
            }
            Color color = enter ? EnterColor : ForeColor;
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.DrawString(Text, Font, brush, TextRect);
            }
            // The underline sits at the measured text height below the layout top and spans the
            // measured width, without the 2 px slack. It is drawn with a 2 px pen in LineSytle.
            if (LinkLine)
            {
                Point left = new Point(TextRect.X, TextRect.Y + fontSize.Height);
                Point right = new Point(TextRect.X + fontSize.Width, TextRect.Y + fontSize.Height);
                using (SolidBrush brush = new SolidBrush(color))
                {
                    Pen pen = new Pen(brush, 2);
                    pen.DashStyle = LineSytle;
                    g.DrawLine(pen, left, right);
                }
            }
        }

        /// <summary>
        /// Sets only X and Y from TextAlign, leaving the size untouched; PaddingDis is applied only
        /// toward the top and left edges. Example: backRect X 10 and width 100 with a text width of
        /// 40 gives X = 10 + 50 - 20 = 40 for each centered alignment.
        /// </summary>
        private void GetTextPoint(Rectangle backRect, ref Rectangle textRect)
        {
            switch (TextAlign)
            {
                case ContentAlignment.TopCenter:
                    textRect.X = backRect.X + backRect.Width / 2 - textRect.Width / 2;
                    textRect.Y = backRect.Y + PaddingDis;
                    break;
                case ContentAlignment.MiddleCenter:
                    textRect.X = backRect.X + backRect.Width / 2 - textRect.Width / 2;
                    textRect.Y = backRect.Y + backRect.Height / 2 - textRect.Height / 2;
                    break;
                case ContentAlignment.BottomCenter:
                    textRect.X = backRect.X + backRect.Width / 2 - textRect.Width / 2;
                    textRect.Y = backRect.Y + backRect.Height - textRect.Height;
                    break;
                case ContentAlignment.TopRight:
                    textRect.X = backRect.X + backRect.Width - textRect.Width;
                    textRect.Y = backRect.Y + PaddingDis;
                    break;
                case ContentAlignment.MiddleRight:
                    textRect.X = backRect.X + backRect.Width - textRect.Width;
                    textRect.Y = backRect.Y + backRect.Height / 2 - textRect.Height / 2;
                    break;
                case ContentAlignment.BottomRight:
                    textRect.X = backRect.X + backRect.Width - textRect.Width;
                    textRect.Y = backRect.Y + backRect.Height - textRect.Height;
                    break;
                case ContentAlignment.TopLeft:
                    textRect.X = backRect.X + PaddingDis;
                    textRect.Y = backRect.Y + PaddingDis;
                    break;
                case ContentAlignment.MiddleLeft:
                    textRect.X = backRect.X + PaddingDis;
                    textRect.Y = backRect.Y + backRect.Height / 2 - textRect.Height / 2;
                    break;
                case ContentAlignment.BottomLeft:
                    textRect.X = backRect.X + PaddingDis;
                    textRect.Y = backRect.Y + backRect.Height - textRect.Height;
                    break;
            }
        }

        /// <summary>
        /// Repaints on every move, whether or not the hover state changed.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            enter = ClientRectangle.Contains(e.Location);
            Invalidate();
        }

        private void OnMouseClick(object sender, MouseEventArgs e)
        {
            if(ClientRectangle.Contains(e.Location))
            {
                // The MouseEventArgs is passed as the event's EventArgs, so handlers can cast it
                // to read the button and location.
                Click?.Invoke(this, e);
            }
        }
    }
}
