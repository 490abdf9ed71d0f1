/*
 * Splits a host control region into tool, tab and page areas according to Tabdock, draws a row or
 * column of DrwButton tabs, tracks which tab has focus and offers a shrink hit area. Draw
 * recomputes ShrinkRect and the three areas from its rectangle on each call, then DrawTabs fills
 * the tab area, sets RealTabWidth and draws each tab. The MouseDown handler maps the pointer to a
 * tab using TabArea and RealTabWidth from the last Draw, so tab selection needs a prior paint.
 * Shrinking happens only through CustomShrink, which receives the current IsShrink and returns the
 * new value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwTabAccControl : AModule
    {
        public enum TabDock
        {
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        /// <summary>
        /// Width kept free at the right end of the tab area; used only for the Top dock.
        /// </summary>
        public int shrinkWidth;//缩略按钮的宽度

        /// <summary>
        /// 标题栏高度
        /// </summary>
        public int TitleHeight { get; set; }

        /// <summary>
        /// 缩略按钮的矩形
        /// </summary>
        public Rectangle ShrinkRect { get; set; }


        /// <summary>
        /// 整个控件的高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 公共属性：是否展开
        /// </summary>
        public bool IsShrink { get; set; }

        /// <summary>
        /// 是否支持展开和缩小
        /// </summary>
        public bool IsSupportShrink { get; set; }

        /// <summary>
        /// 自定义展开收缩
        /// </summary>
        /// <example> 
        /// bool(IsOpen);
        /// </example>
        public Func<bool, bool> CustomShrink { get; set; }

        /// <summary>
        /// Only read for horizontal docks, where DrawTabs draws an underline under each tab.
        /// </summary>
        public bool IsShowBottomLine;//是否画出标题下划线
        public Color BottomLineColor { get; set; }//标题下划线的颜色

        public Color BottomLineSelectColor { get; set; } //标题下划线选中后的颜色


        #region 构造
        public DrwTabAccControl(Control control) : base(control)
        {
            // ToolCount comes from Tools, so with no tools the tool area has zero size and the tab
            // area starts at the client edge.
            Tools = new List<DrwButton>();
            Tabs = new List<DrwButton>();
            Tabdock = TabDock.Top;
            minTabWidth = 15;
            TabHeigth = 20;
            shrinkWidth = 50;
            BackColor = ColorCommon.CrTableNameBack;
            Control.MouseClick += Control_MouseClick;
            Init();
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (IsSupportShrink)//支持
            {
                // Needs IsSupportShrink, a hit on ShrinkRect and a CustomShrink callback; without
                // the callback the click does nothing.
                if (ShrinkRect.Contains(e.Location)&& CustomShrink != null)//鼠标点击缩放按钮
                {
                    IsShrink = CustomShrink(IsShrink);//缩放
                    Control.Invalidate();
                }
            }
        }

         private void Init()
        {
            BottomLineColor= ColorCommon.CrFormBack;//默认
            BottomLineSelectColor = ColorCommon.CrBtnConfirm;//默认
            AllowUserAddPage = true;
            Control.MouseDown += Control_MouseDown;
        }

        /// <summary>
        /// Picks the tab whose span along the strip strictly contains the pointer. Horizontal
        /// example: TabArea.Left 100, RealTabWidth 50 and X 170 give offset 20 for tab 1, inside
        /// (0, 50). A pointer exactly on a tab's start edge matches no tab.
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (TabArea.Contains(e.Location))
            {
                int idx = -1;
                for (int i = 0; i < this.TabCount; i++)
                {
                    if (!(isVertical && (e.Y - (TabArea.Top + i * RealTabWidth) > 0 && e.Y - (TabArea.Top + i * RealTabWidth) < RealTabWidth) ||
                        !isVertical && (e.X - (TabArea.Left + i * RealTabWidth) > 0 && e.X - (TabArea.Left + i * RealTabWidth) < RealTabWidth))) continue;
                    idx = i;
                    Tabs[i].Focused = true;
                    // Only the page area is invalidated after a tab gains focus.
                    Invalidate(PageArea);
                    break;
                }
                // Other tabs lose focus only when a tab was hit, so clicking empty strip space
                // keeps the current focus.
                if (idx >= 0)
                {
                    for (int i = 0; i < TabCount; i++)
                    {
                        if (i != idx) Tabs[i].Focused = false;
                    }
                }

            }
        }
        #endregion

        public void AddTab(DrwButton tab)
        {
            // Ignored while AllowUserAddPage is false; Init sets it to true.
            if (this.AllowUserAddPage)
            {
                Tabs.Add(tab);//实列化后的子菜单选项
                this.Invalidate();
            }
        }

        #region 公共属性 私有属性
        public bool AllowDrap { get => Control.AllowDrop; set => this.Control.AllowDrop = value; }
        public bool AllowUserAddPage { get; set; }
        public bool AllowUserDeletePage { get; set; }
        List<DrwButton> Tools { get; set; }
        List<DrwButton> Tabs { get; set; }
        public TabDock Tabdock { get; set; }
        public int TabCount { get => Tabs.Count; }
        public int ToolCount { get => Tools.Count; }
        public int TabWidth { get; set; }
        /// <summary>
        /// Overwritten by DrawTabs on every paint that has at least one tab.
        /// </summary>
        public float RealTabWidth { get; set; }
        public int TabHeigth { get; set; }
        public Color TabsBackColor { get; set; }
        public Action<Graphics> CustomDrawPage { get; set; }

        Rectangle TabArea { get; set; }
        Rectangle ToolArea { get; set; }
        public Rectangle PageArea { get; set; }
        #endregion

        #region private

        private bool isVertical
        {
            get
            {
                // Left (0) and Right (2) are even and give a vertical strip; Top (1) and Bottom
                // (3) give a horizontal one.
                return ((int)Tabdock) % 2 == 0;
            }
        }
        private int minTabWidth;
        #endregion
        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;
            // Example: TitleHeight 40 gives width 12 and a 12×18 ShrinkRect at (Right − 26, Top +
            // 12). With TitleHeight 0 the rectangle has zero height.
            int width = (int)(TitleHeight * 0.3);
            ShrinkRect = new Rectangle(ClientRectangle.Right - 14 - width, ClientRectangle.Top + width, 12, (int)(width * 1.5));
            float refreshTop = 0;
            switch (this.Tabdock)
            {
                case TabDock.Left:
                    ToolArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, TabHeigth, TabHeigth * ToolCount);
                    TabArea = new Rectangle(ClientRectangle.Left, ToolArea.Bottom, TabHeigth, ClientRectangle.Height - ToolArea.Height);
                    PageArea = new Rectangle(TabArea.Left + TabHeigth, ClientRectangle.Top, ClientRectangle.Width - TabHeigth, ClientRectangle.Height);
                    break;
                case TabDock.Top:
                    ToolArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, TabHeigth * ToolCount, TabHeigth);
                    // Only the Top dock subtracts shrinkWidth (default 50) from the tab strip
                    // length.
                    TabArea = new Rectangle(ToolArea.Right, ClientRectangle.Top, ClientRectangle.Right - ToolArea.Right - shrinkWidth, TabHeigth);
                    PageArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top + TabHeigth, ClientRectangle.Width, ClientRectangle.Height - TabHeigth);
                    break;
                case TabDock.Right:
                    ToolArea = new Rectangle(ClientRectangle.Right - TabHeigth, ClientRectangle.Top, TabHeigth, TabHeigth * ToolCount);
                    TabArea = new Rectangle(ToolArea.Left, ToolArea.Bottom, TabHeigth, ClientRectangle.Height - ToolArea.Height);
                    PageArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width - TabHeigth, ClientRectangle.Height);
                    break;
                case TabDock.Bottom:
                    ToolArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Bottom - TabHeigth, TabHeigth * ToolCount, TabHeigth);
                    TabArea = new Rectangle(ToolArea.Right, ToolArea.Top, ClientRectangle.Width - ToolArea.Width, TabHeigth);
                    PageArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height - TabHeigth);
                    break;
            }
            refreshTop = refreshTop + DrawTabs(g);
        }

        private float DrawTools(Graphics g)
        {
            float top = 0;
            switch (this.Tabdock)
            {
                case TabDock.Left:
                    break;
                case TabDock.Top:
                    break;
                case TabDock.Right:
                    break;
                case TabDock.Bottom:
                    break;
            }
            return top;
        }

        private float DrawTabs(Graphics g)
        {
            float left = 0;
            using (SolidBrush brush = new SolidBrush(this.TabsBackColor))
            {
                g.FillRectangle(brush, TabArea);
            }
            if (this.TabCount > 0)
            {
                // TabWidth 0 splits the strip evenly. A horizontal width of 250 over 3 tabs gives
                // 83, dropping the remainder; a vertical height of 250 over 3 gives 84, rounding
                // up; 240 over 3 gives exactly 80 either way.
                if (this.TabWidth == 0)
                {
                    if (isVertical)
                        RealTabWidth = TabArea.Height % TabCount != 0 ? ((TabArea.Height - TabArea.Height % TabCount) / TabCount) + 1 : (float)TabArea.Height / TabCount;
                    else
                        RealTabWidth = TabArea.Width % TabCount != 0 ? (TabArea.Width - TabArea.Width % TabCount) / TabCount : (float)TabArea.Width / TabCount;
                }
                else RealTabWidth = TabWidth;
                // Never narrower than minTabWidth, 15 by default, even if the tabs then overrun
                // the strip.
                RealTabWidth = Math.Max(minTabWidth, RealTabWidth);
                float left1 = Tabdock == TabDock.Left || Tabdock == TabDock.Right ? TabArea.Top : TabArea.Left;
                for (int i = 0; i < this.Tabs.Count; i++)
                {
                    int left2 = (int)left1;
                    // Each tab is drawn one pixel wider than its truncated width so neighbours
                    // overlap, while positions advance by the unrounded RealTabWidth.
                    int width = (int)RealTabWidth + 1;
                    // Drawing stops once a tab would start beyond the far edge; a tab starting
                    // inside is drawn whole even if it extends past that edge.
                    if (left1 > (Tabdock == TabDock.Left || Tabdock == TabDock.Right ? TabArea.Bottom : TabArea.Right)) break;
                    if (isVertical)
                        Tabs[i].Draw(g, new Rectangle(TabArea.Left, left2, TabHeigth, width));//Y正数方向
                    else
                    {
                        Tabs[i].Draw(g, new Rectangle(left2, TabArea.Top, width, TabHeigth));//画标题
                        if (IsShowBottomLine)//是否画标题底部的线
                        {
                            // The underline is laid out from ClientRectangle, not from the tab
                            // positions. A width of 300 over 3 tabs gives 82 px segments starting
                            // at Left + i·82 + 2, at y = ClientRectangle.Top + TabHeigth − 1.
                            int T_Tab_Width = this.ClientRectangle.Width/this.Tabs.Count-18;//单个标题的长度,
                            int start_y = this.ClientRectangle.Top+this.TabHeigth-1;//下划线的y坐标
                            int start_x = this.ClientRectangle.Left + i * T_Tab_Width + 2;//起始点x坐标
                            Color cl= BottomLineColor;
                            // Focused or hovered tabs use BottomLineSelectColor.
                            if (Tabs[i].Focused||Tabs[i].MouseEntered)
                            {
                                cl = BottomLineSelectColor;//选中后的颜色
                            }                        
                            using (Pen pen = new Pen(cl) { DashStyle = System.Drawing.Drawing2D.DashStyle.Solid })
                            {
                                g.DrawLine(pen, start_x, start_y, start_x + T_Tab_Width, start_y);
                            }
                        }
                    }
                    left1 += RealTabWidth;
                }
                switch (this.Tabdock)
                {
                    case TabDock.Left:
                        break;
                    case TabDock.Top:
                        break;
                    case TabDock.Right:
                        break;
                    case TabDock.Bottom:
                        break;
                }
            }
            return left;
        }

        private void DrawPage(Graphics g)
        {
            if (CustomDrawPage != null)
            {
                this.CustomDrawPage(g);
            }

        }
    }
}
