/*
 * Draws a horizontal strip of chart tabs, a measured title slot followed by fixed 45-pixel slots,
 * and turns clicks on it into chart changes. The constructor fills the tab list for one of two
 * modes. In Times mode there is one intraday tab and a row of K-line periods, and a click makes
 * that tab current. In TechIndex mode there are technical indicators, and a click toggles MA or
 * BOLL on the major chart or adds and removes minor indicator charts. Draw must run before the
 * mouse handlers can hit anything, because it fills lstTabLens and lstTabLensCount, which they use
 * to locate slots.
 */
using GALMEZA.Service;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using UI.Style.Common;


namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 标签
    /// </summary>
    class ModTab : AModule
    {
        /// <summary>
        /// Text of slot 0. Setting it repaints, and Draw then remeasures slot 0 if the new text's
        /// width differs.
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.Invalidate();
            }
        }
        private Font font;
        /// <summary>
        /// Tabs in display order. The tab in slot i is lstTabs[i - 1], because slot 0 of lstTabLens
        /// is the title.
        /// </summary>
        private List<Tab> lstTabs;
        /// <summary>
        /// Slot widths in pixels: index 0 holds the measured title width and each later index holds
        /// 45. The list is empty until the first Draw, so clicks and hovers before then find no
        /// slot.
        /// </summary>
        private List<float> lstTabLens;
        /// <summary>
        /// Gap before the first slot and between slots. Draw and both mouse handlers step by width
        /// plus this gap, so they agree on where each slot is.
        /// </summary>
        private float paddingLeft;
        private float paddingTop = 0;
        private string title;
        /// <summary>
        /// Minor indicator tabs currently shown, kept in the same order as
        /// Chart.ChartTIndexManager.QueueKlineCmptChartMinor so that RemoveAt(0) on both drops the
        /// same indicator. Only TechIndex mode creates it, and Chart_MouseClick uses its null test
        /// to tell the modes apart.
        /// </summary>
        public List<Tab> CurrentTabList ;
        /// <summary>
        /// Major-chart overlay tab (MA or BOLL). The click logic keeps at most one entry here.
        /// </summary>
        public List<Tab> CurrentTabList_Major;
        /// <summary>
        /// Set in TechIndex mode so that the first click anywhere on the chart seeds VOL, which is
        /// lstTabs[0], as the first minor chart.
        /// </summary>
        private bool initTechIndex;
        private RectangleF rctFocus;

        private Tab currentTab;
        /// <summary>
        /// Setting it repaints. In Times mode, Draw highlights this tab.
        /// </summary>
        public Tab CurrentTab
        {
            get { return this.currentTab; }
            set
            {
                this.currentTab = value;
                this.Invalidate();
            }
        }

        private TabType tabType; 

        /// <summary>
        /// The Times list starts with the minute-share tab, which is also made current. The
        /// TechIndex list starts with VOL. The handlers are attached to the whole chart, so each
        /// one fires for events anywhere on it and does its own bounds test.
        /// </summary>
        public ModTab(CandleSticksChart chart, TabType type)
        {
            this.Chart = chart;
            this.tabType = type;
            this.font = FontCommon.TextFont;
            switch (type)
            {
                case TabType.Times:
                    {
                        this.currentTab = new Tab(this, Tab.ChartDataType.Minute, Tab.DataProcess.MinShare);
                        this.lstTabs = new List<Tab>();
                        this.lstTabs.Add(this.currentTab);
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MinK1));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MinK3));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MinK5));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MinK15));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MinK30));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MinK60));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.DayK));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.WeekK));
                        this.lstTabs.Add(new Tab(this, Tab.ChartDataType.Kline, Tab.DataProcess.MonthK));

                        this.lstTabLens = new List<float>();
                        break;
                    }

                    case TabType.TechIndex:
                    {
                        CurrentTabList = new List<Tab>();
                        CurrentTabList_Major = new List<Tab>();
                        this.lstTabs = new List<Tab>();                       
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.VOL));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.MACD));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.BOLL));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.MA));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.ARBR));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.KDJ));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.RSI));
                        this.lstTabs.Add(new Tab(this,  ModTechIndex.TechType.DMA));
                        this.lstTabLens = new List<float>();
                        this.initTechIndex = true;
                        
                        break;
                    }
                 
            }

          
            this.paddingLeft = 3;



            this.Chart.MouseClick += new System.Windows.Forms.MouseEventHandler(Chart_MouseClick);

            this.Chart.MouseMove += new System.Windows.Forms.MouseEventHandler(Chart_MouseMove);

            this.Chart.Resize += new System.EventHandler(Chart_Resize);
        }

        private void Chart_Resize(object sender, System.EventArgs e)
        {
            Rectangle localClientRectangle = this.ClientRectangle;
            
        }

     public event System.EventHandler TabChange;

        /// <summary>
        /// Passes the tab as the sender and null EventArgs, so handlers must read the tab from
        /// sender.
        /// </summary>
        private void OnTabChange(Tab tab)
        {
            if (this.TabChange != null)
            {
                this.TabChange(tab, null);
            }
        }

        /// <summary>
        /// Walks the slots left to right, using the same widths and gaps as Draw, and acts on the
        /// first slot that contains e.X. Slot i maps to lstTabs[i - 1]. A hit on slot 0 (the title)
        /// changes nothing but still calls OnTabChange.
        /// </summary>
        private void Chart_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            if (this.CurrentTabList != null)
            {
                // Runs on the first click anywhere on the chart, even outside the strip, before
                // the hit test.
                if (initTechIndex)
                {
                    Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Add(this.lstTabs[0].CurrentCmptChartMinor);
                    this.CurrentTabList.Add(this.lstTabs[0]);
                    initTechIndex = false;
                }
            }

            // paddingTop trims the hit rectangle at top and bottom. At its value of 0, the whole
            // client rectangle counts.
            RectangleF rct = new RectangleF((float)this.ClientRectangle.Left, (float)this.ClientRectangle.Top, (float)this.ClientRectangle.Width, (float)this.ClientRectangle.Height);
            rct.Y += this.paddingTop;
            rct.Height -= 2 * this.paddingTop;
            if (rct.Contains(e.Location))
            {
                float left = this.ClientRectangle.Left + this.paddingLeft;
                for (int i = 0; i < this.lstTabLens.Count; i++)
                {
                    // lstTabLensCount is a fractional slot count from the last Draw. For example,
                    // 12.27 lets slots 0 to 12 respond.
                    if (i < lstTabLensCount)
                    {
                        if (e.X >= left && e.X <= left + this.lstTabLens[i])
                        {
                            if (TabType.TechIndex == this.tabType && i > 0)
                            {
                                // MA and BOLL go on the major chart. Clicking the one shown
                                // removes it and clears the major chart's TechCols and title.
                                // Clicking the other replaces whatever was shown, since only one
                                // is kept.
                                if (lstTabs[i - 1].techType == ModTechIndex.TechType.MA || 
                                    lstTabs[i - 1].techType == ModTechIndex.TechType.BOLL)
                                {
                                    if (CurrentTabList_Major.Contains(lstTabs[i - 1]))
                                    {
                                        Chart.modChartMajor.TechCols = null;
                                        Chart.cmptChartMajor.Title = "";
                                        this.CurrentTabList_Major.Remove(lstTabs[i - 1]);
                                    }
                                    else
                                    {
                                        if (CurrentTabList_Major.Count >= 1)
                                        {
                                            this.CurrentTabList_Major.RemoveAt(0);
                                        }
                                        //主图只有一个指标显示
                                        Chart.modChartMajor.TechCols = lstTabs[i - 1].techCollection;
                                        Chart.cmptChartMajor.Title = lstTabs[i - 1].techCollection.Name;
                                        this.CurrentTabList_Major.Add(lstTabs[i - 1]);
                                    }
                                }
                                else
                                {
                                    // Other indicators toggle as minor charts. If two are already
                                    // queued, adding a third first drops the oldest from both
                                    // lists. For example, a queue of VOL, MACD plus a click on KDJ
                                    // leaves MACD, KDJ.
                                    if (Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Contains(lstTabs[i - 1].CurrentCmptChartMinor))
                                    {
                                        Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Remove(lstTabs[i - 1].CurrentCmptChartMinor);
                                        this.CurrentTabList.Remove(lstTabs[i - 1]);
                                    }
                                    else
                                    {
                                        if (Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Count >= 2)
                                        {
                                            Chart.ChartTIndexManager.QueueKlineCmptChartMinor.RemoveAt(0);
                                            this.CurrentTabList.RemoveAt(0);
                                        }
                                        Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Add(lstTabs[i - 1].CurrentCmptChartMinor);
                                        this.CurrentTabList.Add(lstTabs[i - 1]);
                                    }

                                }
                            }
                            else
                            {
                                // In Times mode, a click on a tab other than the current one makes
                                // it current. Clicking the current tab leaves it unchanged.
                                if (i > 0 && this.CurrentTab != lstTabs[i - 1])
                                {
                                    this.CurrentTab = lstTabs[i - 1];
                                }
                            }
                            // This class never assigns CurrentTab in TechIndex mode, so there the
                            // event carries whatever CurrentTab already holds.
                            OnTabChange(CurrentTab);
                            return;
                        }
                        left += this.lstTabLens[i] + paddingLeft;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Recomputes rctFocus for the slot under the cursor and repaints, using the same slot walk
        /// and lstTabLensCount limit as Chart_MouseClick. Outside the strip, the freshly reset
        /// rctFocus has zero width, so the control repaints there as well.
        /// </summary>
        private void Chart_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            RectangleF rct = new RectangleF((float)this.ClientRectangle.Left, (float)this.ClientRectangle.Top, (float)this.ClientRectangle.Width, (float)this.ClientRectangle.Height);
            rct.Y += this.paddingTop;
            rct.Height -= 2 * this.paddingTop;
            this.rctFocus = new RectangleF();
            if (rct.Contains(e.Location))
            {
                float left = this.ClientRectangle.Left + this.paddingLeft;
                float top = this.ClientRectangle.Top + this.paddingTop;
                for (int i = 0; i < this.lstTabLens.Count; i++)
                {
                    if (i < lstTabLensCount)
                    {
                        if (e.X >= left && e.X <= left + this.lstTabLens[i])
                        {
                            this.rctFocus = new RectangleF(left, top, this.lstTabLens[i], rct.Height);
                            this.Invalidate();
                            return;
                        }
                        left += this.lstTabLens[i] + paddingLeft;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                if (this.rctFocus.Width == 0)
                {
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// How many 45-pixel slots fit in the width left after subtracting 245 pixels and the left
        /// offset. It is fractional, written by Draw and read by both mouse handlers.
        /// </summary>
        double lstTabLensCount;
        /// <summary>
        /// Stores rect as ClientRectangle, which the mouse handlers hit-test against, so they work
        /// from the last painted layout.
        /// </summary>
        public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle rect)
        {
            this.ClientRectangle = rect;
            using (SolidBrush borderBrush = new SolidBrush(this.Chart.ForeColor))
            {
                SizeF size = g.MeasureString(this.Title, this.font);
                // The first paint fills every slot width. Later paints only remeasure the title
                // slot when its width has changed, for example after Title is set.
                if (this.lstTabLens.Count == 0)
                {
                    this.CalcTabLens(g);
                }
                else if (size.Width != this.lstTabLens[0])
                {
                    this.CalcTabLens(g, 0, this.Title);
                }
                float top = this.ClientRectangle.Top + this.paddingTop;
                float left = this.ClientRectangle.Left + this.paddingLeft;
                float height = this.ClientRectangle.Height;
                float paddingHeight = height - 2 * this.paddingTop;
                // Example: ClientRectangle.Left 0 and Width 800 give left 3 and (800 - 245 - 3) /
                // 45 ≈ 12.27. Slots 0 to 12 are drawn, and later slots are skipped while left
                // still advances.
                lstTabLensCount = (this.ClientRectangle.Width - 245 - left) / 45.0f;
                for (int i = 0; i < lstTabLens.Count; i++)
                {
                    RectangleF rctTabItem = new RectangleF(left, top, this.lstTabLens[i], this.ClientRectangle.Height);
                    if (i == 0)
                    {
                        g.DrawString(this.Title, this.font, borderBrush, rctTabItem);
                    }
                    else
                    {
                        bool isFocus = false;
                        if (i <= lstTabLensCount)
                        {
                            // In TechIndex mode a tab is highlighted when it is in either the
                            // minor list or the major list. In Times mode only the current tab is
                            // highlighted.
                            if (TabType.TechIndex == tabType)
                            {
                                foreach (var item in CurrentTabList)
                                {
                                    if (item == lstTabs[i - 1])
                                    {
                                        isFocus = true;
                                    }
                                }
                                foreach (var item in CurrentTabList_Major)
                                {
                                    if (item == lstTabs[i - 1])
                                    {
                                        isFocus = true;
                                    }
                                }
                            }

                            else if (this.CurrentTab == lstTabs[i - 1])
                            {
                                isFocus = true;
                            }
                            // Highlighted tabs use the highlight colour from Style and others use
                            // the chart's ForeColor, centred in their slot.
                            g.DrawString(this.lstTabs[i - 1].Name,
                                this.font, isFocus ? new SolidBrush(GALMEZA.UI.Core.Style.Color_3379F3) : borderBrush,
                            rctTabItem, StringFormats.MiddleCenter);
                        }
                    }
                    left += lstTabLens[i] + paddingLeft;
                }
            }
        }

        /// <summary>
        /// Rebuilds all widths: the measured title in slot 0, then a fixed 45 for every tab
        /// regardless of name length.
        /// </summary>
        private void CalcTabLens(Graphics g)
        {
            this.lstTabLens.Clear();
            this.lstTabLens.Add(g.MeasureString(this.Title, this.font).Width);
            foreach (Tab tab in this.lstTabs)
            {
                this.lstTabLens.Add(45.0f);
            }
        }
        /// <summary>
        /// Remeasures one slot in place. Draw calls it with index 0 when the title changes.
        /// </summary>
        private void CalcTabLens(Graphics g, int index, string text)
        {
            this.lstTabLens[index] = g.MeasureString(text, this.font).Width;
        }
    }
}
