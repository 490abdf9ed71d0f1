/*
 * A WinForms panel that draws a stock chart: a period tab strip, a main price chart, stacked
 * indicator sub-charts and, for K-line periods, an indicator tab bar and a time axis. Render
 * stores the incoming day bars, minute bars and time-share points in ChartDataManager. CalcCycle
 * then picks or builds the series the selected tab needs, merging one-minute bars into 3- to
 * 60-minute bars and day bars into weeks or months. Painting goes through a per-paint back buffer
 * into Draw, which lays the panes out top to bottom and stops early while the needed series is
 * missing or empty. DragingHeighter keeps the K-line pane heights, scales them to the panel and
 * lets the user drag the border between two panes. ChangeCycle tells CalcMin whether to carry the
 * visible time window over to the rebuilt series.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Control.Bar;
using GALMEZA.Control.Charts.CandleSticks.Component;
using GALMEZA.Control.Charts.CandleSticks.Data;
using GALMEZA.Control.Charts.CandleSticks.Model;
using GALMEZA.Service.DataExport;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static GALMEZA.UI.Core.Style;

namespace GALMEZA.Control.Charts.CandleSticks
{
    /// <summary>
    /// K线图
    /// </summary>
    public class CandleSticksChart : Panel
    {
        /// <summary>
        /// Symbol from the most recent Render call; it is assigned after the series are stored and
        /// before DataChange fires, so handlers read the new symbol.
        /// </summary>
        public string currentSymbol { get; set; }
        #region 属性
        bool _isShowCrossFigure = true;
        /// <summary>
        /// Changing the flag pushes it to the main chart model and repaints; sub-charts pick the
        /// flag up on each Draw instead. Setting the current value does nothing.
        /// </summary>
        public bool IsShowCrossFigure
        {
            get
            {
                return _isShowCrossFigure;
            }
            set
            {

                if (value == _isShowCrossFigure) return;
                _isShowCrossFigure = value;
                modChartMajor.IsShowCrossFigure = value;
                Invalidate();
            }
        }

        #endregion

        #region dataChage
        /// <summary>
        /// Stores whichever lists are non-null and leaves the others as they were, then records the
        /// symbol and raises DataChange. A null argument therefore keeps the earlier series rather
        /// than clearing it.
        /// </summary>
        public void Render(List<MinPt> minPts, float preClosePrice, List<KPt> dayKpts, List<KPt> minKpts,string Symbol, int ShareTotalPointCount = 331)
        {
            #region 设置为数据 KPts
            if (dayKpts != null)
            {
                ChartDataManager.DayKLine.Data = dayKpts;
                CalcCycle();
            }

            // When both K-line lists are given CalcCycle runs twice; the second run sees both
            // series, so the selected tab gets a current series either way.
            if (minKpts != null)
            {
                ChartDataManager.MinKLine.Data = minKpts;
                CalcCycle();
            }

            #endregion

            #region 设置数据 点数，最小数据集
            // The minute points go into the same ChartData object the major chart was linked to in
            // CalcCycle, so they show up without relinking. ShareTotalPointCount is stored as
            // Count whatever the length of minPts.
            if (minPts != null)
            {
                ChartDataManager.MinuteShare.Count = ShareTotalPointCount;
                ChartDataManager.MinuteShare.Data = minPts;
                ChartDataManager.MinuteShare.PreClosePrice = preClosePrice;
            }
            #endregion
            currentSymbol = Symbol;
            // Raised with this as sender and null args, even when every list was null.
            DataChange?.Invoke(this, null); //数据装载完成

        }

        #endregion



        /// <summary>
        /// Points the major chart at the series the selected period tab needs. Day, one-minute and
        /// time-share tabs reuse the stored series; other minute periods and week or month build a
        /// fresh series on each call. ChangeCycle must be set before the call when the period
        /// changed, because CalcMin reads it to decide whether to keep the old visible window.
        /// </summary>
        private void CalcCycle()
        {
            if (modChartMajor.KPts == null)
            {
                // The first call links the major chart to the shared series; later calls keep
                // whatever series is set until the tab below points it at its own.
                modChartMajor.KPts = ChartDataManager.MinKLine;
            }
            if (modChartMajor.MinPts == null)
            {
                modChartMajor.MinPts = ChartDataManager.MinuteShare;
            }

            // The time-share tab also uses the one-minute bars. A Process value with no case here
            // leaves KPts as it was.
            switch (modTab.CurrentTab.Process)
            {
                case Tab.DataProcess.MinShare:
                case Tab.DataProcess.MinK1:
                    modChartMajor.KPts = ChartDataManager.MinKLine;
                    break;
                case Tab.DataProcess.MinK3:
                    modChartMajor.KPts = CalcMin(3);
                    break;
                case Tab.DataProcess.MinK5:
                    modChartMajor.KPts = CalcMin(5);
                    break;
                case Tab.DataProcess.MinK15:
                    modChartMajor.KPts = CalcMin(15);
                    break;
                case Tab.DataProcess.MinK30:
                    modChartMajor.KPts = CalcMin(30);
                    break;
                case Tab.DataProcess.MinK60:
                    modChartMajor.KPts = CalcMin(60);
                    break;
                case Tab.DataProcess.DayK:
                    modChartMajor.KPts = ChartDataManager.DayKLine;
                    break;
                case Tab.DataProcess.WeekK:
                    modChartMajor.KPts = CalcWeekKPt();
                    break;
                case Tab.DataProcess.MonthK:
                    modChartMajor.KPts = CalcMonthKPt();
                    break;
            }
            // Cleared after the switch so later calls from Render, which are data refreshes, keep
            // the visible time window.
            ChangeCycle = false;
        }

        /// <summary>
        /// Lets outside code forward a wheel event into the panel's normal OnMouseWheel handling
        /// and its MouseWheel subscribers.
        /// </summary>
        public void OnMouseWheelEx(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }

        #region 对象模型
        private ModTab modTab;

        internal ChartDataManager ChartDataManager { get; set; }
        private ModTab modTabIndex;
        internal List<IndexInfo> CurrentIndexInfo { get; set; }
        internal int SelectedIndex { get; set; }
        internal ModChartMajor modChartMajor { get; set; }
        internal ChartTIndexManager<CmptChartMinor> ChartTIndexManager { get; set; }
        /// <summary>
        /// True only between a tab change and the end of the CalcCycle it triggers.
        /// </summary>
        private bool ChangeCycle;
        //主图对象
        internal CmptChartMajor cmptChartMajor;

        private ModTimeAxis modTimeAxis;

        /// <summary>
        /// Keeps the K-line pane heights and handles dragging the borders between them.
        /// </summary>
        private DragingHeighter draginger;

        #endregion
        /// <summary>
        /// Called during Draw with the tab strip rectangle, after the tabs are painted, so a host
        /// can draw its own controls over the strip.
        /// </summary>
        public Action<Graphics,Rectangle> DrwRightTabBar;
        internal Tab CurrentTab
        {
            get
            {
                return modTab.CurrentTab;
            }
        }

        List<KPt> lstMinKline = new List<KPt>();


        #region 鼠标事件
        internal Point MouseMovePoint { get; set; }
        internal float SelectedYAxisVal { get; set; }
        internal float SelectedXAxisPos { get; set; }
        internal KPt SelectedKPt { get; set; }
        internal MinPt SelectedMinPt { get; set; }

        #endregion

        public BarFactory.BarType BarType { get; set; }

        #region 全局静态资源

        readonly public Brush SpliteBrush = new SolidBrush(Color_161924);
        readonly public Pen PenSpliter = new Pen(ColorTranslator.FromHtml("#FF374264"));
        #endregion 全局静态资源

        public CandleSticksChart()
        {
            ChartTIndexManager = new ChartTIndexManager<CmptChartMinor>();

            ChartDataManager = new ChartDataManager();
            
            #region Tab头
            modTab = new ModTab(this, Model.TabType.Times);
            modTab.TabChange += ModTab_TabChange;
            #endregion

            #region 主图
            // The main chart model is created before its component, the time axis and the volume
            // sub-chart, which all take it as an argument; the component is then set back on the
            // model as Cmpt.
            modChartMajor = new ModChartMajor(this, new TechCollection("MABOLL", "", null));
            cmptChartMajor = new CmptChartMajor(this, modChartMajor, "");
            modChartMajor.Cmpt = cmptChartMajor;
            #endregion

            modTimeAxis = new ModTimeAxis(this, modChartMajor);

            #region 副图
            CurrentIndexInfo = new List<IndexInfo>();

            // Both tab strips share one handler, so picking an indicator tab also reruns CalcCycle
            // and raises DataChange.
            modTabIndex = new ModTab(this, Model.TabType.TechIndex);
            modTabIndex.TabChange += ModTab_TabChange;

            // One volume sub-chart is queued for the minute views; the K-line sub-chart queue is
            // not filled here.
            List<ModTechIndex> lstModTech = new List<ModTechIndex>() { new ModTechIndex(this, ModTechIndex.TechType.VOL) };
            ModChartMinor modChartMinor = new ModChartMinor(this, cmptChartMajor.ModChartMajor, new TechCollection("VOL", "", lstModTech), isMinChart: true);
            ChartTIndexManager.QueueMinCmptChartMinor.Add(new CmptChartMinor(this, modChartMinor, ModTechIndex.TechType.VOL));
            #endregion

            // DragingHeighter adds its own MouseDown, MouseUp and SizeChanged handlers to this
            // panel; the move handler below forwards to it.
            MouseMove += YSChart_MouseMove;
            draginger = new DragingHeighter(this);

            BackColor = GALMEZA.UI.Core.Style.CmptBack;
            ForeColor = GALMEZA.UI.Core.Style.Color_BBBFCF;
        }


        /// <summary>
        /// Three cases in order: an active pane-border drag takes the Y position and skips the
        /// cross-hair, mouse capture clears the cross-hair, otherwise the pointer position is
        /// stored and the panel repaints for the cross-hair.
        /// </summary>
        private void YSChart_MouseMove(object sender, MouseEventArgs e)
        {
            if (draginger.IsDragingHeight)
            {
                draginger.DragingHeightMove(e.Y);
                return;
            }

            if (Capture)
            {
                CancelMouseMovePt();
                return;

            }

            MouseMovePoint = e.Location;
            Invalidate();

        }

        /// <summary>
        /// 数据改变
        /// </summary>
        public event EventHandler DataChange;
        /// <summary>
        /// Marks the period as changed so CalcMin does not carry the old window over, rebuilds the
        /// series, then raises DataChange with the tab object as sender.
        /// </summary>
        void ModTab_TabChange(object sender, EventArgs e)
        {
            ChangeCycle = true;
            CalcCycle();
            DataChange?.Invoke(sender, e);
        }

        /// <summary>
        /// Resets the pointer position to (0, 0) and the selected X position to -1, then repaints
        /// without the cross-hair.
        /// </summary>
        protected virtual void CancelMouseMovePt()
        {
            MouseMovePoint = default(Point);
            SelectedXAxisPos = -1;
            
            Invalidate();
        }


        /// <summary>
        /// Dropping WM_ERASEBKGND keeps Windows from clearing the panel before OnPaint, which
        /// paints the full area itself through a back buffer, so the chart does not flash blank
        /// between frames.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_ERASEBKGND = 0x0014;


            if (m.Msg == WM_ERASEBKGND)
            {
                // do nothing
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// 仅仅用了 ClentRectanle 没有利用rectangle 传进的参数
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
           
            if (ClientRectangle.Width < 0 || ClientRectangle.Height < 0) return;
            //双缓冲
            var graphics = e.Graphics;
            // A back buffer is allocated for each paint, drawn into, copied to the screen and
            // disposed; nothing is kept between paints.
            var bufferedGraphics = BufferedGraphicsManager.Current.Allocate(graphics, ClientRectangle);
            Graphics g = bufferedGraphics.Graphics;

            Rectangle rect = ClientRectangle;
            // One pixel narrower so lines drawn at the rectangle's right edge stay inside the
            // client area.
            rect.Width--;

            this.Draw(g, rect);

            bufferedGraphics.Render(graphics);
            bufferedGraphics.Dispose();

        }


        /// <summary>
        /// Lays the panes out top to bottom by advancing top: the 32-pixel period tab strip, a
        /// one-pixel gap, the main chart, then the sub-charts and, for K-line periods, the
        /// indicator tab bar and time axis. Any exception is logged and ends the paint, leaving
        /// what was already drawn.
        /// </summary>
        public void Draw(Graphics g, Rectangle rect)
        {
            try
            {

                #region 设置区域
                int left = rect.Left;
                int top = rect.Top;
                Rectangle rectCmptMain = rect;

                // Fixed 26-pixel rows used for the indicator bar and the time axis in the K-line
                // layout.
                int titleHeight = 26;
                int timeHeight = 26;
                int ChartMinorHeight = 0;
                int CmptHeigth = rect.Height - timeHeight;
                #endregion

                //  背景色
                if (!BackColor.IsEmpty)
                {
                    using (Brush back = new SolidBrush(BackColor))
                    {
                        g.FillRectangle(back, rect);
                    }
                }

                #region Tab 区
                Rectangle rectTab = new Rectangle(left, top, rect.Width, 32);
                modTab.Draw(g, rectTab);
                //2024-01-05 在右上角画按钮
                DrwRightTabBar?.Invoke(g, rectTab);

                top += rectTab.Height;
                #endregion

                top += 1;
                rectCmptMain.Y = top;
                switch (CurrentTab.Type)
                {
                    case Tab.ChartDataType.Minute:
                        if (ChartTIndexManager.QueueMinCmptChartMinor.Count > 0)
                        {
                            // Integer division happens before the 1.5 factor. Example: rect height
                            // 600 gives CmptHeigth 574; with one sub-chart the main chart gets
                            // (574 / 2) * 1.5 = 430 and the sub-chart (574 - 430) / 1 = 144. With
                            // no sub-charts the main height stays the full rect height.
                            rectCmptMain.Height = (int)(CmptHeigth / (ChartTIndexManager.QueueMinCmptChartMinor.Count + 1) * 1.5);
                            ChartMinorHeight = (CmptHeigth - rectCmptMain.Height) / ChartTIndexManager.QueueMinCmptChartMinor.Count;
                        }
                        break;
                    case Tab.ChartDataType.Kline:
                        CmptHeigth -= titleHeight;
                        CmptHeigth -= timeHeight;
                        // K-line heights come from DragingHeighter: Refresh rescales the stored
                        // heights to the current size, and index 0 is the main chart.
                        draginger.Refresh();
                        rectCmptMain.Height = draginger.GetValue(0);
                        break;

                    default:
                        break;
                }


                #region 主图
                // A missing minute series ends the paint on every tab; an empty one ends it only
                // on the time-share tab. Only the background and tab strip are then shown.
                if (modChartMajor.MinPts == null || modChartMajor.MinPts.Data == null ||
                    (modChartMajor.CurrentTab.Process == Tab.DataProcess.MinShare && modChartMajor.MinPts.Data.Count <= 0))
                {
                    return;
                }

                // Likewise a missing K-line series ends the paint, and an empty one ends it on
                // every tab other than time-share.
                if (modChartMajor.KPts == null || modChartMajor.KPts.Data == null ||(modChartMajor.CurrentTab.Process !=Tab.DataProcess.MinShare && modChartMajor.KPts.Data.Count <= 0))
                {
                    return;
                }

                cmptChartMajor.DoubleBufferDraw(g, rectCmptMain);
                top += rectCmptMain.Height;
                #endregion

                #region 副图
                switch (CurrentTab.Type)
                {

                    case Tab.ChartDataType.Kline:
                        var ChartMinorIndex = 1;
                        // Sub-chart i takes height draginger.GetValue(i), following the main
                        // chart's entry 0. The cross-hair flag is pushed to each before it draws.
                        foreach (var item in ChartTIndexManager.QueueKlineCmptChartMinor)
                        {
                            var h = draginger.GetValue(ChartMinorIndex);
                            var rectChartMinor = new Rectangle(left, top, rect.Width, h);
                            item.ModChartMinor.IsShowCrossFigure = IsShowCrossFigure;
                            item.Draw(g, rectChartMinor);
                            top += rectChartMinor.Height;
                            ChartMinorIndex++;
                        }


                        // Rounded bar timeHeight less 5 pixels tall under the last sub-chart,
                        // drawn with anti-aliasing; the quality settings are reset to their
                        // defaults afterwards so later drawing is unaffected.
                        var ptgIndexStart = new Rectangle(left, top, rect.Width, timeHeight -5);
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; // 使用消除锯齿功能。   
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;  //使用高质量插值法。   
                        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;  //高质量、低速度呈现。 
                        var ph = DrawUtil.DrawRoundRect(ptgIndexStart.X * 1f, ptgIndexStart.Y, ptgIndexStart.Width, ptgIndexStart.Height, 5);
                        if (ph != null)
                            using (var brush = new SolidBrush(ColorTranslator.FromHtml("#253852")))
                            {
                                g.FillPath(brush, ph);
                            }
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
                        //--------------------------------Draw Inicator--------------

                        var ptgIndexStart1 = new Rectangle(left, top, ClientRectangle.Width, timeHeight -5);
                        // The indicator tab strip is drawn into the same row after filling it with
                        // SpliteBrush.
                        g.FillRectangle(SpliteBrush, ptgIndexStart1);
                        modTabIndex.Draw(g, ptgIndexStart1);


                        // The full timeHeight is reserved for that row before the time axis is
                        // placed below it.
                        top += timeHeight; //先预留位置

                        modTimeAxis.Draw(g, new Rectangle(ClientRectangle.Left, top, ClientRectangle.Width, titleHeight));

                        break;
                    case Tab.ChartDataType.Minute:
                        // Minute sub-charts share ChartMinorHeight equally and span the full
                        // client width.
                        foreach (var item in ChartTIndexManager.QueueMinCmptChartMinor)
                        {
                            var rectChartMinor = new Rectangle(left, top, ClientRectangle.Width, ChartMinorHeight);
                            item.ModChartMinor.IsShowCrossFigure = IsShowCrossFigure;
                            item.Draw(g, rectChartMinor);
                            top += rectChartMinor.Height;
                        }
                        break;

                    default:
                        break;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed frame does not propagate out of
                // OnPaint.
                Logger.Singleton.Error("K线图绘制错误！", e);
            }
        }


        /// <summary>
        /// DragingHeighter rescales the pane heights on the same SizeChanged event, which the base
        /// call raises after the repaint request.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            Invalidate();
            base.OnSizeChanged(e);
        }      


        /// <summary>
        /// When null, CalcMin groups minute bars by clock minute instead of asking it for each
        /// bar's offset.
        /// </summary>
        public TimeShareType TimeShareType{ get; set; }
        public void SetChartMajorTimeShareType()
        {
        }

        /// <summary>
        /// Subscriptions go to a static event on ModChartMajor.SignalDrawer, so every chart
        /// instance shares one handler list and removing a handler here removes it for all.
        /// </summary>
        public event Action<List<string>> CharFormSymbolChanged
        {
            add { GALMEZA.Control.Charts.CandleSticks.Model.ModChartMajor.SignalDrawer.CharFormSymbolChanged += value; }
            remove { GALMEZA.Control.Charts.CandleSticks.Model.ModChartMajor.SignalDrawer.CharFormSymbolChanged -= value; }
        }

        #region 数据处理
        /// <summary>
        /// Merges the stored one-minute bars into bars of minUnit minutes. Each output bar takes
        /// the highest high, the lowest low and the last close, and sums volume and turnover. The
        /// result gets the source's PreClosePrice and, on a data refresh, the visible window of the
        /// series currently shown.
        /// </summary>
        private ChartData<KPt> CalcMin(int minUnit)
        {
            ChartData<KPt> chartData = ChartDataManager.MinKLine;
            List<KPt> lstMinKline = chartData.Data;
            List<KPt> lstData = new List<KPt>();
            KPt tmpKPt = new KPt();
            DateTime nextDate = DateTime.MinValue;
            if (TimeShareType != null && lstMinKline != null)
            {
                try
                {
                    for (int i = 0; i < lstMinKline.Count; i++)
                    {
                        tmpKPt = lstMinKline[i];
                        // A -1 offset drops the bar from the output.
                        var start = TimeShareType.TimeStartMin(tmpKPt.Time);
                        if (start == -1) continue;

                        // ts is the bar's position inside its minUnit bucket; 0 means the bar
                        // closes a bucket and is added unchanged. Example with an offset of 0 and
                        // minUnit 15: a bar at minute 7 gives ts 7, so up to 8 more bars are
                        // merged and the bar's time moves to minute 15.
                        var ts = ((lstMinKline[i].Time).Minute + start) % minUnit;
                        
                        if (ts == 0)//整除
                        {
                            lstData.Add(lstMinKline[i]);
                        }
                        else
                        {
                            int k = 1;// 求和起始
                            int range = 0;// 求和长度
                            // For hourly bars the range runs to the end of the hour shifted by the
                            // offset; e.g. minute 31 with offset 0 gives 29.
                            if (minUnit < 60)
                                range = minUnit - ts;
                            else
                                range = minUnit - lstMinKline[i].Time.Minute + start;

                            
                            // Merging stops at the end of the list or at the first bar more than
                            // range minutes after the bucket's first bar, so a gap in the data
                            // closes the bucket early.
                            while (k <= range)//修复时间错误（修复59 到 list 越界问题）
                            {

                                if ((i + k) >= lstMinKline.Count) break; // 2014-5-9处理周内最后几笔  
                                if ((lstMinKline[i + k].Time - lstMinKline[i].Time).TotalMinutes > range) break;

                                tmpKPt.High = Math.Max(tmpKPt.High, lstMinKline[i + k].High);
                                tmpKPt.Low = Math.Min(tmpKPt.Low, lstMinKline[i + k].Low);
                                tmpKPt.Vol += lstMinKline[i + k].Vol;
                                tmpKPt.TurnOver += lstMinKline[i + k].TurnOver;
                                k++;
                            }


                            // The merged bar is stamped with its bucket end even when fewer bars
                            // were merged.
                            tmpKPt.Time = tmpKPt.Time.AddMinutes(range);
                            if (i < lstMinKline.Count - 1)
                            {
                                // i + k - 1 is the last bar merged, or the bar itself when none
                                // were.
                                tmpKPt.Close = lstMinKline[i + k - 1].Close;
                            }
                            lstData.Add(tmpKPt);

                            // Skips the merged bars; the loop's own increment moves on to the
                            // first bar not yet used.
                            i = i + k - 1;
                        }
                    }

                }
                catch (Exception)
                {

                    throw;
                }


            }
            else if (lstMinKline != null)
            {
                for (int i = 0; i < lstMinKline.Count; i++)
                {
                    KPt curKPt = lstMinKline[i];

                    // A new bucket starts when a bar is past the current bucket's end time or more
                    // than minUnit minutes after the last merged bar (600000000 ticks is one
                    // minute). The blank starting bar is flushed by any first bar with a time
                    // after DateTime.MinValue.
                    if (curKPt.Time > nextDate || (curKPt.Time.Ticks - tmpKPt.Time.Ticks > 600000000L * minUnit))
                    {
                        lstData.Add(tmpKPt);

                        tmpKPt = curKPt;
                        // The expression reduces to the next multiple of minUnit: with minUnit 5,
                        // a bar at 10:31 gives (6 + 1) * 5 - 31 = 4 minutes, so bars up to and
                        // including 10:35 join it.
                        nextDate = curKPt.Time.AddMinutes((curKPt.Time.Minute / minUnit + 1) * minUnit + 1 - curKPt.Time.Minute - 1);
                    }
                    else
                    {
                        tmpKPt.High = Math.Max(tmpKPt.High, curKPt.High);
                        tmpKPt.Low = Math.Min(tmpKPt.Low, curKPt.Low);
                        tmpKPt.Close = curKPt.Close;
                        tmpKPt.Vol += curKPt.Vol;
                        tmpKPt.TurnOver += curKPt.TurnOver;
                        tmpKPt.Time = curKPt.Time;
                    }
                }
                // Drops the blank starting bar and appends the bucket still open when the loop
                // ended.
                if (lstData.Count > 0)
                {
                    lstData.RemoveAt(0);
                }
                lstData.Add(tmpKPt);
            }

            ChartData<KPt> result = new ChartData<KPt>();
            result.Data = lstData;
            // On data refreshes (ChangeCycle false) the new series keeps the time range in view:
            // the left index is the first bar at or after the old left time and the right index
            // the last at or before the old right time; FindIndex gives -1 when none match. After
            // a tab change the indices are not set here.
            if (modChartMajor.KPts.LIndex >= 0 && modChartMajor.KPts.RIndex >= 0 && lstMinKline != null && lstMinKline.Count>0 && !ChangeCycle)
            {
                
                var leftTime = modChartMajor.KPts.Data[modChartMajor.KPts.LIndex].Time;
                var rightTime = modChartMajor.KPts.Data[modChartMajor.KPts.RIndex].Time;
                result.LIndex = lstData.FindIndex(item => item.Time >= leftTime);
                result.RIndex = lstData.FindLastIndex(item => item.Time <= rightTime);
            }
            result.Count = lstData.Count;
            result.PreClosePrice = chartData.PreClosePrice;

            return result;



        }
        /// <summary>
        /// 计算周k
        /// </summary>
        /// <returns></returns>
        private ChartData<KPt> CalcWeekKPt()
        {
            // Groups day bars into weeks; each week keeps its first day's time and takes the
            // extreme high and low, the last close and summed volume and turnover. Missing or
            // empty day data returns the day series itself.
            if (ChartDataManager.DayKLine.Data == null || ChartDataManager.DayKLine.Data.Count == 0) return ChartDataManager.DayKLine;

            ChartData<KPt> chartData = new ChartData<KPt>();
            List<KPt> lstData = new List<KPt>();
            KPt pt = new KPt();
            for (int i = 0; i < ChartDataManager.DayKLine.Data.Count; i++)
            {

                var kPt = ChartDataManager.DayKLine.Data[i];
                // A day opens a new week when its weekday is not later than the week's first day
                // (Friday then Monday: 5 >= 1) or when it is more than 7 days after it
                // (864000000000 ticks is one day).
                if (pt.Time.DayOfWeek >= kPt.Time.DayOfWeek || -pt.Time.Ticks + kPt.Time.Ticks> 864000000000L * 7)
                {
                    lstData.Add(pt);
                    pt = kPt;
                }
                else
                {
                    pt.High = Math.Max(pt.High, kPt.High);
                    pt.Low = Math.Min(pt.Low, kPt.Low);
                    pt.Close = kPt.Close;
                    pt.Vol += kPt.Vol;
                    pt.TurnOver += kPt.TurnOver;
                }
            }


            // The blank starting bar flushed by the first day is dropped and the still-open week
            // appended.
            if (lstData.Count > 0)
            {
                lstData.RemoveAt(0);
            }
            lstData.Add(pt);
            chartData.Data = lstData;

            return chartData;
        }

        private ChartData<KPt> CalcMonthKPt()
        {
            // Same grouping as CalcWeekKPt, by calendar month.
            if (ChartDataManager.DayKLine.Data == null || ChartDataManager.DayKLine.Data.Count == 0) return ChartDataManager.DayKLine;

            ChartData<KPt> chartData = new ChartData<KPt>();
            List<KPt> lstData = new List<KPt>();
            KPt pt = new KPt();
            for (int i = 0; i < ChartDataManager.DayKLine.Data.Count; i++)
            {

                var kPt = ChartDataManager.DayKLine.Data[i];
                // A day opens a new month when its day of month is not greater than the month's
                // first day (the 30th then the 2nd) or it falls more than 31 days later.
                if (pt.Time.Day >= kPt.Time.Day || kPt.Time.Ticks - pt.Time.Ticks > 864000000000L * 31)
                {
                    lstData.Add(pt);
                    pt = kPt;
                }
                else
                {
                    pt.High = Math.Max(pt.High, kPt.High);
                    pt.Low = Math.Min(pt.Low, kPt.Low);
                    pt.Close = kPt.Close;
                    pt.Vol += kPt.Vol;
                    pt.TurnOver += kPt.TurnOver;
                }
            }


            if (lstData.Count > 0)
            {
                lstData.RemoveAt(0);
            }
            lstData.Add(pt);
            chartData.Data = lstData;

            return chartData;
        }
        /// <summary>
        /// Same grouping by calendar year; a change of year opens a new bar.
        /// </summary>
        private ChartData<KPt> CalcYearKPt()
        {
            if (ChartDataManager.DayKLine.Data == null || ChartDataManager.DayKLine.Data.Count == 0) return ChartDataManager.DayKLine;

            ChartData<KPt> chartData = new ChartData<KPt>();
            List<KPt> lstData = new List<KPt>();
            KPt pt = new KPt();
            for (int i = 0; i < ChartDataManager.DayKLine.Data.Count; i++)
            {

                var kPt = ChartDataManager.DayKLine.Data[i];
                if (pt.Time.Year != kPt.Time.Year)
                {
                    lstData.Add(pt);
                    pt = kPt;
                }
                else
                {
                    pt.High = Math.Max(pt.High, kPt.High);
                    pt.Low = Math.Min(pt.Low, kPt.Low);
                    pt.Close = kPt.Close;
                    pt.Vol += kPt.Vol;
                    pt.TurnOver += kPt.TurnOver;
                }
            }


            if (lstData.Count > 0)
            {
                lstData.RemoveAt(0);
            }
            lstData.Add(pt);
            chartData.Data = lstData;

            return chartData;
        }
        #endregion
    }

    /// <summary>
    /// Holds pane heights for the K-line layout: entry 0 is the main chart and entry i the i-th
    /// sub-chart. It listens to the chart's mouse and size events itself; the chart forwards mouse
    /// moves while a drag is active.
    /// </summary>
    class DragingHeighter
    {
        List<float> ListHeight = new List<float>();
        CandleSticksChart Chart;
        public DragingHeighter(CandleSticksChart ySChart)
        {
            Chart = ySChart;
            Chart.MouseDown += YSChart_MouseDown;
            Chart.MouseUp += YSChart_MouseUp;
            Chart.SizeChanged += YSChart_SizeChanged;
        }

        bool _isDragingHeight;
        public bool IsDragingHeight
        {
            get { return _isDragingHeight; }
            set
            {
                if (_isDragingHeight == value) return;
                _isDragingHeight = value;

            }
        }

        private void YSChart_SizeChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void YSChart_MouseUp(object sender, MouseEventArgs e)
        {
            IsDragingHeight = false;
        }

        /// <summary>
        /// A press starts a drag only on the K-line view, inside the panel, with at least one
        /// sub-chart and a height list already sized by Refresh.
        /// </summary>
        private void YSChart_MouseDown(object sender, MouseEventArgs e)
        {
            if (Chart.CurrentTab.Type != Tab.ChartDataType.Kline) return;
            if (!Chart.ClientRectangle.Contains(e.X, e.Y)) return;

            if (Chart.ChartTIndexManager == null || Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Count() == 0) return;
            if (ListHeight.Count == 0 || ListHeight.Count <= Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Count()) return;
            int ypos = e.Y;
            hitIndex = -1;
            // Walks up from the bottom pane: after subtracting ListHeight[i], postPos is the top
            // of pane i measured from a 30-pixel offset, and a press in the 20 pixels below it
            // grabs the border above pane i. Example with Top 0 and heights 300, 150, 150: postPos
            // starts at 630, pane 2's zone is 480 to 500 and pane 1's is 330 to 350. The main
            // chart's top is never a border.
            var postPos = Chart.ClientRectangle.Top + 30 + ListHeight.Sum();

            for (int i = ListHeight.Count - 1; i > 0; i--)
            {
                postPos -= ListHeight[i];
                if (ypos > postPos && ypos < (postPos + 20))
                {

                    hitIndex = i;
                    // The two heights beside the border and the press position are kept so each
                    // move is measured from the press, not from the last move.
                    dragPosBefore = ListHeight[i - 1];
                    dragPosNow = ListHeight[i];
                    dragingDownPos = ypos;
                    IsDragingHeight = true;
                    break;
                }
            }

        }

        float dragingDownPos;
        float dragPosBefore;
        float dragPosNow;

        int hitIndex;

        /// <summary>
        /// Moves the border by the distance from the press: the pane above grows by di and the one
        /// below shrinks by the same amount, so the total stays fixed. Example: heights 300 and 150
        /// dragged down 40 pixels become 340 and 110. Moves under one pixel are ignored, and a move
        /// that would make either pane zero or negative ends the drag with the last valid heights.
        /// </summary>
        public void DragingHeightMove(int yPos)
        {
            if (hitIndex < 1)
            {
                IsDragingHeight = false;
                return;
            }
            var di = yPos - dragingDownPos;
            if (di > -1 && di < 1) return;
            var offsetNext = dragPosNow - di;
            var offsetFront = dragPosBefore + di;
            if (offsetFront <= 0 || offsetNext <= 0)
            {
                IsDragingHeight = false;
                return;
            }
            ListHeight[hitIndex - 1] = offsetFront;
            ListHeight[hitIndex] = offsetNext;

            Chart.Invalidate();
            return;

        }

        /// <summary>
        /// Out-of-range indices give 0; the float height is truncated to int.
        /// </summary>
        public int GetValue(int index)
        {
            return (int)(index >= 0 && index < ListHeight.Count ? ListHeight[index] : 0);
        }

        /// <summary>
        /// Sizes the list to one main entry plus one per K-line sub-chart, then scales every entry
        /// so they sum to the client height less 90, keeping the proportions set by dragging.
        /// </summary>
        public void Refresh()
        {

            var CmptHeigth = Chart.ClientRectangle.Height - 90;

            int high = 0;
            int ChartMinorHeight = 0;

            var TCICount = Chart.ChartTIndexManager.QueueKlineCmptChartMinor.Count();
            if (TCICount > 0)
            {
                // Default sizes used only for new entries. Example: client height 690 gives 600;
                // with two sub-charts the main chart gets (600 / 3) * 1.5 = 300 and each sub-chart
                // (600 - 300) / 2 = 150.
                high = (int)(CmptHeigth / (TCICount + 1) * 1.5);
                ChartMinorHeight = (CmptHeigth - high) / TCICount;
            }
            else
            {
                high = CmptHeigth;
                ChartMinorHeight = high * 2 / 3;
            }
            //设置初始值
            if (ListHeight.Count == 0 )
            {
                // The main height is only set when the list is empty; entries already present keep
                // their dragged values.
                ListHeight.Add(high);
            }
            // Added sub-charts get the default height, and removed ones drop trailing entries
            // before the rescale.
            while (ListHeight.Count < TCICount + 1)// 轮询产生数据
            {
                ListHeight.Add(ChartMinorHeight);
            }

            while (ListHeight.Count > TCICount + 1)// 轮询产生数据
            {
                ListHeight.RemoveAt(ListHeight.Count - 1);
            }

            var cur = ListHeight.Sum();
            // Rescale factor: if the panel later shrinks so 300 is available, 300 / 600 = 0.5
            // turns 300, 150, 150 into 150, 75, 75. A zero sum leaves the list unchanged.
            float k = cur == 0 ? 1 : CmptHeigth / cur;
            for (int i = 0; i < ListHeight.Count; i++)
            {
                ListHeight[i] = ListHeight[i] * k;
            }
        }
    }

}
