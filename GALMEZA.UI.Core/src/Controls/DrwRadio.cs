/*
 * Draws a radio button, a circle with an optional inner dot and a text label, into a region of a
 * host control and reports hover and clicks. Init loads font and colors from Style for DrwRadio
 * and subscribes to the host's MouseMove and MouseClick. Those handlers hit-test the
 * ClientRectangle stored by the last Draw and react only while Enabled. Draw picks one circle
 * color by state, then either hands all painting to a custom delegate or draws the built-in circle
 * and text. Clicking raises Click but does not change Checked, which callers set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls
{
    public enum RadioStatus
    {
        Normal,
        Disable,
        Checked,
        MouseEnter,
    }
    public class DrwRadio : AModule
    {
        #region 公共属性
        public bool Enabled { get; set; } = true;
        public DrwRadio(Control control) : base(control)
        {
            Init();
        }

        private void Init()
        {
            // Style values are looked up for DrwRadio itself, not for the runtime type.
            Type type = typeof(DrwRadio);
            Font = Style.FontProperty.GetValue<Font>(type);
            ForeColor = Style.ForeColorProperty.GetValue<Color>(type);
            MouseEnterColor = Style.MouseEnteredBgColorProperty.GetValue<Color>(type);
            // Box, checked and hover colors all start equal, so until they are changed the states
            // differ only by the inner dot.
            CheckedColor = MouseEnterColor;
            BoxColor = CheckedColor;
            DisableBgColor = Style.DisabledColorProperty.GetValue<Color>(type);
            BoxAlign = ContentAlignment.MiddleLeft;
            Control.MouseMove += Control_MouseMove;
            Control.MouseClick += Control_MouseClick;
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (Enabled)
            {
                if (ClientRectangle.Contains(e.Location)) Click?.Invoke(this, e);
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            // When disabled, hover is forced off, so neither the hover color nor the hover
            // delegate applies.
            if (Enabled)
            {
                if (ClientRectangle.Contains(e.Location)) MouseEntered = true;
                else MouseEntered = false;
            }
            else MouseEntered = false;
        }

        public string Text { get; set; }

        public event EventHandler<EventArgs> Click;

        private bool mouseEntered;
        public bool MouseEntered
        {
            get => mouseEntered;
            set
            {
                if (value != mouseEntered)
                {
                    mouseEntered = value;
                    Invalidate(ClientRectangle);
                }
            }
        }
        private bool check;
        /// <summary>
        /// Repaints only when the value changes.
        /// </summary>
        public bool Checked
        {
            get => check;
            set
            {
                if (value != check)
                {
                    check = value;
                    Invalidate(ClientRectangle);
                }
            }
        }
        public object Value { get; set; }
        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Color BoxColor { get; set; }

        public Color MouseEnterColor { get; set; }

        public Color CheckedColor { get; set; }

        public ContentAlignment BoxAlign { get; set; }

        /// <summary>
        /// 自定义绘制未选中状态
        /// </summary>
        public Action<DrwRadio, Graphics, Rectangle> CustomDrwBox { get; set; }

        /// <summary>
        /// 自定义绘制鼠标移动入口状态
        /// </summary>
        public Action<DrwRadio, Graphics, Rectangle> CustomDrwMouseEnterBox { get; set; }

        /// <summary>
        /// 自定义绘制选中状态
        /// </summary>
        public Action<DrwRadio, Graphics, Rectangle> CustomDrwCheckedBox { get; set; }

        public Color DisableBgColor { get; set; }
        #endregion

        public override void Draw(Graphics g, Rectangle rect)
        {
            //定义抗锯齿三宝
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            ClientRectangle = rect;
            int posX = ClientRectangle.Left;
            int posY = ClientRectangle.Top;
            Color boxColor = BoxColor;
            // The order of precedence is disabled, then checked, then hover, then BoxColor, so a
            // disabled checked radio draws in DisableBgColor.
            if (!Enabled)
            {
                boxColor = DisableBgColor;
            }
            else if (Checked)
            {
                boxColor = CheckedColor;
            }
            else if (MouseEntered)
            {
                boxColor = MouseEnterColor;
            }

            // The height of "0", rounded up, serves as the text line height for vertical
            // centering.
            int txtHeight = (int)Math.Ceiling(g.MeasureString("0", Font).Height);
            // A custom delegate replaces all built-in painting, text included, and runs regardless
            // of Enabled. Since a radio is either checked or not, CustomDrwMouseEnterBox is
            // reached only when the delegate for the current checked state is null.
            if (Checked && CustomDrwCheckedBox != null)
            {
                CustomDrwCheckedBox(this, g, rect); 
                return;
            }
            if (!Checked && CustomDrwBox != null)
            {
                CustomDrwBox(this, g, rect);
                return;
            }
            if (MouseEntered && CustomDrwMouseEnterBox != null)
            {
                CustomDrwMouseEnterBox(this, g, rect);
                return;
            }
            // Only MiddleLeft has built-in drawing; any other BoxAlign draws nothing.
            if (BoxAlign == ContentAlignment.MiddleLeft)
            {
                using (Pen pen = new Pen(boxColor, 1))
                {
                    // Sizes scale with the height: at height 20 the circle is 16×16 at (x + 1.6, y
                    // + 2) and the dot is 8×8 at (x + 6, y + 6).
                    RectangleF radioRect = new RectangleF(posX + ClientRectangle.Height * 0.08f, posY + ClientRectangle.Height * 0.1f, ClientRectangle.Height * 0.8f, ClientRectangle.Height * 0.8f);
                    g.DrawEllipse(pen, radioRect);
                    if (Checked)
                    {
                        //画内部
                        RectangleF fillRectangle = new RectangleF(posX + ClientRectangle.Height * 0.3f, posY + ClientRectangle.Height * 0.3f, ClientRectangle.Height * 0.4f, ClientRectangle.Height * 0.4f);
                        using (SolidBrush brush = new SolidBrush(boxColor))
                        {
                            g.FillEllipse(brush, fillRectangle);
                        }

                    }
                    // At height 20 the text starts 3.2 px after the circle's right edge (x + 20.8)
                    // and is W − 19.2 wide. Its top centers txtHeight using integer division plus
                    // 1.
                    RectangleF txtRect = new RectangleF(radioRect.Right + radioRect.Width * 0.2f, posY + (ClientRectangle.Height - txtHeight) / 2 + 1, ClientRectangle.Width - radioRect.Width * 1.2f, txtHeight);
                    //字体颜色处理
                    using (SolidBrush brush = new SolidBrush(Enabled ? ForeColor : DisableBgColor))
                    {
                        // Disabled text is drawn in DisableBgColor instead of ForeColor.
                        g.DrawString(Text, Font, brush, txtRect, global::UI.Style.Common.StringFormats.MiddleLeft);
                    }
                }
            }
        }
    }
}
