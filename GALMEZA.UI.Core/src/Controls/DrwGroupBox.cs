/*
 * Draws a framed group: a rounded border, a caption centred on the top edge, then each object in
 * Content, and finally an optional CustomContent callback. Content items are drawn by reflection,
 * so each must expose a public Draw taking a Graphics and a Rectangle, and a Rectangle
 * ClientRectangle property.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwGroupBox : AModule
    {
        public string Text { get; set; }
        public Font Font { get; set; }

        public List<Object> Content { get; set; }
        public DrwGroupBox(Control control) : base(control)
        {
            this.Content = new List<object>();
            this.isInitialContent = false;
        }

        bool isInitialContent;
        public Action<Graphics, Rectangle> CustomContent;

        public override void Draw(Graphics g, Rectangle r)
        {
            this.ClientRectangle = r;

            var path = DrawUtil.DrawRoundRect(r.Left, r.Top, r.Width, r.Height, 2, DrawUtil.RoundPos.All);
            g.SmoothingMode = SmoothingMode.HighQuality;
            using (var pen = new Pen(ColorTranslator.FromHtml("#C4C4C9")))
            {
                if (path != null)
                {
                    g.DrawPath(pen, path);
                }
                using (var brush = new SolidBrush(ColorTranslator.FromHtml("#243853")))
                {
                    float backWidth = g.MeasureString(this.Text, this.Font).Width;
                    float backHeight = g.MeasureString(this.Text, this.Font).Height;

                    // The caption box is centred horizontally and straddles the top border. For r
                    // (10,20,200,100) and text 60x16 it is (80,12,60,16), and its fill hides the
                    // border behind the text.
                    RectangleF backRect = new RectangleF(r.Left + r.Width * 0.5f - backWidth * 0.5f, r.Y - backHeight * 0.5f, backWidth, backHeight);
                    using (var backBrush = new SolidBrush(ColorTranslator.FromHtml("#F1F4FA")))
                    {
                        g.FillRectangle(backBrush, backRect);
                    }
                    g.DrawString(this.Text, this.Font, brush, backRect, global::UI.Style.Common.StringFormats.MiddleCenter);
                }
            }

            g.SmoothingMode = SmoothingMode.Default;

            for (int i = 0; i < this.Content.Count; i++)
            {
                Type type = this.Content[i].GetType();
                MethodInfo method = type.GetMethod("Draw");
                Rectangle rect = (Rectangle)type.GetProperty("ClientRectangle").GetValue(this.Content[i]);
                // Only on the first Draw are child rectangles shifted by the group origin, turning
                // relative positions into absolute ones. Later calls reuse each child's stored
                // rectangle, which relies on the child's Draw storing the rectangle it receives,
                // as the modules here do. Children added after the first Draw are not shifted.
                if (!this.isInitialContent)
                {
                    rect = new Rectangle(rect.X + r.X, rect.Y + r.Y, rect.Width, rect.Height);
                }
                method.Invoke(this.Content[i], new object[] { g, rect });
            }
            this.isInitialContent = true;
            // CustomContent runs last, over the children, with the whole group rectangle.
            if (this.CustomContent != null)
                this.CustomContent(g, r);
        }
    }
}
