using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    /// <summary>
    /// 自绘按钮：普通、悬停、选中三种状态各有背景色、文字色和字体，可带图标、边框和圆角，
    /// 点击宿主控件上按钮所在区域时触发 Click。
    /// </summary>
    public class DrwButton : AModule
    {
        private bool focused;
        private bool mouseEntered;
        private string text;

        public DrwButton(Control control) : base(control)
        {
            Type type = GetType();
            BackColor = Style.BackColorProperty.GetValue<Color>(type);
            ForeColor = Color.White;
            Font = Style.FontProperty.GetValue<Font>(type);
            MouseEnteredBgColor = Style.MouseEnteredBgColorProperty.GetValue<Color>(type);
            FocusedBgColor = MouseEnteredBgColor;
            TextFormat = StringFormats.MiddleCenter;
            PicAlign = ContentAlignment.MiddleCenter;
            IsEnabled = true;
            IsFillet = true;
            Radis = 2;
            RoundPos = DrawUtil.RoundPos.All;
            BorderColor = MouseEnteredBorderColor = Style.Color_3379F3;

            Control.MouseMove += Control_MouseMove;
            Control.MouseLeave += Control_MouseLeave;
            Control.MouseClick += Control_MouseClick;
        }

        #region 属性

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    Invalidate();
                }
            }
        }
        public object Tag { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public StringFormat TextFormat { get; set; }

        public Color MouseEnteredBgColor { get; set; }
        public Color MouseEnteredFrColor { get; set; }
        public Font MouseEnteredFont { get; set; }
        public Color FocusedBgColor { get; set; }
        public Color FocusedFrColor { get; set; }
        public Font FocusedFont { get; set; }

        public bool IsDrawBorder { get; set; }
        public Color BorderColor { get; set; }
        public Color MouseEnteredBorderColor { get; set; }
        /// <summary>
        /// 选中时只在底部画下划线
        /// </summary>
        public bool IsUnderLineFocused { get; set; }

        /// <summary>
        /// 圆角
        /// </summary>
        public bool IsFillet { get; set; }
        public float Radis { get; set; }
        public DrawUtil.RoundPos RoundPos { get; set; }

        public Image Icon { get; set; }
        public Image MouseEnterIcon { get; set; }
        /// <summary>
        /// 图标位置：MiddleLeft 时图标占左侧正方形，文字在其右；其它对齐方式在整个区域内对齐
        /// </summary>
        public ContentAlignment PicAlign { get; set; }
        /// <summary>
        /// 修正图标区域：(图标, 图标所在区域) 返回绘制区域
        /// </summary>
        public Func<Image, RectangleF, RectangleF> PicRepair { get; set; }

        /// <summary>
        /// 不可用时不响应点击，文字用不可用色
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 自定义绘制（背景和文字）：(按钮, g, 区域, 当前背景色)
        /// </summary>
        public Action<DrwButton, Graphics, Rectangle, Color> CustomBg { get; set; }
        public Action<DrwButton, Graphics, Rectangle, Color> CustomEnterBg { get; set; }
        public Action<DrwButton, Graphics, Rectangle, Color> CustomFocusedBg { get; set; }

        public event EventHandler<EventArgs> Click;
        public event Action<DrwButton, bool> FocusChanged;

        public bool Focused
        {
            get { return focused; }
            set
            {
                if (focused != value)
                {
                    focused = value;
                    FocusChanged?.Invoke(this, value);
                    Invalidate();
                }
            }
        }

        public bool MouseEntered
        {
            get { return mouseEntered; }
            set
            {
                if (mouseEntered != value)
                {
                    mouseEntered = value;
                    Invalidate();
                }
            }
        }

        #endregion

        public void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            MouseEntered = ClientRectangle.Contains(e.Location);
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            MouseEntered = false;
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (IsEnabled && e.Button == MouseButtons.Left && ClientRectangle.Contains(e.Location))
            {
                OnClick(e);
            }
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            Color bg = BackColor, fr = ForeColor;
            Font font = Font;
            var custom = CustomBg;
            if (Focused && !IsUnderLineFocused)
            {
                bg = FocusedBgColor;
                fr = FocusedFrColor;
                font = FocusedFont;
                custom = CustomFocusedBg ?? custom;
            }
            else if (MouseEntered && IsEnabled)
            {
                bg = MouseEnteredBgColor;
                fr = MouseEnteredFrColor;
                font = MouseEnteredFont;
                custom = CustomEnterBg ?? custom;
            }
            else if (Focused)
            {
                fr = FocusedFrColor;
                font = FocusedFont;
            }
            if (fr.IsEmpty) fr = ForeColor;
            if (font == null) font = Font;
            if (!IsEnabled) fr = Style.DisabledColorProperty.GetValue<Color>(GetType());

            GraphicsPath path = IsFillet ? DrawUtil.DrawRoundRect(rect.X, rect.Y, rect.Width - 1, rect.Height - 1, Radis, RoundPos) : null;
            if (custom != null)
            {
                custom(this, g, rect, bg);
            }
            else
            {
                if (!bg.IsEmpty && bg.A > 0)
                {
                    using (SolidBrush brush = new SolidBrush(bg))
                    {
                        if (path != null) g.FillPath(brush, path); else g.FillRectangle(brush, rect);
                    }
                }
            }
            if (IsDrawBorder)
            {
                using (Pen pen = new Pen(MouseEntered ? MouseEnteredBorderColor : BorderColor))
                {
                    if (path != null) g.DrawPath(pen, path); else g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                }
            }
            if (IsUnderLineFocused && Focused)
            {
                using (Pen pen = new Pen(fr, 2))
                {
                    g.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                }
            }

            RectangleF textRect = rect;
            Image icon = MouseEntered && MouseEnterIcon != null ? MouseEnterIcon : Icon;
            if (icon != null)
            {
                RectangleF area = rect;
                if (PicAlign == ContentAlignment.MiddleLeft && !string.IsNullOrEmpty(Text))
                {
                    area = new RectangleF(rect.X, rect.Y, rect.Height, rect.Height);
                    textRect = new RectangleF(area.Right, rect.Y, rect.Width - area.Width, rect.Height);
                }
                g.DrawImage(icon, PicRepair != null ? PicRepair(icon, area) : AlignImage(icon, area));
            }
            if (custom == null && !string.IsNullOrEmpty(Text))
            {
                using (SolidBrush brush = new SolidBrush(fr))
                {
                    g.DrawString(Text, font, brush, textRect, TextFormat);
                }
            }
        }

        /// <summary>
        /// 图标按原尺寸（不超过区域）放在区域内的 PicAlign 位置
        /// </summary>
        private RectangleF AlignImage(Image icon, RectangleF area)
        {
            float w = Math.Min(icon.Width, area.Width), h = Math.Min(icon.Height, area.Height);
            float x = area.X, y = area.Y;
            switch (PicAlign)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x += (area.Width - w) / 2;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x += area.Width - w;
                    break;
            }
            switch (PicAlign)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y += (area.Height - h) / 2;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y += area.Height - h;
                    break;
            }
            return new RectangleF(x, y, w, h);
        }
    }

    /// <summary>
    /// Style 中按钮样式的扩展写法
    /// </summary>
    public static class DrwButtonStyleExtension
    {
        public static DrwButton SetStyleToButtonAsPosition(this DrwButton btn)
        {
            return Style.SetStyleToButtonAsPosition(btn);
        }

        public static DrwButton SetStyleToButtonTabNoBack(this DrwButton btn)
        {
            return Style.SetStyleToButtonTabNoBack(btn);
        }

        public static DrwButton SetStyleToButtonTabHLikeLable(this DrwButton btn)
        {
            return Style.SetStyleToButtonTabHLikeLable(btn);
        }
    }
}
