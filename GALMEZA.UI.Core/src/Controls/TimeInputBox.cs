/*
 * A numeric spinner: a borderless WinForms TextBox added to the host control holds the digits, and
 * this module paints a button column with two triangles beside it. Value wraps between 0 and
 * maxScale−1 when stepped by a triangle click, by the mouse wheel while the box has focus, or by
 * the Up/Down keys; KeyUp clamps typed numbers. Draw has to run before clicks do anything, since
 * it places the TextBox and computes the triangle rectangles the mouse handler tests. Show and
 * Hide attach and detach the host's MouseDown and MouseWheel handlers and toggle the TextBox with
 * them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace GALMEZA.UI.Core.Controls
{
    public class TimeInputBox : AModule, IDisposable
    {
        /// <summary>
        /// AutoSize is off so the size that Draw sets, including the height, is kept.
        /// </summary>
        TextBox box = new TextBox()
        {
            BorderStyle = BorderStyle.None,
            AutoSize = false,
        };
        int _value = 0;
        /// <summary>
        /// Which half of the button column is pressed; DrawOperaFiled highlights that half.
        /// </summary>
        protected enum ButtonDown
        {
            None = 0,
            Top = 1,
            Bottom = 2,
        }
        #region 颜色设置
        public Color OperaBackColor { get; set; } = Color.FromArgb(241, 241, 241);
        /// <summary>
        /// 边框线条颜色
        /// </summary>
        public Color BorderColor { get; set; } = Color.FromArgb(209, 209, 209);
        /// <summary>
        /// 框内字体颜色
        /// </summary>
        public Color FoceColor { get; set; } = Color.FromArgb(85, 85, 85);
        /// <summary>
        /// 三角颜色
        /// </summary>
        public Color TriangleColor { get; set; } = Color.FromArgb(136,136,136);
        public Color OperaClickColor { get; set; } = Color.LightGray;
        #endregion
        /// <summary>
        /// Share of Width used by the TextBox; with Width 30 it gets 18 px and the buttons 12 px.
        /// </summary>
        public double PercentageInputFiled { get; set; } = 0.6;
        public double PercentageOperateFiled { get; set; } = 0.4;

        public int Height { get; set; } = 20;

        /// <summary>
        /// Both widths are truncated, so Width 25 gives 15 and 10, and the two shares can sum to
        /// less than Width.
        /// </summary>
        int operaWidth { get { return (int)(Width * PercentageOperateFiled); } }
        int inputWidth { get { return (int)(Width * PercentageInputFiled); } }
        /// <summary>
        /// Values at or above maxScale are ignored and leave both _value and the text unchanged;
        /// negatives are accepted, which the step-down code relies on.
        /// </summary>
        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (value < maxScale)
                {
                    _value = value;
                    box.Text = _value.ToString();
                }
            }
        }
        /// <summary>
        /// Hit areas of the up and down halves, set by each Draw; empty before the first Draw, so
        /// clicks miss.
        /// </summary>
        RectangleF topTriangleRect;
        RectangleF bottomTriangleRect;
        readonly int maxScale;
        /// <summary>
        /// Number of decimal digits in maxScale, e.g. 2 for 24 or 60, used as the longest allowed
        /// input.
        /// </summary>
        int maxDigit;

        ButtonDown btnDown = ButtonDown.None;
        public event EventHandler<MouseEventArgs> TopButtonClick;
        public event EventHandler<MouseEventArgs> BottomButtonClick;

        public int Width { get; set; } = 30;
        private bool _visible = true;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    if (_visible)
                        Show();
                    else
                        Hide();
                }
            }
        }
        /// <summary>
        /// 边框
        /// </summary>
        public bool IsBorder { get; set; } = true;
        public TimeInputBox(Control control, int maxScale):base(control)
        {
            // Rejecting zero also keeps the modulo by maxScale in the step code from dividing by
            // zero.
            if (maxScale <= 0)
                throw new ArgumentOutOfRangeException($"{nameof(maxScale)}参数值应大于0");
            this.maxScale = maxScale;
            maxDigit =   GetMaxDigit(maxScale);
            InitTextBox(control);
        }
        /// <summary>
        /// The raw TextBox text, which can differ from Value while the user is typing until KeyUp
        /// syncs them.
        /// </summary>
        public string Text
        {
            get
            {
                return box.Text;
            }
        }
        public void OnTopClick(MouseEventArgs e)
        {
            TopButtonClick?.Invoke(this, e);
        }
        public void OnButtomClick(MouseEventArgs e)
        {
            BottomButtonClick?.Invoke(this, e);
        }
        /// <summary>
        /// Detaches MouseDown and MouseWheel but leaves MouseUp attached.
        /// </summary>
        public void Hide()
        {
            this.Visible = false;
            box.Hide();
            Control.MouseDown -= Control_MouseDown;
            Control.MouseWheel -= Control_MouseWheel;
            Invalidate(ClientRectangle);
        }
        /// <summary>
        /// Hooks the handlers again; they are removed first, which keeps them from being added
        /// twice.
        /// </summary>
        public void Show()
        {
            this.Visible = true;
            box.Show();
            Control.MouseDown -= Control_MouseDown;
            Control.MouseWheel -= Control_MouseWheel;
            Control.MouseDown += Control_MouseDown;
            Control.MouseWheel += Control_MouseWheel;
            Invalidate(ClientRectangle);
        }
        public void Focus()
        {
            box.Focus();
        }
        public void Dispose()
        {
            box.Dispose();
        }
        /// <summary>
        /// Only clears the pressed flag; the highlight goes away on the host's next repaint.
        /// </summary>
        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            if (btnDown != ButtonDown.None)
            {
                btnDown = ButtonDown.None;
            }
        }
        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            if (box.Focused)
            {
                if (e.Delta > 0)
                {
                    // At Value 23 with maxScale 24, ++Value tries to set 24, which is ignored, but
                    // the expression is still 24, and 24 % 24 wraps Value to 0.
                    Value = ++Value % maxScale;
                }
                else if (e.Delta < 0)
                {
                    // At Value 0 the setter accepts −1, the check sees it and wraps to maxScale−1,
                    // e.g. 59 for minutes.
                    if (--Value < 0)
                        Value = maxScale - 1;
                }
                box.Text = Value.ToString();
                // Selecting all lets the next typed digit replace the whole value.
                box.SelectAll();
            }
        }
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            PointF p = e.Location;
            if (topTriangleRect.Contains(p))
            {
                // Same wrap as the wheel handler: one step up past maxScale−1 gives 0.
                Value = ++Value % maxScale;
                box.Text = Value.ToString();
                btnDown = ButtonDown.Top;
                // Repaints only the pressed half so its highlight appears.
                Invalidate(Rectangle.Truncate(topTriangleRect));
                OnTopClick(e);
                box.Focus();
                box.SelectAll();
            }
            else if (bottomTriangleRect.Contains(p))
            {
                if (--Value < 0)
                    Value = maxScale - 1;
                box.Text = Value.ToString();
                btnDown = ButtonDown.Bottom;
                Invalidate(Rectangle.Truncate(bottomTriangleRect));
                OnButtomClick(e);
                box.Focus();
                box.SelectAll();
            }
        }

        /// <summary>
        /// Serves both GotFocus and MouseClick: selects all text and hides the caret through the
        /// Win32 helper.
        /// </summary>
        private void Box_OnFouces(object sender, EventArgs e)
        {
            TextBox b = sender as TextBox;
            b.SelectAll();
            Win32.HideCaret(b.Handle);
        }
        private void Box_KeyPress(object sender, KeyPressEventArgs e)
        {
            //非数字禁止输入
            if ('0' > e.KeyChar || '9' < e.KeyChar)
                e.Handled = true;
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            MouseEventArgs me = null;
            // Fakes a click at the top-left corner of a half, which Contains counts as inside
            // because its left and top edges are inclusive.
            if (e.KeyCode == Keys.Up)
                me = new MouseEventArgs(MouseButtons.Left, 1, (int)topTriangleRect.X, (int)topTriangleRect.Y, 0);
            else if (e.KeyCode == Keys.Down)
                me = new MouseEventArgs(MouseButtons.Left, 1, (int)bottomTriangleRect.X, (int)bottomTriangleRect.Y, 0);
            if (me != null)
            {
                Control_MouseDown(this, me);
                // Releases the pressed state at once, since no real mouse-up follows a key press.
                Control_MouseUp(this, me);
            }
        }

        private void Box_KeyUp(object sender, KeyEventArgs e)
        {
            //数字范围检查
            int cur;
            // Empty or unparsable text leaves Value as it was.
            if (!int.TryParse(box.Text, out cur))
                return;
            // With maxScale 60, typing "75" clamps to 59, "007" (three digits, more than 2) resets
            // to 0, and "7" is taken as is.
            if (cur >= maxScale)
            {
                Value = maxScale - 1;
                e.Handled = true;
                box.SelectAll();
            }
            else if (cur < 0 || box.Text.Length > maxDigit)
            {
                Value = 0;
                e.Handled = true;
                box.SelectAll();
            }
            else
                Value = cur;
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // A hidden box draws nothing, and its triangle rectangles keep their last values.
            if (!Visible)
                return;
            this.ClientRectangle = rect;

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.CompositingQuality = CompositingQuality.HighQuality;
            //计算布局
            if(box.Location!=rect.Location)
            {
                box.Location = rect.Location;
                box.Size = new Size(inputWidth, Height);
            }
            // The button column starts right after the TextBox.
            Point opPoint = new Point(rect.X + inputWidth, rect.Y);
            DrawOperaFiled(g, new Rectangle(opPoint, new Size(operaWidth, Height)));
            // Splits the column into two halves of Height/2 each; with Height 20 both are 10 high.
            topTriangleRect = new RectangleF(opPoint, new Size(operaWidth, Height / 2));
            bottomTriangleRect = new RectangleF(topTriangleRect.X, topTriangleRect.Y + topTriangleRect.Height, topTriangleRect.Width, topTriangleRect.Height);
            // Only the top rectangle is passed; DrawTriangle draws the down triangle for the
            // bottom half by transforming the up one.
            DrawTriangle(g, topTriangleRect);
            if (IsBorder)
            {
                using (Pen p = new Pen(this.BorderColor))
                {
                    // The frame spans the truncated input and button widths, not Width itself.
                    g.DrawRectangle(p, new Rectangle(ClientRectangle.X, ClientRectangle.Y, inputWidth + operaWidth, Height));
                }
            }
        }
        void DrawOperaFiled(Graphics g, Rectangle rect)
        {
            using (SolidBrush opBrush = new SolidBrush(this.OperaBackColor))
            {
                g.FillRectangle(opBrush, rect);
            }
            // Paints the highlight for a pressed half over the plain column fill.
            switch (btnDown)
            {
                case ButtonDown.Top:
                    using (SolidBrush opClickTopBrush = new SolidBrush(this.OperaClickColor))
                    {
                        g.FillRectangle(opClickTopBrush, topTriangleRect);
                    }
                    break;
                case ButtonDown.Bottom:
                    using (SolidBrush opClickBottomBrush = new SolidBrush(this.OperaClickColor))
                    {
                        g.FillRectangle(opClickBottomBrush, bottomTriangleRect);
                    }
                    break;
            }
        }

        private void DrawTriangle(Graphics g, RectangleF triangleRect)
        {
            // Margins are 30% of the height and 20% of the width on each side, at least 1 px; a
            // 12×10 half gets margins of 2.4 and 3, leaving a 7.2×4 triangle.
            float offsetH = (0.3f * triangleRect.Height) < 1 ? 1 : (0.3f * triangleRect.Height);
            float offsetW = (0.2f * triangleRect.Width) < 1 ? 1 : (0.2f * triangleRect.Width);
            //缩小三角形
            triangleRect.Height -= offsetH * 2;
            triangleRect.Width -= offsetW * 2;
            triangleRect.Offset(offsetW, offsetH);
            //计算三角形的顶点
            PointF p1 = new PointF(triangleRect.X + triangleRect.Width / 2, triangleRect.Y);
            PointF p2 = new PointF(triangleRect.X, triangleRect.Y + triangleRect.Height);
            PointF p3 = new PointF(triangleRect.X + triangleRect.Width, triangleRect.Y + triangleRect.Height);
            GraphicsPath path = new GraphicsPath();
            path.AddLines(new PointF[] { p2, p1, p1, p3 });
            path.CloseFigure();
            using (SolidBrush triangleBrush = new SolidBrush(TriangleColor))
            {
                g.FillPath(triangleBrush, path);
            }
            //三角进行旋转
            PointF center = new PointF((p2.X + p3.X) / 2, (p2.Y + p3.Y) / 2);
            Matrix m = new Matrix();
            m.RotateAt(180, center);
            m.Translate(0, -2 * offsetH);
            path.Transform(m);
            //反转后的三角形
            using (SolidBrush triangleBrush = new SolidBrush(TriangleColor))
            {
                g.FillPath(triangleBrush, path);
            }
        }

        #region PRIVATE
        /// <summary>
        /// Puts the initial Value text into the TextBox and adds it to the host; the host mouse
        /// handlers are hooked only when the box starts visible.
        /// </summary>
        private void InitTextBox(Control control)
        {
            box.Text = Value.ToString();
            box.ForeColor = this.FoceColor;
            box.Visible = this.Visible;
            Control.Controls.Add(box);
            if (Visible)
            {
                control.MouseDown += Control_MouseDown;
                control.MouseWheel += Control_MouseWheel;
                control.MouseUp += Control_MouseUp;
            }
            box.GotFocus += Box_OnFouces;
            box.MouseClick += Box_OnFouces;
            box.KeyPress += Box_KeyPress;
            box.KeyDown += Box_KeyDown;
            box.KeyUp += Box_KeyUp;
        }
        /// <summary>
        /// Counts digits by repeated division: 24 → 2, 100 → 3.
        /// </summary>
        private int GetMaxDigit(int num)
        {
            int maxDigit = 0;
            while (num != 0)
            {
                num = num / 10;
                maxDigit++;
            }
            return maxDigit;
        }
        #endregion
    }
}
