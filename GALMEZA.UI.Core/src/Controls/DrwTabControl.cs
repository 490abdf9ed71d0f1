/*
 * Draws a tab strip and the selected page onto a host control's surface, without child controls.
 * Each Draw call lays out three rectangles from the dock side (a tool area, the tab strip and the
 * page area), sizes the tabs, draws each tab button and then the selected page. Mouse presses on
 * the host are hit-tested against the tab strip using the RealTabWidth left by the last draw, so a
 * Draw must run before clicks map to tabs. Changing SelectedIndex detaches the old page's handlers
 * from the host control, attaches the new page's, and moves the Focused flag onto the chosen
 * button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    public class DrwTabControl : AModule
    {
        /// <summary>
        /// A plain delegate field rather than an event. It is raised on every press inside the tab
        /// strip, with the current SelectedIndex boxed as sender and null arguments, even when the
        /// press hit no tab.
        /// </summary>
        public EventHandler Click;

        #region Nội bộ

        /// <summary>
        /// Pairs a tab's button with its page; Content stays null for tabs added through the
        /// button-only overload.
        /// </summary>
        private class TabItem
        {
            public DrwTabControl Father;
            public DrwButton Button;
            public ITabPage Content;
        }

        #endregion
        #region Khai báo đối tượng

        #region Khai báo biến

        /// <summary>
        /// Content of the selected tab, kept so its handlers can be removed from the host control
        /// when the selection changes. It is null when nothing is selected or when the selected tab
        /// has no page.
        /// </summary>
        private ITabPage SelectedItem;

        /// <summary>
        /// -1 means no tab is selected; any other value indexes Tabs.
        /// </summary>
        private int _SelectedIndex = -1;
        /// <summary>
        /// When true, DrawTabs returns at once, so no tab buttons are drawn and RealTabWidth is not
        /// recomputed.
        /// </summary>
        public bool DrawButtonOutSide;
        /// <summary>
        /// Only read for Top or Bottom dock, where it draws an underline segment for each tab.
        /// </summary>
        public bool IsShowBottomLine;
        /// <summary>
        /// Lower bound in pixels for the computed tab length.
        /// </summary>
        private int minTabWidth;


        #endregion

        #endregion
        #region Constructor function

        public DrwTabControl(Control control)
            : base(control)
        {
            // Both lists must exist before the first Draw, since TabCount and ToolCount read them.
            Tools = new List<DrwButton>();
            Tabs = new List<TabItem>();
            Tabdock = TabDock.Top;
            minTabWidth = 15;
            // Thickness of the strip: its height when docked Top or Bottom, and its width when
            // docked Left or Right.
            TabHeigth = 27;
            Init();
        }

        private void Init()
        {
            BottomLineColor = ColorCommon.CrLine;
            BottomLineSelectColor = ColorCommon.CrBtnConfirm;
            AllowUserAddPage = true;
            Control.MouseDown += Control_MouseDown;
        }

        /// <summary>
        /// Walks the tabs from the strip's start. Tab i covers the open interval from start +
        /// i*RealTabWidth to one RealTabWidth further along the strip's axis. Example: Left = 0,
        /// RealTabWidth = 50 and a click at X = 120 give offsets 120, 70 and 20, so tab 2 is
        /// chosen. A press exactly on a boundary matches nothing and leaves the selection
        /// unchanged.
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (TabArea.Contains(e.Location))
            {
                var _index = -1;
                for (var i = 0; i < TabCount; i++)
                    if (isVertical && e.Y - (TabArea.Top + i * RealTabWidth) > 0
                        && e.Y - (TabArea.Top + i * RealTabWidth) < RealTabWidth ||
                        !isVertical && e.X - (TabArea.Left + i * RealTabWidth) > 0
                        && e.X - (TabArea.Left + i * RealTabWidth) < RealTabWidth)
                    {
                        _index = i;
                        break;
                    }

                if (_index >= 0) SelectedIndex = _index;

                Click?.Invoke(SelectedIndex, null);
            }
        }

        #endregion
        #region Các hàm khởi tạo

        /// <summary>
        /// Adds a tab with no page and repaints; it is ignored while AllowUserAddPage is false.
        /// </summary>
        public void AddTab(DrwButton tab)
        {
            if (!AllowUserAddPage) return;
            var item = new TabItem();
            item.Button = tab;
            item.Content = null;
            item.Father = this;

            Tabs.Add(item);
            Invalidate();

        }

        /// <summary>
        /// Modules that already implement ITabPage are added directly. Others are wrapped so the
        /// given actions run when the tab gains or loses the selection.
        /// </summary>
        public void AddTab(DrwButton tab, AModule aModule, Action injectEventToControl, Action removeEventFromControl)
        {
            if (!AllowUserAddPage) return;

            if (aModule is ITabPage)
            {
                AddTab(tab, aModule as ITabPage);
            }
            else
            {
                var newObj = new AModuleTabPage(aModule, injectEventToControl, removeEventFromControl);
                AddTab(tab, newObj);
            }
        }
        /// <summary>
        /// Unlike the button-only overload, this one does not call Invalidate.
        /// </summary>
        public void AddTab(DrwButton tab, ITabPage page)
        {
            if (!AllowUserAddPage) return;
            var item = new TabItem();
            item.Father = this;
            item.Button = tab;
            item.Content = page;

            Tabs.Add(item);
        }

        #endregion
        #region Các Properties (Các Thuộc tính)

         #region Các Properties cơ bản

        /// <summary>
        /// Setting the current value does nothing. Otherwise the old page's handlers are removed
        /// first. An out-of-range value, such as 5 with three tabs, then clears the selection to -1
        /// without repainting or touching button focus. A valid value attaches the new page's
        /// handlers, repaints only PageArea and leaves only the chosen button Focused.
        /// </summary>
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                if (_SelectedIndex == value) return;

                SelectedItem?.RemoveEventFromControl(Control);
               

                if (value < 0 || Tabs == null || Tabs.Count < 0 || value >= Tabs.Count)
                {
                    _SelectedIndex = -1;
                    SelectedItem = null;
                }
                else
                {
                    _SelectedIndex = value;
                    SelectedItem = Tabs[value].Content;

                    SelectedItem?.InjectEventToControl(Control);
                    Invalidate(PageArea);

                    for (var i = 0; i < TabCount; i++ )
                    {
                        if (i != _SelectedIndex)
                            Tabs[i].Button.Focused = false;
                    }

                    Tabs[_SelectedIndex].Button.Focused = true;

                }

            }
        }
        public bool AllowUserAddPage { get; set; }
        public bool AllowUserDeletePage { get; set; }
        private List<DrwButton> Tools { get; set; }
        private List<TabItem> Tabs { get; set; }
        public TabDock Tabdock { get; set; }
        #endregion

        #region Các Properties cấu hình

        public int TabCount
        {
            get { return Tabs.Count; }
        }

        public int ToolCount
        {
            get { return Tools.Count; }
        }

        /// <summary>
        /// 0 means the tabs share the strip length equally. Any other value is used as the tab
        /// length before the minTabWidth clamp.
        /// </summary>
        public int TabWidth { get; set; }

        /// <summary>
        /// Tab length in pixels from the last DrawTabs call; the mouse hit test reads it.
        /// </summary>
        public float RealTabWidth { get; set; }

        public int TabHeigth { get; set; }

        public Color TabsBackColor { get; set; }
        public Color BottomLineColor { get; set; }

        public Color BottomLineSelectColor { get; set; }

        #endregion
        #region Các Properties đọc lượng

        private Rectangle TabArea { get; set; }

        private Rectangle ToolArea { get; set; }

        /// <summary>
        /// Recomputed on every Draw from the dock side; the selected page is drawn into it.
        /// </summary>
        public Rectangle PageArea { get; set; }

        private bool isVertical
        {
            // Relies on the enum order: Left (0) and Right (2) are even, so those docks lay tabs
            // out top to bottom.
            get { return (int)Tabdock % 2 == 0; }
        }

        #endregion

        #endregion

        #region Các hàm vẽ hiển thị

        public override void Draw(Graphics g, Rectangle rect)
        {
            if (!BackColor.IsEmpty)
                using (var brs = new SolidBrush(BackColor))
                {
                    g.FillRectangle(brs, rect);
                }
            // Stored so the layout below and the underlines in DrawTabs use the latest bounds.
            ClientRectangle = rect;

            var tabDone = 0f;

            switch (Tabdock)
            {
                // Tools stack downward from the top-left corner, the tabs fill the rest of the
                // left column, and the page takes the remaining width to the right.
                case TabDock.Left:
                    ToolArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, TabHeigth, TabHeigth * ToolCount);
                    TabArea = new Rectangle(ClientRectangle.Left,
                        ToolArea.Bottom, TabHeigth, ClientRectangle.Height - ToolArea.Height);
                    PageArea = new Rectangle(TabArea.Left + TabHeigth, ClientRectangle.Top,
                        ClientRectangle.Width - TabHeigth, ClientRectangle.Height);
                    break;
                // Example: rect 0,0,300,200 with TabHeigth 27 and no tools gives an empty
                // ToolArea, TabArea 0,0,300,27 and PageArea 0,27,300,173.
                case TabDock.Top:
                    ToolArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, TabHeigth * ToolCount, TabHeigth);
                    TabArea = new Rectangle(ToolArea.Right, ClientRectangle.Top, ClientRectangle.Right - ToolArea.Right,
                        TabHeigth);
                    PageArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top + TabHeigth, ClientRectangle.Width,
                        ClientRectangle.Height - TabHeigth);
                    break;
                // Mirror of Left along the right edge.
                case TabDock.Right:
                    ToolArea = new Rectangle(ClientRectangle.Right - TabHeigth, ClientRectangle.Top, TabHeigth,
                        TabHeigth * ToolCount);
                    TabArea = new Rectangle(ToolArea.Left, ToolArea.Bottom, TabHeigth,
                        ClientRectangle.Height - ToolArea.Height);
                    PageArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width - TabHeigth,
                        ClientRectangle.Height);
                    break;
                // Strip along the bottom edge, with tools first and tabs to their right; the page
                // sits above it.
                case TabDock.Bottom:
                    ToolArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Bottom - TabHeigth,
                        TabHeigth * ToolCount, TabHeigth);
                    TabArea = new Rectangle(ToolArea.Right, ToolArea.Top, ClientRectangle.Width - ToolArea.Width,
                        TabHeigth);
                    PageArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width,
                        ClientRectangle.Height - TabHeigth);
                    break;
            }

            tabDone += DrawTools(g);
            tabDone += DrawTabs(g);
            DrawPage(g);
        }

        private float DrawTools(Graphics g)
        {
            var used = 0f;
            switch (Tabdock)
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

            return used;
        }

        private float DrawTabs(Graphics g)
        {
            if (DrawButtonOutSide) return 0;
            var used = 0f;
            using (var brs = new SolidBrush(TabsBackColor))
            {
                g.FillRectangle(brs, TabArea);
            }
            if (TabCount > 0)
            {
                // For the automatic length, vertical strips round up and horizontal ones round
                // down. Example: height 100 with three tabs gives 99/3 + 1 = 34. Width 100 with
                // three tabs gives 33, and width 300 with four tabs divides evenly into 75.
                if (TabWidth == 0)
                {
                    if (isVertical)
                        RealTabWidth = TabArea.Height % TabCount != 0 ? (TabArea.Height - TabArea.Height % TabCount) / TabCount + 1 : 1.0f * TabArea.Height / TabCount;
                    else RealTabWidth = TabArea.Width % TabCount != 0 ? (TabArea.Width - TabArea.Width % TabCount) / TabCount : 1.0f * TabArea.Width / TabCount;
                }
                else RealTabWidth = TabWidth;
                // Example: a 40-pixel strip with four tabs gives 10, which is raised to 15, so the
                // strip may hold fewer tabs than TabCount.
                RealTabWidth = Math.Max(minTabWidth, RealTabWidth);
                float _start = isVertical ? TabArea.Top : TabArea.Left;
                for (var i = 0; i < Tabs.Count; i++)
                {
                    var _startInt = (int)_start;
                    // Each button is drawn one pixel longer than RealTabWidth, so truncating the
                    // float start to int leaves no gap between neighbours.
                    var _realDone = (int)RealTabWidth + 1;
                    // Tabs that start beyond the far edge of the strip are not drawn; the loop
                    // stops at the first one.
                    if (_start > (isVertical ? TabArea.Bottom : TabArea.Right))
                        break;
                    if (isVertical)
                        Tabs[i].Button.Draw(g, new Rectangle(TabArea.Left, _startInt, TabHeigth, _realDone));
                    else
                    {
                        // Horizontal buttons are inset 4 pixels from the top of the strip.
                        Tabs[i].Button.Draw(g, new Rectangle(_startInt, TabArea.Top + 4, _realDone, TabHeigth - 4));
                        if (IsShowBottomLine)
                        {
                            // The underline spacing z divides the whole client width, not
                            // RealTabWidth. bColor holds the y coordinate, one pixel above the
                            // bottom of the strip. Example: width 302 with three tabs gives z =
                            // 100, so tab 1's line runs from Left + 101 to Left + 201.
                            var z = (ClientRectangle.Width - 2) / Tabs.Count;
                            var bColor = ClientRectangle.Top + TabHeigth - 1;
                            var bLeft = ClientRectangle.Left + (i * z) + 1;
                            var borderColor = BottomLineColor;
                            // Focused or hovered tabs get the selection colour.
                            if (Tabs[i].Button.Focused || Tabs[i].Button.MouseEntered)
                                borderColor = BottomLineSelectColor;
                            using (var borderColorPen = new Pen(borderColor) { DashStyle = System.Drawing.Drawing2D.DashStyle.Solid })
                            {
                                g.DrawLine(borderColorPen, bLeft, bColor, (bLeft + z), bColor);
                            }
                        }
                    }
                    _start += RealTabWidth;
                }

                switch (Tabdock)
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
            return used;
        }

        private void DrawPage(Graphics g)
        {
            // Nothing is drawn when no tab is selected or when the selected tab has no page.
            SelectedItem?.Draw(g, PageArea);
        }
        #endregion

        #region Public Enums

        /// <summary>
        /// Member order matters, because isVertical tests the numeric value for evenness.
        /// </summary>
        public enum TabDock
        {
            Left,
            Top,
            Right,
            Bottom
        }

        #endregion

        #region Nội bộ

        /// <summary>
        /// Adapts a plain AModule to ITabPage. Drawing goes to the module, while attaching or
        /// detaching runs the supplied actions, which ignore the control argument; null actions are
        /// skipped.
        /// </summary>
        private class AModuleTabPage : ITabPage
        {
            public AModule AModule;

            private Action _injectEventToControl;
            private Action _removeEventFromControl;

            public AModuleTabPage(AModule aModule, Action injectEventToControl, Action removeEventFromControl)
            {
                AModule = aModule;
                _injectEventToControl = injectEventToControl;
                _removeEventFromControl = removeEventFromControl;
            }

            void IModule.Draw(Graphics g, Rectangle rect)
            {
                AModule?.Draw(g, rect);
            }

            void IInjectToControl.InjectEventToControl(Control control)
            {
                _injectEventToControl?.Invoke();
            }

            void IInjectToControl.RemoveEventFromControl(Control control)
            {
                _removeEventFromControl?.Invoke();
            }
        }
        #endregion
    }
}
