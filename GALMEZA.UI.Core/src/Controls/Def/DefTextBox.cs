using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    /// <summary>
    /// 自绘边框的输入框：边框画在控件内（可选边、圆角、获得焦点变色），PaddingEx 为文字四周的留白，
    /// 空文本且未获得焦点时显示 PlaceHolder。子类可在留白处绘制（AddLeftDraw/AddRightDraw）。
    /// </summary>
    public class DefTextBox : TextBox
    {
        /// <summary>
        /// 画边框的边
        /// </summary>
        [Flags]
        public enum BorderPos
        {
            None = 0,
            Left = 1,
            Top = 2,
            Right = 4,
            Bottom = 8,
            All = Left | Top | Right | Bottom,
        }

        private Padding paddingEx;
        private bool entered;

        /// <summary>
        /// 只在右侧留白处绘制（子类用）
        /// </summary>
        public bool isOnlyRightPaddingEx;

        public DefTextBox()
        {
            BorderStyle = BorderStyle.None;
            // EM_SETRECT 只对多行输入框生效，回车在 OnKeyPress 中拦掉
            Multiline = true;
            WordWrap = false;
            BackColor = Style.BackColorProperty.GetValue<Color>(typeof(DefTextBox));
            ForeColor = Style.CmptFore;
            Font = FontCommon.DefTextBoxFont;
            BorderColor = Style.TxtBorderColorCommon;
            FocusBorderColor = Style.Color_3379F3;
            BorderPositon = BorderPos.All;
        }

        public Color BorderColor { get; set; }
        public Color FocusBorderColor { get; set; }
        public BorderPos BorderPositon { get; set; }
        public bool IsRoundBorder { get; set; }
        public string PlaceHolder { get; set; }

        /// <summary>
        /// 掩码字符：多行输入框不掩码，设了掩码字符即改为单行
        /// </summary>
        public new char PasswordChar
        {
            get { return base.PasswordChar; }
            set
            {
                base.PasswordChar = value;
                if (value != '\0')
                {
                    MinimumSize = new Size(0, Height);
                    Multiline = false;
                }
            }
        }

        /// <summary>
        /// 单行输入框按字体定高：设了掩码字符的框以最小高度留住调用方给的高度（先给大小再设掩码亦然）
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (PasswordChar != '\0' && (specified & BoundsSpecified.Height) != 0)
            {
                MinimumSize = new Size(0, height);
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// 鼠标在输入框内
        /// </summary>
        public bool Entered
        {
            get { return entered; }
            set
            {
                if (entered != value)
                {
                    entered = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// 文字区域四周的留白
        /// </summary>
        public Padding PaddingEx
        {
            get { return paddingEx; }
            set
            {
                paddingEx = value;
                SetTextRect();
            }
        }

        /// <summary>
        /// 按给定区域放置输入框（空区域即不显示）
        /// </summary>
        public void Draw(Rectangle rect)
        {
            if (Bounds != rect)
            {
                Bounds = rect;
            }
        }

        protected virtual void BeginDraw()
        {
        }

        protected virtual void AddLeftDraw(Graphics g)
        {
        }

        protected virtual void AddRightDraw(Graphics g)
        {
        }

        private void SetTextRect()
        {
            if (!IsHandleCreated || paddingEx == Padding.Empty)
            {
                return;
            }
            var rect = new Win32.RECT
            {
                Left = paddingEx.Left,
                Top = paddingEx.Top,
                Right = Math.Max(paddingEx.Left, Width - paddingEx.Right),
                Bottom = Math.Max(paddingEx.Top, Height - paddingEx.Bottom)
            };
            Win32.SendMessage(Handle, Win32.EM_SETRECT, 0, ref rect);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SetTextRect();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetTextRect();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!AcceptsReturn && (e.KeyChar == '\r' || e.KeyChar == '\n'))
            {
                e.Handled = true;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            Entered = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Entered = false;
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == Win32.WM_PAINT)
            {
                using (Graphics g = CreateGraphics())
                {
                    BeginDraw();
                    if (string.IsNullOrEmpty(Text) && !Focused && !string.IsNullOrEmpty(PlaceHolder))
                    {
                        var rect = new Rectangle(paddingEx.Left, paddingEx.Top, Width - paddingEx.Horizontal, Height - paddingEx.Vertical);
                        using (SolidBrush brush = new SolidBrush(Style.Color_666D89))
                        {
                            g.DrawString(PlaceHolder, Font, brush, rect, StringFormats.MiddleLeft);
                        }
                    }
                    AddLeftDraw(g);
                    AddRightDraw(g);
                    DrawBorder(g);
                }
            }
        }

        private void DrawBorder(Graphics g)
        {
            using (Pen pen = new Pen(Focused ? FocusBorderColor : BorderColor))
            {
                int r = Width - 1, b = Height - 1;
                if (IsRoundBorder)
                {
                    GraphicsPath path = DrawUtil.DrawRoundRect(0, 0, r, b, 3);
                    if (path != null)
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawPath(pen, path);
                        return;
                    }
                }
                if ((BorderPositon & BorderPos.Left) != 0) g.DrawLine(pen, 0, 0, 0, b);
                if ((BorderPositon & BorderPos.Top) != 0) g.DrawLine(pen, 0, 0, r, 0);
                if ((BorderPositon & BorderPos.Right) != 0) g.DrawLine(pen, r, 0, r, b);
                if ((BorderPositon & BorderPos.Bottom) != 0) g.DrawLine(pen, 0, b, r, b);
            }
        }
    }

    /// <summary>
    /// 背景半透明的输入框（BackAlpha 为背景色的透明度），空文本时显示 PlaceHolder
    /// </summary>
    public class DefAlphaBlendTextBox : TextBox
    {
        private int backAlpha = 255;

        public DefAlphaBlendTextBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public string PlaceHolder { get; set; }

        public int BackAlpha
        {
            get { return backAlpha; }
            set
            {
                backAlpha = value;
                BackColor = BackColor;
            }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = Color.FromArgb(backAlpha, value); }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == Win32.WM_PAINT && string.IsNullOrEmpty(Text) && !Focused && !string.IsNullOrEmpty(PlaceHolder))
            {
                using (Graphics g = CreateGraphics())
                using (SolidBrush brush = new SolidBrush(Style.Color_666D89))
                {
                    g.DrawString(PlaceHolder, Font, brush, ClientRectangle, StringFormats.MiddleLeft);
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
    }

    /// <summary>
    /// 双缓冲面板
    /// </summary>
    public class DefPanel : Panel
    {
        public DefPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }
    }
}
