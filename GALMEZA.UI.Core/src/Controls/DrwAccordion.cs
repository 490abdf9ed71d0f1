/*
 * Draws a collapsible panel into a host control: a title bar with an optional icon, title text and
 * extra caller-drawn content, and below it a content area that another module fills. Construction
 * copies the host's fore color, back color and font as defaults and subscribes to the host's mouse
 * clicks. Each Draw forces the panel height to Height, stores the area in ClientRectangle and
 * paints content before the title bar. When shrinking is enabled, Draw also recomputes ShrinkRect
 * and paints the arrow. A click inside the last-drawn ShrinkRect asks CustomShrink for the new
 * collapsed state and invalidates the host so the next Draw shows it.
 */
using UI.Style;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    /// <summary>
    /// 手风琴:折叠视图
    /// </summary>
    public class DrwAccordion : AModule
    {
        /// <summary>
        /// 布局内容模块
        /// </summary>
        public AModule ModContent { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 标题图标
        /// </summary>
        public Image Icon { get; set; }
        /// <summary>
        /// 标题高度
        /// </summary>
        public int TitleHeight { get; set; }
        #region 颜色设置
        /// <summary>
        /// 标题字体的颜色
        /// </summary>
        public Color ForeColor { get; set; }
        /// <summary>
        /// 标题字体
        /// </summary>
        public Font Font { get; set; }
        /// <summary>
        /// Alignment of the title text inside its rectangle; Init sets it to middle-left.
        /// </summary>
        public StringFormat StringFormat;
        /// <summary>
        /// 标题背景颜色
        /// </summary>
        public Color TitleBgColor { get; set; }
        /// <summary>
        /// 内容背景颜色
        /// </summary>
        public Color ContentBgColor { get; set; }
        #endregion

        #region 收缩相关
        /// <summary>
        /// 是否支持收缩
        /// </summary>
        public bool IsSupportShrink { get; set; }
        /// <summary>
        /// 收缩标志
        /// </summary>
        public bool IsShrink { get; set; }
        /// <summary>
        /// 收缩按钮范围
        /// </summary>
        public Rectangle ShrinkRect { get; set; }
        /// <summary>
        /// 返回刷新后的收缩值
        /// </summary>
        public Func<bool, bool> CustomShrink { get; set; }
        /// <summary>
        /// 自定义绘制的标题
        /// </summary>
        public Action<Graphics, Rectangle> CustomTitle { get; set; }
        #endregion
        /// <summary>
        /// Init reads the host through Control, which the base constructor receives before this
        /// body runs.
        /// </summary>
        public DrwAccordion(Control control):base(control)
        {
            Init();
        }
        /// <summary>
        /// 手风琴高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Only colors, font and alignment get defaults here; TitleHeight and Height stay 0 until a
        /// caller sets them, so the panel draws with no height.
        /// </summary>
        private void Init()
        {
            this.ForeColor = Control.ForeColor;
            ContentBgColor = Control.BackColor;
            Font = Control.Font;
            StringFormat = StringFormats.MiddleLeft;//default
            Control.MouseClick += Control_MouseClick;
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (IsSupportShrink)
            {
                // ShrinkRect is assigned only in DrawShrink, so before the first Draw it is empty
                // and contains no point; without CustomShrink the click is ignored and IsShrink
                // never changes.
                if (ShrinkRect.Contains(e.Location) && CustomShrink != null)
                {
                    // CustomShrink gets the current state and returns the new one; a callback
                    // returning !current flips the panel on each click.
                    IsShrink = CustomShrink(IsShrink);
                    // Forces a repaint so Draw picks the content branch again with the new
                    // IsShrink.
                    Control.Invalidate();
                }
            }
            
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // Only the height is overridden; the caller's position and width are kept.
            rect.Height = Height;
            ClientRectangle = rect;
            #region Draw Content
            // Content shows when the panel cannot shrink or is expanded, so a panel
            // that cannot shrink always draws its content.
            if (!IsSupportShrink || !IsShrink)
            {
                // Content begins right under the title bar.
                int top = ClientRectangle.Top + TitleHeight;
                using (SolidBrush contentBrush = new SolidBrush(ContentBgColor))
                {
                    // Insets the content by 1 px on left, right and bottom; e.g. ClientRectangle
                    // (0,0,200,150) with TitleHeight 30 gives (1,30,198,119).
                    Rectangle cr = new Rectangle(ClientRectangle.Left + 1, top, ClientRectangle.Width - 2, ClientRectangle.Bottom - top - 1);
                    g.FillRectangle(contentBrush, cr);
                    if(ModContent!=null)
                        ModContent.Draw(g, cr);
                }
            }
            #endregion
            #region Draw TitleBar
            // The title bar is painted after the content so it always lies on top of it.
            using (SolidBrush titleBrush = new SolidBrush(this.ForeColor))
            {
                using (SolidBrush titleBarBrush = new SolidBrush(TitleBgColor))
                {
                    Rectangle tr = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, TitleHeight);
                    g.FillRectangle(titleBarBrush, tr);
                    if (Icon != null)
                    {
                        // With TitleHeight 30 the icon is 21 px square at (left+6.6, top+3.6), and
                        // the text rectangle then shifts right by 33 px.
                        int offset = 3;
                        float ioffset = TitleHeight * 0.12f;
                        float size = TitleHeight * 0.7f;
                        g.DrawImage(Icon, (float)tr.Left + ioffset + offset, (float)tr.Top + ioffset, size, size);
                        tr.X += TitleHeight + offset;
                        tr.Width -= TitleHeight + offset;
                    }
                    // Height of one text line, measured on a sample of a CJK glyph and a Latin
                    // letter, plus 1 px.
                    int height = 1 + (int)g.MeasureString("华S", Font).Height;
                    // Centers the text line in the title bar; TitleHeight 30 and a line of 17 give
                    // an offset of 6 (integer division of 13 by 2).
                    tr.Y += (TitleHeight - height) / 2;
                    tr.Height = height;
                    g.DrawString(Title, Font, titleBrush, tr, StringFormat);
                    // CustomTitle gets the text rectangle after the icon shift and centering, not
                    // the full title bar.
                    CustomTitle?.Invoke(g, tr);
                }
            }
            // Drawn last so the arrow sits on top of the title and any custom title drawing.
            if (IsSupportShrink)
                DrawShrink(g);
            #endregion
        }
        private void DrawShrink(Graphics g)
        {
            // The gap is 30% of the title height; with TitleHeight 30 it is 9, giving a 12×13
            // rectangle at (Right−23, Top+9).
            int space = (int)(0.3 * TitleHeight);
            // Storing the rectangle here is what makes the click test follow the panel wherever it
            // was last drawn.
            this.ShrinkRect = new Rectangle(
                ClientRectangle.Right - 14 - space,
                ClientRectangle.Top + space,
                12, (int)(space * 1.5));
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (SolidBrush b = new SolidBrush(Color.FromArgb(216, 216, 216)))
            {
                // Expanded shows a triangle pointing up (apex at top middle); collapsed shows one
                // pointing down (apex at bottom middle).
                if (!IsShrink)
                    g.FillPolygon(b, new Point[] { 
                        new Point(ShrinkRect.Left + ShrinkRect.Width / 2, ShrinkRect.Top),
                        new Point(ShrinkRect.Left, ShrinkRect.Bottom),
                        new Point(ShrinkRect.Right, ShrinkRect.Bottom) 
                    }, System.Drawing.Drawing2D.FillMode.Winding);
                else
                    g.FillPolygon(b, new Point[] { 
                        ShrinkRect.Location,
                        new Point(ShrinkRect.Right, ShrinkRect.Top),
                        new Point(ShrinkRect.Left+ShrinkRect.Width/2, ShrinkRect.Bottom)
                    }, System.Drawing.Drawing2D.FillMode.Winding);
            }
            // Restores default smoothing so later drawing on the same Graphics is not antialiased.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
        }
    }
}
