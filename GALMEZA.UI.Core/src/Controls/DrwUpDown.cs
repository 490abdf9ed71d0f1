/*
 * Paints a value field with up/down arrow glyphs into a host control and writes either Value or a
 * given string into it. Colors start from shared ColorCommon defaults; when MouseEntered is true
 * the button colors switch to their mouse-over variants. Both Draw overloads skip empty areas,
 * call DrawControl to paint the border, button background and arrows and get the text rectangle
 * back, then draw the string in TextForeColor.
 */
using System.Windows.Forms;
using System.Drawing;
using UI.Style.Common;
namespace GALMEZA.UI.Core.Controls
{
    //上下按钮
    public class DrwUpDown:AModule
    {
        public Color BorderColor { get; set; }
        public Color TextForeColor { get; set; }
        public Color BtnBgColor { get; set; }
        public Color BtnFrColor { get; set; }
        public Color MouseEnteredBtnBgColor { get; set; }
        public Color MouseEnteredBtnFrColor { get; set; }
        public Color FocusedTextFrColor { get; set; }
        public Font Font { get; set; }
        public int Value { get; set; }
        /// <summary>
        /// Read only in DrawControl to pick the mouse-over button colors.
        /// </summary>
        public bool MouseEntered { get; set; }
        /// <summary>
        /// When true, a single down arrow is drawn and the button fill is wider.
        /// </summary>
        public bool SingleButton { get; set; }

        public DrwUpDown(Control control)
            : base(control)
        {
            this.BackColor = ColorCommon.CrBtnBack;
            Font = Control.Font;
            BorderColor = ColorCommon.CrComboBorder1;
            // The chained assignment gives focused text the same color as normal text.
            FocusedTextFrColor = TextForeColor = ColorCommon.CrComboFore;
            MouseEnteredBtnFrColor = BtnFrColor = ColorCommon.CrComboBtnFore;
            MouseEnteredBtnBgColor = BtnBgColor = ColorCommon.CrComboBtnBack;
            Control.MouseMove += Control_MouseMove;
            Control.MouseClick += Control_MouseClick;
        }
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Paints the frame and buttons, and returns the rectangle where the caller draws the text.
        /// </summary>
        private RectangleF DrawControl(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            Color btnFrColor = BtnFrColor;
            Color btnBgColor = BtnBgColor;
            if (MouseEntered)
            {
                btnFrColor = MouseEnteredBtnFrColor;
                btnBgColor = MouseEnteredBtnBgColor;
            }

            //绘制边框
            using (SolidBrush borderBrush = new SolidBrush(BorderColor))
            {
                // The whole area is filled with the border color; the button fill below leaves a 1
                // px border at left, top and bottom.
                g.FillRectangle(borderBrush, ClientRectangle);
            }
            //按钮背景
            using (SolidBrush btnBgBrush = new SolidBrush(btnBgColor))
            {
                if (!SingleButton)
                    g.FillRectangle(btnBgBrush, ClientRectangle.Left + 1, ClientRectangle.Top + 1, ClientRectangle.Width - 38, ClientRectangle.Height - 2);
                else
                    g.FillRectangle(btnBgBrush, ClientRectangle.Left + 1, ClientRectangle.Top + 1, ClientRectangle.Width - 20, ClientRectangle.Height - 2);
            }

            using (SolidBrush btnFrBrush = new SolidBrush(btnFrColor))
            {
                if (!SingleButton)
                {
                    // Each glyph gets a 10×6 box whose top is the vertical middle of the area.
                    g.DrawString("▲", FontCommon.BtnFontSmall,btnFrBrush,new RectangleF(ClientRectangle.Right - 31, ClientRectangle.Top + ClientRectangle.Height / 2f, 10, 6));
                    g.DrawString("▼", FontCommon.BtnFontSmall,btnFrBrush,new RectangleF(ClientRectangle.Right - 71, ClientRectangle.Top + ClientRectangle.Height / 2f, 10, 6));

                }
                else
                {
                    g.DrawString("▼", FontCommon.BtnFontSmall, btnFrBrush, new RectangleF(ClientRectangle.Right - 31, ClientRectangle.Top + ClientRectangle.Height / 2f, 10, 6));
                }
            }
            //绘制文本
            int height = 1 + (int)g.MeasureString("0华", Font).Height;
            // Width of a sample of a digit and a CJK glyph, used to size and center the text area.
            int width = 1 + (int)g.MeasureString("0华", Font).Width;
            RectangleF r = ClientRectangle;
            // With a 120×24 area and a 25×17 sample the text rectangle becomes X+48.5, width 95,
            // Y+4.5, height 17.
            r.X = r.X + ((ClientRectangle.Width - width) / 2f + 1);
            r.Width = r.Width - width;
            r.Y = r.Y + ((ClientRectangle.Height - height) / 2f + 1);
            r.Height = height;
            return r;
        }
        public override void Draw(Graphics g, Rectangle rect)
        {
            // A zero or negative size draws nothing, not even the frame.
            if (rect.Height <= 0 || rect.Width <= 0)
                return;
            RectangleF r = DrawControl(g, rect);
            using (SolidBrush textBrush = new SolidBrush(TextForeColor))
            {
                g.DrawString(Value.ToString(),Font,textBrush,r);
            }
        }
        /// <summary>
        /// Same as Draw but shows the given text instead of Value.
        /// </summary>
        public void Draw(Graphics g, Rectangle rect, string text)
        {
            if (rect.Height <= 0 || rect.Width <= 0)
                return;
            RectangleF r = DrawControl(g, rect);
            using (SolidBrush textBrush = new SolidBrush(TextForeColor))
            {
                g.DrawString(text, Font, textBrush, r);
            }
        }
    }
}
