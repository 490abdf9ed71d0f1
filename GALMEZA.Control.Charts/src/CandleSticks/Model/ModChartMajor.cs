/*
 * Draws the main price pane of a candlestick chart. Depending on the current tab, the pane shows
 * either a minute time-share line with a gradient fill, or the visible range of K-line candles,
 * together with the grid, indicator overlays, a crosshair and a data tooltip. Draw drives each
 * paint. It first calls GetChartInfo, which fixes the visible index range, MaxVal/MinVal and
 * vRecordIndex. DrawGrid then places the grid lines and records them in VGrid, and DrawPoints
 * draws the data and fills ptArr in minute mode. Draw then maps the mouse position to a selected
 * point, adds the indicator readouts and draws the crosshair and DrawToopTip. This order matters,
 * because each step reads the fields the step before it wrote.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using Font = System.Drawing.Font;
using UI.Style.Common;
using Math = System.Math;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>大行情模型图</summary>
    internal class ModChartMajor : AModChart
    {
        #region 成员

        /// <summary>
        /// Backing field for SignalDrawer, created on first access. Because it is static, every
        /// ModChartMajor shares one drawer.
        /// </summary>
        private static IDrawSignal<ModChartMajor> _SignalDrawer;
        /// <summary>
        /// Default candle width in pixels. It seeds CandleSpacing and sets how many bars fit when
        /// GetChartInfo must rebuild an invalid index range: 800 px wide with 50 px RightPadding
        /// gives 750 / 18 = 41 bars.
        /// </summary>
        private int defaultKptWidth = 18;
        /// <summary>
        /// Data indices where vertical grid lines may go. GetChartInfo rebuilds the list on every
        /// paint and DrawGrid reads it. In K-line mode the indices are stored in descending order.
        /// </summary>
        private List<int> vRecordIndex;
        /// <summary>
        /// Refreshed from the owning chart at the start of every Draw.
        /// </summary>
        internal string currentSymbol;                //缓存当前标的
        /// <summary>
        /// Rising and falling candle colors. They are static, so changing one affects every
        /// instance.
        /// </summary>
        public static Color KLRedColor = Color.Red;
        public static Color KLGreenColor = Color.FromArgb(0, 200, 0);

        CandleSticksChart candleSticksChart;
        /// <summary>
        /// Used only to pull the tooltip 0–4 pixels in from the top and bottom edges when it is
        /// clamped.
        /// </summary>
        private Random rand;
        #endregion 成员

        /// <summary>
        /// Assigned from the SignalShower singleton the first time this getter runs; later calls
        /// return the same object.
        /// </summary>
        public static IDrawSignal<ModChartMajor> SignalDrawer
        {
            get
            {
                if (_SignalDrawer == null)
                {
                    _SignalDrawer = SignalShower<ModChartMajor, CandleSticksShowDeliverSignal>.Instance;
                }
                return _SignalDrawer;
            }
        }

        /// <summary>
        /// Forwards to the static drawer, so the flag is shared by every ModChartMajor rather than
        /// held per chart.
        /// </summary>
        public bool EnableShowSignal
        {
            set => SignalDrawer.EnableShowSignal = value;
            get => SignalDrawer.EnableShowSignal;
        }

        /// <summary>
        /// 获取或设置横轴索引，Keys：像素横轴位置，
        /// Values：DateTime[0]=显示的时间，DateTime[1]=上一个数据的时间（K线图则表示当前DateTime[0]是在哪个时间段内的）
        /// </summary>
        public Dictionary<float, DateTime[]> VGrid { get; private set; }

        #region 构造函数  
        /// <summary>初始化</summary> 
        /// <param name="chart">图表</param>
        /// <param name="techCollection">技术指标</param>
        /// <param name="isMinChart">是否是分时图</param>
        public ModChartMajor(CandleSticksChart chart, TechCollection techCollection = null, bool isMinChart = false) : base(chart, isMinChart)
        {
            // Starting value only. For K-line data, GetChartInfo replaces it with the real width
            // per visible bar.
            CandleSpacing = defaultKptWidth;
            TechCols = techCollection;
            vRecordIndex = new List<int>();
            VGrid = new Dictionary<float, DateTime[]>();
            // Keeps a reference to the concrete chart so its TimeShareType and currentSymbol can
            // be read on later paints.
            currentSymbol = chart.currentSymbol;
            candleSticksChart = chart;
            rand = new Random();
        }
        #endregion 构造函数

        /// <summary>
        /// Fits the System.Threading.TimerCallback signature; each call adds one to the inherited
        /// timeCount.
        /// </summary>
        private void TimerFunc(object obj)
        {
            timeCount += 1;
        }
        /// <summary>绘图</summary>
        /// <param name="g">画布</param>
        /// <param name="rect">用户区域</param>
        public override void Draw(Graphics g, Rectangle rect)
        {
            // The catch rethrows the exception unchanged, so any drawing error reaches the caller
            // with its original stack.
            try
            {
                // Picks up a symbol change on the owning chart before anything is drawn.
                currentSymbol = candleSticksChart.currentSymbol;
                // A zero-size area returns before ClientRectangle is assigned, so the previous
                // rectangle stays in effect.
                if (rect.Height <= 0 || rect.Width <= 0)
                {
                    return;
                }
                // 绘制区域
                ClientRectangle = rect;
                // 检查数据
                switch (CurrentTab.Type)
                {
                    // Minute mode needs the minute series. An empty but non-null list passes here,
                    // and DrawPoints then skips the line because the count is zero.
                    case Tab.ChartDataType.Minute:
                        if (MinPts == null || MinPts.Data == null)
                        {
                            return;
                        }
                        break;
                    // K-line mode needs the bar series. Tab types other than Minute and Kline are
                    // not checked here.
                    case Tab.ChartDataType.Kline:
                        if (KPts == null || KPts.Data == null)
                        {
                            return;
                        }
                        break;
                }

                // Non-minute tabs with no bars stop here, so GetChartInfo never sees an empty
                // K-line list. GetChartInfo must run before DrawGrid and DrawPoints, because both
                // scale by MaxVal/MinVal and read LeftIndex, RightIndex, CandleSpacing and
                // vRecordIndex.
                if (CurrentTab.Type != Tab.ChartDataType.Minute && KPts.Data.Count <= 0)
                {
                    return;
                }
                // 计算取值范围
                this.GetChartInfo();
                //先画网格
                DrawGrid(g);
                // 画点的公共方法
                DrawPoints(g);
                // 送入指标数据源
                if (TechCols != null && TechCols.Techs != null)
                {
                    // Each indicator gets the pane's final range before it draws. GetChartInfo
                    // already widened that range to include every indicator, so indicator lines
                    // and candles share one vertical scale.
                    foreach (ModTechIndex item in TechCols?.Techs)
                    {
                        item.MaxVal = MaxVal;
                        item.MinVal = MinVal;
                        item.Draw(g, rect);
                    }
                }

                // cx is the mouse's distance to the right edge of the data area, floored at 0.
                // With Right 800 and RightPadding 50, right is 750, and a mouse at x = 700 gives
                // cx = 50.
                float fx = this.MouseMovePoint.X;
                float right = ClientRectangle.Right - RightPadding;
                float cx = System.Math.Max(0, right - fx);

                // The selection logic switches on Process rather than Type. Only MinShare uses
                // slot-based picking; every other process uses candle spacing.
                switch (CurrentTab.Process)
                {
                    #region 分时
                    case Tab.DataProcess.MinShare:
                        if (MinPts != null && MinPts.Data != null && MinPts.Data.Count > 0)
                        {
                            // Uses the same slot count as DrawPoints and DrawGrid, so selection
                            // columns line up with the drawn points. For example, 240 points give
                            // 241 slots, and 482 px / 241 = 2 px per slot.
                            int virtualCount = MinPts.Count > 0 ? MinPts.Count : MinPts.Data.Count;
                            virtualCount += 1;
                            float dW = (float)ClientRectangle.Width / (float)virtualCount;
                            //在图中选中的柱状
                            int selectedIndex = (int)((MouseMovePoint.X - ClientRectangle.Left) / dW);

                            // With a time axis, selection reuses the screen points DrawPoints left
                            // in ptArr and picks the first point at or to the right of the mouse.
                            if (candleSticksChart.TimeShareType != null)
                            {
                                PointF target = ptArr.FirstOrDefault(a => a.X >= this.MouseMovePoint.X);
                                int targetPoint;
                                // FirstOrDefault returns the empty PointF when no point lies to
                                // the right, so the selection snaps to the last point.
                                if (target.IsEmpty)
                                {
                                    SelectedXAxisPos = ptArr.Last().X;
                                    // In ptArr the two trailing padding points equal the last data
                                    // point, so IndexOf returns the last data slot, Count + 1.
                                    // Subtracting ptArrCount / 2 below turns that into data index
                                    // Count − 1.
                                    targetPoint = Array.IndexOf(ptArr, ptArr.Last());
                                }
                                else
                                {
                                    // Left of the first point, the line sticks to that point's X.
                                    // Otherwise it follows the mouse exactly.
                                    SelectedXAxisPos = MouseMovePoint.X >= ptArr[0].X ? fx : ptArr[0].X;
                                    targetPoint = Array.IndexOf(ptArr, target);
                                }

                                // Subtracts the two leading padding slots to turn a ptArr index
                                // into a data index. Math.Max maps the padding slots 0 and 1,
                                // which equal the first point, to index 0.
                                SelectedMinPt = this.MinPts.Data[Math.Max(0, targetPoint - ptArrCount / 2)];
                            }
                            else
                            {
                                // Snaps the crosshair to the centre of the slot under the mouse.
                                // With dW 2 and Left 0, a mouse at x = 101 gives slot 50 and X =
                                // (50 + 0.5) × 2 = 101.
                                SelectedXAxisPos = ClientRectangle.Left + (Math.Min(MinPts.Data.Count - 1, selectedIndex) + 0.5f) * dW;
                                // Converts the snapped X back to a data index and clamps it to the
                                // list. Continuing the example, 101 / 482 × 241 = 50.5, which
                                // gives index 50.
                                SelectedMinPt = this.MinPts.Data[Math.Min(MinPts.Data.Count - 1, Math.Max(0, (int)((SelectedXAxisPos - ClientRectangle.Left) / ClientRectangle.Width * virtualCount)))];
                            }

                            if (ClientRectangle.Contains(this.MouseMovePoint))
                            {
                                // Linear inverse of the price-to-pixel mapping: Bottom is MinVal
                                // and Top is MaxVal. With a height of 400, a mouse 100 px above
                                // the bottom and a range of 10–20, the value is 10 + 0.25 × 10 =
                                // 12.5.
                                SelectedYAxisVal = this.MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / (float)ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }

                        break;
                    #endregion
                    default:
                        // K-line selection. gapCount counts whole candle spacings between the
                        // right edge and the mouse.
                        if (KPts != null && KPts.Data != null)
                        {
                            var klineArr = KPts.Data;
                            //在图中选中的柱状
                            int gapCount = (int)(cx / CandleSpacing);
                            int step = 1;
                            // Because gapCount is floor(cx / spacing), the first pass normally
                            // matches. If the mouse is farther left than the visible bars, the
                            // loop does not run and the previous selection is kept. For example,
                            // cx 50 with spacing 20 gives gapCount 2 and pointX 10, so the
                            // selected index is RightIndex − 2.
                            while (gapCount >= 0 && gapCount <= (this.RightIndex - this.LeftIndex))
                            {
                                float pointX = cx - gapCount * CandleSpacing;
                                //是否区域内
                                if (pointX >= 0 && pointX <= CandleSpacing)
                                {
                                    // Places the crosshair 0.4 of a spacing inside the selected
                                    // bar's slot: 750 − 2 × 20 − 8 = 702 in the example.
                                    SelectedXAxisPos = (right - gapCount * CandleSpacing - (float)(CandleSpacing * 0.8) / 2);
                                    SelectedIndex = RightIndex - gapCount;
                                    // The index is only used to read a bar when it lies inside the
                                    // list. SelectedIndex itself is set regardless.
                                    if (SelectedIndex < KPts.Data.Count && SelectedIndex >= 0)
                                    {
                                        SelectedKPt = klineArr[SelectedIndex];
                                    }
                                    //y轴
                                    if (ClientRectangle.Contains(this.MouseMovePoint))
                                    {
                                        SelectedYAxisVal = MinVal + (ClientRectangle.Bottom - this.MouseMovePoint.Y) / (float)ClientRectangle.Height * (MaxVal - MinVal);
                                    }
                                    break;
                                }
                                step = -1;
                                gapCount += step;
                            }

                            if (CurrentTab.Process != Tab.DataProcess.MinShare)
                            {
                                // Adds readouts for the selected bar when the indicator collection
                                // is named MA. Fields Ma1 to Ma4 are labelled MA5, MA10, MA20 and
                                // MA60 in that order, each with a fixed display color. Draw only
                                // appends to CurrentIndexInfo and never clears it.
                                if (TechCols != null && TechCols.Name == "MA")
                                {
                                    if (MAData != null && MAData.Data != null)
                                    {
                                        IndexInfo ma5Info = new IndexInfo();
                                        ma5Info.IndexColor = System.Drawing.ColorTranslator.FromHtml("#DD9537");
                                        ma5Info.IndexTxt = "MA5：" + MAData.Data[SelectedIndex].Ma1.ToString("F2");
                                        IndexInfo ma10Info = new IndexInfo();
                                        ma10Info.IndexColor = System.Drawing.ColorTranslator.FromHtml("#039BE5");
                                        ma10Info.IndexTxt = "MA10：" + MAData.Data[SelectedIndex].Ma2.ToString("F2");
                                        IndexInfo ma20Info = new IndexInfo();
                                        ma20Info.IndexColor = System.Drawing.ColorTranslator.FromHtml("#E070C7");
                                        ma20Info.IndexTxt = "MA20：" + MAData.Data[SelectedIndex].Ma3.ToString("F2");
                                        IndexInfo ma60Info = new IndexInfo();
                                        ma60Info.IndexColor = System.Drawing.ColorTranslator.FromHtml("#9A83FF");
                                        ma60Info.IndexTxt = "MA60：" + MAData.Data[SelectedIndex].Ma4.ToString("F2");

                                        CurrentIndexInfo.Add(ma5Info);
                                        CurrentIndexInfo.Add(ma10Info);
                                        CurrentIndexInfo.Add(ma20Info);
                                        CurrentIndexInfo.Add(ma60Info);
                                    }
                                }
                                else if (TechCols != null && TechCols.Name == "BOLL")
                                {
                                    // Same pattern for BOLL, adding the Mid, Upper and Lower
                                    // values of the selected bar.
                                    if (BOLLData != null && BOLLData.Data != null)
                                    {
                                        IndexInfo mid = new IndexInfo();
                                        mid.IndexColor = System.Drawing.ColorTranslator.FromHtml("#9A83FF");
                                        mid.IndexTxt = "MID：" + BOLLData.Data[SelectedIndex].Mid.ToString("F2");
                                        IndexInfo upper = new IndexInfo();
                                        upper.IndexColor = System.Drawing.ColorTranslator.FromHtml("#DBD23E");
                                        upper.IndexTxt = "UPPER：" + BOLLData.Data[SelectedIndex].Upper.ToString("F2");
                                        IndexInfo lower = new IndexInfo();
                                        lower.IndexColor = System.Drawing.ColorTranslator.FromHtml("#1CD7D7");
                                        lower.IndexTxt = "LOWER：" + BOLLData.Data[SelectedIndex].Lower.ToString("F2");

                                        CurrentIndexInfo.Add(mid);
                                        CurrentIndexInfo.Add(upper);
                                        CurrentIndexInfo.Add(lower);
                                    }
                                }
                            }
                            
                        }
                        break;
                }
                // The crosshair and tooltip need both a selection to the right of x = 0 and the
                // cross display switched on.
                if (SelectedXAxisPos > 0 && this.IsShowCrossFigure)
                {
                    using (Pen crossPen = new Pen(Color.Gray))
                    {
                        // GDI+ scales the custom dash pattern by pen width, so with a 1 px pen
                        // this draws 3 on, 4 off, 8 on, 4 off.
                        crossPen.DashStyle = DashStyle.Custom;
                        crossPen.DashPattern = new float[] { 3, 4, 8, 4 };
                        //选中的虚线
                        if (SelectedXAxisPos < 55) 
                        {
                            SelectedXAxisPos = 55;
                        }
                        g.DrawLine(crossPen,
                        SelectedXAxisPos,
                        ClientRectangle.Top,
                        SelectedXAxisPos,
                        ClientRectangle.Bottom);

                        // The horizontal line appears only while the mouse is vertically inside
                        // the pane.
                        if (MouseMovePoint.Y >= ClientRectangle.Top && MouseMovePoint.Y <= ClientRectangle.Bottom)
                        {
                            g.DrawLine(crossPen,
                            ClientRectangle.Left,
                            MouseMovePoint.Y,
                            ClientRectangle.Right,
                             MouseMovePoint.Y);
                        }
                    }
                    float ttHeight = ClientRectangle.Height;
                    // Converts the selected point's close to a Y with the same mapping as the
                    // data. With a close of 15, a range of 10–20, Bottom 400 and Height 400, Y =
                    // 400 − 0.5 × 400 = 200.
                    float selectedLastAxisPos = CurrentTab.Type == Tab.ChartDataType.Kline? SelectedKPt.Close: SelectedMinPt.Close;
                    float selectedYAxisPos = ClientRectangle.Bottom - (selectedLastAxisPos - MinVal) / (MaxVal - MinVal) * ClientRectangle.Height;
                    // The K-line tooltip is 110 × 168 for nine rows. The minute tooltip below is
                    // 100 × 118 for six rows.
                    float toolWidth = 110f;                // 加宽提示框
                    float toolHeight = 168f;
                    if(CurrentTab.Type == Tab.ChartDataType.Minute)
                    {
                        toolWidth = 100f;                // 加宽提示框
                        toolHeight = 118f;
                    }
                    // The tooltip prefers the left side of the crosshair with a 5 px gap. If that
                    // would cross the pane's left edge, it moves 6 px to the right of the line.
                    float stickX = SelectedXAxisPos - toolWidth - 5;  // 适当加长与横坐标间隔
                    if (stickX < ClientRectangle.Left)
                    {
                        stickX = SelectedXAxisPos + 6;
                    }
                    // Centres the tooltip on the close's Y, then clamps it inside the pane.
                    // Random.Next(5) adds a 0–4 px inset at each clamp.
                    float stickY = selectedYAxisPos;
                    stickY -= toolHeight / 2; //向上偏移toolhight 的一半
                    stickY = Math.Min(stickY, ClientRectangle.Bottom - toolHeight - rand.Next(5));//防止底部溢出
                    stickY = Math.Max(stickY, ClientRectangle.Top + rand.Next(5));      
                    //防止坐标系左边溢出
                    if (stickX < 65) 
                    {
                        stickX = 65;
                    }
                    // DrawToopTip checks IsShowCrossFigure and the rectangle size again, so an
                    // oversized tooltip is silently skipped.
                    this.DrawToopTip(g, new RectangleF(stickX, stickY, toolWidth, toolHeight));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>获取图表范围</summary>
        protected override void GetChartInfo()
        {
            // Starts from the opposite extremes so that every Max/Min below can only tighten the
            // range.
            MaxVal = float.MinValue;
            MinVal = float.MaxValue;

            switch (CurrentTab.Type)
            {
                case Tab.ChartDataType.Kline:
                    var arr = KPts.Data;
                    // An index range that is reversed, negative or beyond the data is rebuilt to
                    // show the latest bars. With 100 bars and 41 fitting, it becomes LIndex 59 and
                    // RIndex 99. An empty list leaves the indices as they were.
                    if (KPts.LIndex > KPts.RIndex || KPts.LIndex >= arr.Count || KPts.RIndex >= arr.Count
                        || KPts.RIndex < 0 || KPts.LIndex < 0)
                    {
                        if (arr.Count > 0)
                        {
                            //默认右侧为近日的数据
                            KPts.RIndex = arr.Count - 1;
                            int viewCount = (ClientRectangle.Width - this.RightPadding) / defaultKptWidth;
                            KPts.LIndex = Math.Max(0, arr.Count - viewCount);
                        }
                    }
                    this.LeftIndex = KPts.LIndex;
                    // A left index of −1 seeds the range from the minute series' closes instead,
                    // and the method returns early if that series is null.
                    if (LeftIndex == -1)
                    {
                        var mnArr = MinPts.Data;
                        if (mnArr == null)
                        {
                            return;
                        }
                        MaxVal = Math.Max(MaxVal, mnArr.Max(p => p.Close));
                        MinVal = Math.Min(MinVal, mnArr.Min(p => p.Close));
                    }
                    this.RightIndex = KPts.RIndex;
                    // Keeps the view pinned to the newest bar: if the view was at the right end
                    // and the mouse is not captured, the view moves by the number of new bars. For
                    // example, RightIndex 99 with 102 bars gives MoveUnit(2).
                    if (!Chart.Capture && isRight)
                    {
                        if(RightIndex != KPts.Data.Count - 1) 
                        {
                            MoveUnit(KPts.Data.Count - RightIndex - 1);
                        }
                    }
                    // isRight is recomputed from RightIndex as it stands after that call, and the
                    // next paint reads it.
                    if (RightIndex == KPts.Data.Count - 1)
                    {
                        isRight = true;
                    }
                    else
                    {
                        isRight = false;
                    }

                    //计算当前要画线的x坐标位置
                    CurrentChartCount = RightIndex - LeftIndex + 1;
                    // Divides the visible width evenly among the bars and gives 20% of each to the
                    // gap. With 750 px and 50 bars, spacing is 15, the gap 3 and AvgChartWidth
                    // (750 − 150) / 50 = 12.
                    CandleSpacing = (float)(ClientRectangle.Width - RightPadding) / (float)CurrentChartCount;
                    AvgChartSpacing = CandleSpacing * 0.2f;//间距作为间隔，且正好分为left索引那个位置
                    AvgChartWidth = (ClientRectangle.Width - this.RightPadding -  AvgChartSpacing * CurrentChartCount) / CurrentChartCount;
                    
                    // Walks from RightIndex down to LeftIndex, so vRecordIndex ends up in
                    // descending order. DrawGrid's last_X spacing test depends on that order. The
                    // same loop collects High/Low for the visible bars only.
                    vRecordIndex.Clear();
                    for (int i = this.RightIndex; i >= this.LeftIndex; i--)
                    {
                        switch (CurrentTab.Process)
                        {
                            case Tab.DataProcess.MinShare:
                            case Tab.DataProcess.MultiMinShare:
                                // Time-share and minute-bar processes mark bars that fall on a
                                // half hour.
                                if (arr[i].Time.Minute % 30 == 0)
                                {
                                    vRecordIndex.Add(i);
                                }
                                break;
                            case Tab.DataProcess.MinK1:
                            case Tab.DataProcess.MinK3:
                            case Tab.DataProcess.MinK5:
                            case Tab.DataProcess.MinK15:
                            case Tab.DataProcess.MinK30:
                                if (arr.Count > 0)
                                {
                                    if (arr[i].Time.Minute % 30 == 0)
                                    {
                                        vRecordIndex.Add(i);
                                    }
                                }
                                break;
                            case Tab.DataProcess.MinK60:
                                if (arr.Count > 0)
                                {
                                    // Hourly bars mark bars on the hour.
                                    if(arr[i].Time.Minute == 0)
                                    {
                                        vRecordIndex.Add(i);
                                    }
                                }
                                break;
                            case Tab.DataProcess.DayK:
                            case Tab.DataProcess.WeekK:
                                if (arr.Count > 0)
                                {
                                    // Daily and weekly bars mark the first bar of a new month.
                                    // Requiring i > 1 means indices 0 and 1 are never marked.
                                    if (i > 1)
                                    {
                                        if (arr[i].Time.Month != arr[i - 1].Time.Month)
                                        {
                                            vRecordIndex.Add(i);
                                        }
                                    }
                                }
                                break;
                            case Tab.DataProcess.MonthK:
                            case Tab.DataProcess.SeasonK:
                            case Tab.DataProcess.YearK:
                                 // Monthly and longer bars mark every bar; DrawGrid's spacing test
                                 // then thins them out.
                                 vRecordIndex.Add(i);
                                break;
                        }
                        if (arr.Count > 0)
                        {
                            MaxVal = Math.Max(MaxVal, arr[i].High);
                            MinVal = Math.Min(MinVal, arr[i].Low);
                        }
                    }

                    #region 初始化设置范围
                    // Pads the range by 5%, or at least 0.001. The second line uses the
                    // already-raised MaxVal, so 10–20 becomes 9.475–20.5.
                    MaxVal += Math.Max(0.001f, 0.05f * (MaxVal - MinVal));
                    MinVal -= Math.Max(0.001f, 0.05f * (MaxVal - MinVal));
                    #endregion

                    //重新计算最值，获取每一个数据类别的最大最小值
                    if (TechCols != null && TechCols.Techs != null)
                    {
                        // Each indicator is bound to this pane, computes its own range, and the
                        // price range is widened to contain it.
                        foreach (ModTechIndex item in TechCols.Techs)
                        {
                            item.ModChart = this;
                            item.CalcMaxMinVal(float.MinValue, float.MaxValue);
                            MaxVal = Math.Max(MaxVal, item.MaxVal);
                            MinVal = Math.Min(MinVal, item.MinVal);
                        }
                    }
                    break;
                // The minute range is made symmetric around the previous close with 15% headroom.
                // For example, closes 9.5–10.2 with a previous close of 10 give abs 0.5 and a
                // range of 9.425–10.575.
                case Tab.ChartDataType.Minute:
                    var mnarr = MinPts.Data;
                    if (mnarr != null)
                    {
                        if (mnarr.Count > 0)
                        {
                            MaxVal = Math.Max(MaxVal, mnarr.Max(p => p.Close));
                            MinVal = Math.Min(MinVal, mnarr.Min(p => p.Close));

                            // A missing or non-positive previous close is replaced by the first
                            // point's close. This is written back into MinPts, so it persists
                            // across paints.
                            if (MinPts.PreClosePrice <= 0 && mnarr.Count > 0)
                            {
                                MinPts.PreClosePrice = mnarr[0].Close;
                            }

                            float preClosePrice = MinPts.PreClosePrice;
                            //两边均分
                            float abs = Math.Max(Math.Abs(MaxVal - preClosePrice), Math.Abs(preClosePrice - MinVal));
                            this.MaxVal = preClosePrice + abs * 1.15f;
                            this.MinVal = preClosePrice - abs * 1.15f;

                        }
                        else
                        {
                            // Empty minute data gets a fixed 0–1 range.
                            this.MaxVal = 1;
                            this.MinVal = 0;
                        }
                        //计算当前要画线的x坐标位置
                        vRecordIndex.Clear();
                        // With a time axis, the grid indices are positions in TimeXAxis rather
                        // than in the data. IndexOf returns the first match, so repeated times
                        // share one index.
                        if(candleSticksChart.TimeShareType != null)
                        {
                            var t = candleSticksChart.TimeShareType.TimeXAxis;
                            
                            foreach(var item in t)
                            {
                                if (item.Minute % 30 == 0)
                                {
                                    vRecordIndex.Add(t.IndexOf(item));
                                }
                            }
                        }
                        else
                        {
                            // Without a time axis, half-hour points are taken directly from the
                            // data indices.
                            for (int i = 0; i < mnarr.Count; i++)
                            {
                                if (mnarr[i].Time.Minute % 30 == 0)
                                {
                                    vRecordIndex.Add(i);
                                }
                            }
                        }
                        
                    }
                    break;
            }
            // DrawGrid recomputes FirstHSpacing; it is reset here so a tab with no branch match
            // starts at 0.
            FirstHSpacing = 0;
            // A flat range is widened by ±0.01 so the later divisions by MaxVal − MinVal stay
            // finite. This mainly happens for a flat minute series, where abs is 0.
            if (MaxVal == MinVal)
            {
                MaxVal += 0.01f;
                MinVal -= 0.01f;
            }
        }

        /// <summary>绘制网格</summary>
        /// <param name="g">画布</param>
        protected override void DrawGrid(Graphics g)
        {
            // Price span of the pane. All pixel positions below are scaled by it.
            float ValDist = this.MaxVal - this.MinVal;
            
            bool isDrawFullGrid = true;   //是否画大行情
            // How many horizontal lines fit at MinHSpacing pixels. It is used both for the price
            // step and for the fallback grid.
            int count = 1 + ClientRectangle.Height / MinHSpacing;  // 网格数

            // Horizontal and vertical lines use the same chart pen.
            Pen pSpliter = Chart.PenSpliter; // 横网格
            Pen pSplVert = Chart.PenSpliter; // 竖网格

            #region 画横网格情形
            // Price-based horizontal lines are drawn only for a positive span. Otherwise
            // isDrawFullGrid stays true and the uniform fallback grid at the end is used.
            if (ValDist > 0)
            {
                // Price step between lines, computed by the inherited CalcHSpacing.
                this.HSpacing = CalcHSpacing(ValDist, count, 0.01f);  // H间距
                // Pixels per unit of price.
                float VValDist = 1.0f / ValDist * ClientRectangle.Height;
                switch (CurrentTab.Type)    // 根据类别
                {
                    case Tab.ChartDataType.Minute: // 分时
                        // Offsets the first line so one line falls exactly on the previous close.
                        // With a previous close of 10, MinVal 9.425 and a step of 0.2, the offset
                        // is 0.575 % 0.2 = 0.175, giving lines at 9.6, 9.8, 10.0 and so on.
                        FirstHSpacing = (MinPts.PreClosePrice - MinVal) % HSpacing;
                        break;
                    case Tab.ChartDataType.Kline:          // 调节元素间距，是要画K线的地方。
                        // Rounds MinVal/100 to one significant digit with "G1" and aligns the
                        // lines to multiples of it. With MinVal 9.475, the step becomes 0.09 and
                        // the offset −(9.475 % 0.09) = −0.025.
                        float roughStep = MinVal / 100;
                        FirstHSpacing = (-(MinVal % float.Parse(roughStep.ToString("G1"))));
                        break;
                }

                // Offset i maps to price MinVal + i, measured down from the top as (ValDist − i) ×
                // VValDist. Lines at exactly y = 0 or y = Height are skipped.
                for (float i = FirstHSpacing; i < ValDist; i += this.HSpacing)
                {
                    //高度-（最大值 - i的值）
                    float y = (ValDist - i) * VValDist;
                    if (y > 0 && y < ClientRectangle.Height)
                    {
                        g.DrawLine(pSpliter, ClientRectangle.Left, ClientRectangle.Top + y, ClientRectangle.Right, ClientRectangle.Top + y);
                    }
                }
                // Marks the price grid as drawn. This both enables the minute vertical grid and
                // suppresses the fallback grid.
                isDrawFullGrid = false;
            }
            #endregion

            #region 竖网格
            // VGrid is rebuilt on every paint, keyed by pixel X. Dictionary.Add throws on a key
            // that already exists, so every X added must be unique.
            VGrid.Clear();
            switch (CurrentTab.Type)    // 根据类别
            {
                #region Kline 分支
                case Tab.ChartDataType.Kline:          // 调节元素间距，是要画K线的地方。
                    {
                        var barCount = RightIndex - LeftIndex + 1;  //当前画线的数量
                        float last_X = Single.MinValue;
                        // 从右往左，逆向定位竖线，固定右侧边
                        var right = ClientRectangle.Right - RightPadding - CandleSpacing / 2;
                        foreach (int index in vRecordIndex) //vRecordIndex是要显示的时间点
                        {
                            // 计算竖网格刻度线
                            // 当前X轴位置(基准点)等于 Right - (基准点索引-当前数据索引)/数据总数*(Right - Left)
                            var ln_X = right - (float)(RightIndex - index) / barCount * (ClientRectangle.Width - this.RightPadding);
                            // A line is kept only if index > 1, so index − 1 is valid. It must
                            // also be more than MinVSpacing from the previously kept line to its
                            // right, and more than half MinVSpacing from the right edge. VGrid
                            // then stores the bar's time and the previous bar's time.
                            if (index > 1 && Math.Abs(last_X - ln_X) > MinVSpacing &&
                                (ClientRectangle.Right - ln_X) > MinVSpacing / 2) //最小左侧边>MinVSpacing/2，并减少右侧边在MinVSpacing瞬间的突变
                            {
                                g.DrawLine(pSplVert, ln_X, ClientRectangle.Top, ln_X, ClientRectangle.Bottom);
                                DateTime[] datetimes = new DateTime[] { KPts.Data[index].Time, KPts.Data[index - 1].Time };
                                VGrid.Add(ln_X, datetimes);
                                last_X = ln_X;
                            }
                        }
                        break;
                    }
                #endregion
                case Tab.ChartDataType.Minute:      // 分时
                    if (isDrawFullGrid == false)    //分时图正常
                    {
                        // Same slot width as DrawPoints and Draw, so grid lines sit on point
                        // centres.
                        int alldata = MinPts.Count > 0 ? MinPts.Count : MinPts.Data.Count;
                        alldata += 1;
                        float dW = (float)ClientRectangle.Width / (float)alldata;
                        float last_X = Single.MinValue;
                        if (candleSticksChart.TimeShareType != null)
                        {
                            // With a time axis, VGrid gets two entries. The first is at the first
                            // slot centre and carries the first trading period's start and end; no
                            // line is drawn for it.
                            var ts = candleSticksChart.TimeShareType;
                            //左侧闭市时间点
                            var timeOfLeft = ts.TradeTime.First();
                            VGrid.Add(ClientRectangle.Left + 0.5f * dW, new DateTime[2] { timeOfLeft.StartTime, timeOfLeft.EndTime });
                            float ln_X = 0;
                            //中间点
                            ln_X = ClientRectangle.Left + (ts.ShareStartPointCount + 0.5f) * dW;
                            if (ts.TradeTime.Count() > 2)
                            {
                                VGrid.Add(ln_X, new DateTime[2] { ts.TradeTime.ElementAt(1).StartTime, ts.TradeTime.ElementAt(1).EndTime });
                            }
                            else
                            {
                                var time = ts.TradeTime.Last();
                                VGrid.Add(ln_X, new DateTime[2] { time.StartTime, time.EndTime });
                            }
                            
                            g.DrawLine(pSplVert, ln_X, ClientRectangle.Top, ln_X, ClientRectangle.Bottom);

                            
                        }
                        else
                        {
                            // Without a time axis, half-hour indices get lines at their slot
                            // centres. Index 0 is skipped so index − 1 stays valid, and lines must
                            // be MinVSpacing apart and MinVSpacing from the right edge.
                            foreach (int index in vRecordIndex) //vRecordIndex是要显示的时间点
                            {
                                // 计算竖网格刻度线
                                float ln_X = ClientRectangle.Left + (index + 0.5f) * dW; //显示在数据region的中间
                                if (index > 0 && Math.Abs(last_X - ln_X) > MinVSpacing && (ClientRectangle.Right - ln_X) > MinVSpacing)
                                {
                                    g.DrawLine(pSplVert, ln_X, ClientRectangle.Top, ln_X, ClientRectangle.Bottom);
                                    DateTime[] datetimes = new DateTime[] { MinPts.Data[index].Time, MinPts.Data[index - 1].Time };
                                    VGrid.Add(ln_X, datetimes);
                                    last_X = ln_X;
                                }
                            }
                        }
                    }
                    break;
            }
            #endregion

            #region 画横纵网格情形
            // Fallback when the span is not positive: a uniform grid every MinHSpacing pixels down
            // and every MinVSpacing pixels across, starting at the top-left corner.
            if (isDrawFullGrid)
            {
                //横网格
                for (int i = 0; i < count; i++)
                {
                    int y = i * this.MinHSpacing;
                    g.DrawLine(pSpliter, ClientRectangle.Left, ClientRectangle.Top + y, ClientRectangle.Right, ClientRectangle.Top + y);
                }
                //垂直网格
                int count2 = 1 + ClientRectangle.Width / MinVSpacing;
                for (int i = 0; i < count2; i++)
                {
                    int x = i * MinVSpacing;
                    g.DrawLine(pSplVert, ClientRectangle.Left + x, ClientRectangle.Top, ClientRectangle.Left + x, ClientRectangle.Bottom);
                }
            }
            #endregion
        }

#region 画上个数据点条形循序，每点先画之前条，再画之后条，最后蜡烛图
        
        /// <summary>获取星期几的中文名称</summary>
        private string GetWeekOfDay(DateTime dt)
        {
            // Each of the seven DayOfWeek values maps to a two-character Chinese weekday label,
            // shown after the date in the K-line tooltip.
            string ret = string.Empty;
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    ret = "周一";
                    break;
                case DayOfWeek.Tuesday:
                    ret = "周二";
                    break;
                case DayOfWeek.Wednesday:
                    ret = "周三";
                    break;
                case DayOfWeek.Thursday:
                    ret = "周四";
                    break;
                case DayOfWeek.Friday:
                    ret = "周五";
                    break;
                case DayOfWeek.Saturday:
                    ret = "周六";
                    break;
                case DayOfWeek.Sunday:
                    ret = "周日";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Padding slots in ptArr: two before the data and two after. DrawPoints writes slots 0, 1,
        /// Count + 2 and Count + 3 directly, and Draw subtracts ptArrCount / 2 to recover a data
        /// index, so both assume the value 4.
        /// </summary>
        public int ptArrCount = 4;
        /// <summary>
        /// Screen points of the minute line that DrawPoints builds. Draw reads them afterwards for
        /// time-axis selection, in the collapsed-padding state DrawPoints leaves them in.
        /// </summary>
        public PointF[] ptArr;
        
        /// <summary>画点的公共方法</summary>
        private void DrawPoints(Graphics g)
        {
            // SourceOver blending is needed so the semi-transparent gradient fill composites over
            // the grid.
            g.CompositingMode = CompositingMode.SourceOver;
            // 左侧坐标，右侧坐标略
            float leftBoard = ClientRectangle.Left;
            //最高坐标
            float stickSpace = MaxVal - MinVal;
            switch (CurrentTab.Type)
            {
                case Tab.ChartDataType.Minute: // 分时图
                    {
                        var arr = MinPts.Data;
                        if (arr.Count > 0)
                        {
                            // Same slot count as Draw and DrawGrid, so each point sits at the
                            // centre of its slot.
                            int virtualCount = MinPts.Count > 0 ? MinPts.Count : arr.Count;
                            virtualCount += 1;
                            // Sized for the data plus the four padding slots.
                            ptArr = new PointF[arr.Count + ptArrCount];


                            float dW = (float)ClientRectangle.Width / (float)virtualCount;
                            float multip = ClientRectangle.Height / (this.MaxVal - MinVal);  //实际像素高度
                            for (int i = 0; i < arr.Count; i++)
                            {
                                var timePt = arr[i];
                                var time = timePt.Time;
                                // Points with a default time repeat the previous point in ptArr,
                                // or the bottom-left corner when no earlier point exists.
                                if (default(DateTime) != time)
                                {
                                    // Close price mapped to Y, measured up from the bottom.
                                    float yx = ClientRectangle.Bottom - (arr[i].Close - MinVal) / stickSpace * ClientRectangle.Height;
                                    float x = 0;
                                    if(candleSticksChart.TimeShareType != null)
                                    {
                                        // With a time axis, X comes from the time's position in
                                        // TimeXAxis, so gaps in the data still land in the right
                                        // slot.
                                        x = leftBoard + candleSticksChart.TimeShareType.TimeXAxis.IndexOf(time) * dW + dW * 0.5f;
                                    }
                                    else
                                    {
                                        x = leftBoard + i * dW + dW * 0.5f;
                                    }

                                    // Data points start at slot 2, after the two leading padding
                                    // slots.
                                    ptArr[i + ptArrCount / 2] = new PointF(x, yx);
                                }
                                else
                                {
                                    ptArr[i + ptArrCount / 2] = i > 0 ? ptArr[i + ptArrCount / 2 - 1] : new PointF(leftBoard, ClientRectangle.Bottom);
                                }
                            }
                            // Closes the fill polygon. It runs from the bottom-left, up to the
                            // first point's height, along the line, then down to the baseline at
                            // either the right edge or the last point's X.
                            ptArr[0] = new PointF(leftBoard, ClientRectangle.Bottom);
                            ptArr[1] = new PointF(leftBoard, ptArr[2].Y);
                            //前后重叠点
                            ptArr[arr.Count + 2] = new PointF(virtualCount == arr.Count ? ClientRectangle.Right : ptArr[arr.Count + 1].X, ptArr[arr.Count + 1].Y);
                            ptArr[arr.Count + 3] = new PointF(virtualCount == arr.Count ? ClientRectangle.Right : ptArr[arr.Count + 1].X, ClientRectangle.Bottom);

                            // Vertical gradient from a semi-transparent color at the top to fully
                            // transparent at the bottom of the pane.
                            using (LinearGradientBrush linGrBrush = new LinearGradientBrush(ClientRectangle, Color.FromArgb(200, 30, 50, 120), Color.FromArgb(0, 0, 0, 0), LinearGradientMode.Vertical))

                            {
                                g.FillPolygon(linGrBrush, ptArr);
                            }

                            // Measured from Top rather than Bottom. Because GetChartInfo makes the
                            // minute range symmetric around the previous close, the ratio is 0.5
                            // and the line lands in the vertical middle either way.
                            float preClose = ClientRectangle.Top + (MinPts.PreClosePrice - MinVal) / Math.Max(0.001f, stickSpace) * ClientRectangle.Height;

                            using (Pen pen = new Pen(Color.FromArgb(53, 117, 149)))
                            {
                                g.DrawLine(pen, leftBoard, preClose, ClientRectangle.Right, preClose);
                            }
                            // Collapses the padding onto the first and last data points, so
                            // DrawLines does not draw the polygon's vertical edges. ptArr keeps
                            // this state for Draw's selection.
                            ptArr[0] = ptArr[1] = ptArr[2];
                            ptArr[arr.Count + 2] = ptArr[arr.Count + 3] = ptArr[arr.Count + 1];
                            using (Pen pen = new Pen(Color.FromArgb(0, 155, 255)))
                            {
                                g.DrawLines(pen, ptArr);
                            }
                        }

                    }
                    break;
                case Tab.ChartDataType.Kline:    // K线图情形
                    {
                        var arr = KPts.Data;
                        if (arr.Count > 0)
                        {
                            // In K-line mode, Y values are computed from the pane's bottom edge.
                            int ySize = ClientRectangle.Bottom;//画图的顶到底的值（值得是K线图的高度）
                            int rightOffset = ClientRectangle.Width - RightPadding; // 定位可见区域宽度
                            //得到该区域比值
                            float multip = ClientRectangle.Height / (MaxVal - MinVal);
                            //点的数量
                            int count = RightIndex - LeftIndex + 1;
                            //点与数据之间的间距,最小2f，数据所占的位置最大得大于0.8的宽度（主要体现实现空白区域的显示）
                            float interval = Math.Max(2, CandleSpacing * 0.2f);
                            //绘制单个宽度   
                            float stickW = float.Parse(((rightOffset - interval * count) / count).ToString("#0.00"));
                            //绘制单个矩形的中点
                            float stickCenter = stickW / 2;
                            //线段宽度
                            float lineWeight = 0.98f;
                            //得到起点
                            float offsetStartPoint = leftBoard + interval;
                            //红色蜡烛
                            using (Pen pr = new Pen(new SolidBrush(KLRedColor), lineWeight))
                            //绿色蜡烛
                            using (Pen pg = new Pen(new SolidBrush(KLGreenColor), lineWeight))
                            //绿色蜡烛的填充色
                            using (SolidBrush psg = new SolidBrush(KLGreenColor))
                            {
                                //遍历循环数据--只循环当前数据的显示范围
                                for (int i = LeftIndex; i <= RightIndex; i++)
                                {
                                    var chartTab = CurrentTab;
                                    var chart = KPts.Data[i];
                                    //得到实际的最高到最浅最小的值，以画步长来算所占高度
                                    float high = (float)Math.Ceiling((ySize - (chart.High - MinVal) * multip));
                                    float low = (float)Math.Ceiling((ySize - (chart.Low - MinVal) * multip));
                                    float open = (float)Math.Ceiling((ySize - (chart.Open - MinVal) * multip));
                                    float close = (float)Math.Ceiling((ySize - (chart.Close - MinVal) * multip));

                                    float x = offsetStartPoint + stickCenter;//画点的位置
                                    // A rising bar draws the upper shadow to the close, the lower
                                    // shadow from the open, and a hollow body between them.
                                    if (chart.Open < chart.Close)
                                    { //收盘价大于开盘价为红
                                        g.DrawLine(pr, x, high, x, close); // 上刺实体
                                        g.DrawLine(pr, x, open, x, low);   // 下刺实体

                                        g.DrawRectangle(pr,                         // 长实体
                                        offsetStartPoint,
                                        close,
                                        stickW,
                                        open - close);
                                    }
                                    else if (chart.Open == chart.Close)
                                    {//开盘价等价于收盘价为该矩形线段绘制
                                        //只进行点通用绘制，不绘制像素实体
                                        g.DrawLine(pr, x, high, x, low);
                                        g.DrawLine(pr, offsetStartPoint, open, offsetStartPoint + stickW, open);
                                    }
                                    else
                                    { //开盘价大于收盘价为绿色，进行实心绘制
                                        // A falling bar draws the full high-to-low line first,
                                        // then a filled body over it. The body is grown by half
                                        // the line weight on each side to match the outline size
                                        // of a rising body.
                                        g.DrawLine(pg, x, high, x, low);
                                        g.FillRectangle(psg, offsetStartPoint - lineWeight / 2, open - lineWeight / 2, stickW + lineWeight, close - open + lineWeight);
                                    }
                                    // Advances by width plus gap and rounds to two decimals, the
                                    // same way the width was rounded.
                                    offsetStartPoint += (stickW + interval);
                                    offsetStartPoint = float.Parse(offsetStartPoint.ToString("#0.00"));
                                }
                            }
                        }
                    }
                    break;
            }
            // The smoothing mode stays set on the Graphics after this call, so the signals and the
            // indicators Draw paints afterwards use HighSpeed.
            g.SmoothingMode = SmoothingMode.HighSpeed; //切换为快速模式，以快速折线生成。
            //在图表上画制信息
            SignalDrawer.DrawSignal(this, g);
        }
        #endregion

        #region 鼠标指针处工具提示
        /// <summary>绘制悬念气泡</summary>
        private void DrawToopTip(Graphics g, RectangleF rect)
        {
            // Draw already checks this flag, but the method still guards on its own.
            if (!IsShowCrossFigure)
            {
                return;
            }
            // A tooltip taller than the pane is skipped, so panes under 168 px (K-line) or 118 px
            // (minute) show no tooltip.
            if (rect.Height <= 0 || rect.Width <= 0 || rect.Height > ClientRectangle.Height)
            {
                return;
            }
            using (var btBrush = new SolidBrush(this.Chart.BackColor))
            using (var ftBrush = new SolidBrush(this.Chart.ForeColor))
            using (var btRedBrush = new SolidBrush(GALMEZA.UI.Core.Style.ColorRedZhang))
            using (var btGreenBrush = new SolidBrush(GALMEZA.UI.Core.Style.ColorGreenDie))
            {
                // Fills the tooltip background so the data behind it is hidden.
                g.FillRectangle(btBrush, rect);
                // Row height comes from measuring sample text plus 1 px, and each row below
                // advances by it.
                var rc = g.MeasureString("0日", this.font);
                float cy = rc.Height + 1;
                float x = rect.Left;
                float y = rect.Top + 2;
                
                RectangleF itemRect;
                switch (CurrentTab.Type)
                {
                    case Tab.ChartDataType.Kline:
                        itemRect = new RectangleF(x + 2, y, rect.Width - 2, cy);
                        var upDown = SelectedKPt.Close - SelectedKPt.PreClose > 0 ? false : true;
                        var dataType = CurrentTab.Process; 
                        switch (dataType)
                        {
                            case Tab.DataProcess.MinK1:
                            case Tab.DataProcess.MinK3:
                            case Tab.DataProcess.MinK5:
                            case Tab.DataProcess.MinK15:
                            case Tab.DataProcess.MinK30:
                            case Tab.DataProcess.MinK60:
                                // Intraday bars show month/day and time. Daily and longer bars
                                // show the full date, both followed by the weekday.
                                g.DrawString(string.Format("{0} {1}", SelectedKPt.Time.ToString("MM/dd HH:mm"), this.GetWeekOfDay(SelectedKPt.Time)), font, ftBrush, itemRect, StringFormats.MiddleLeft);
                                break;
                            case Tab.DataProcess.DayK:
                            case Tab.DataProcess.WeekK:
                            case Tab.DataProcess.MonthK:
                            case Tab.DataProcess.SeasonK:
                            case Tab.DataProcess.YearK:
                                g.DrawString(string.Format("{0} {1}", SelectedKPt.Time.ToString("yyyy/MM/dd"), this.GetWeekOfDay(SelectedKPt.Time)), font, ftBrush, itemRect, StringFormats.MiddleLeft);
                                break;
                        }
                        itemRect.Y += cy;
                        g.DrawString("开盘", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        // Each price is colored against the previous close: below it uses the
                        // green brush, otherwise (including equal) the red brush.
                        g.DrawString(SelectedKPt.Open.ToString("F3"), font,
                            SelectedKPt.Open < SelectedKPt.PreClose ? btGreenBrush : btRedBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("最高", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(SelectedKPt.High.ToString("F3"), font,
                            SelectedKPt.High < SelectedKPt.PreClose ? btGreenBrush : btRedBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("最低", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(SelectedKPt.Low.ToString("F3"), font,
                            SelectedKPt.Low < SelectedKPt.PreClose ? btGreenBrush : btRedBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("收盘", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(SelectedKPt.Close.ToString("F3"), font,
                            SelectedKPt.Close < SelectedKPt.PreClose ? btGreenBrush : btRedBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        // A close below the previous close gets no sign, because the difference
                        // already carries its minus. Otherwise a "+" is prefixed, and the color
                        // follows the same rule.
                        var upDowm = SelectedKPt.Close < SelectedKPt.PreClose;
                        g.DrawString("涨跌额", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(string.Format("{0}{1}", upDowm ? "" : "+", (SelectedKPt.Close - SelectedKPt.PreClose).ToString("F3")), font,
                            upDowm ? btGreenBrush : btRedBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("涨跌幅", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(string.Format("{0}{1}%", upDowm ? "" : "+", ((SelectedKPt.Close - SelectedKPt.PreClose) / SelectedKPt.PreClose * 100).ToString("F2")), font,
                            upDowm ? btGreenBrush : btRedBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("成交量", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        var text = string.Empty;
                        // Volumes above 100,000 are divided by 10,000 and shown with the 万
                        // (ten-thousand) suffix.
                        if (SelectedKPt.Vol > (long)1e5)
                        {
                            text = string.Format("{0}万", SelectedKPt.Vol / (int)1e4);
                        }
                        else
                        {
                            text = SelectedKPt.Vol.ToString();
                        }
                        g.DrawString(text, font, ftBrush, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("成交额", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        var money = string.Empty;
                        // Turnover above 1e9 is shown in 亿 (hundred-million) units, and above 1e5
                        // in 万 units, with the quotient cast to int. For example, 2.5e9 becomes
                        // "25亿".
                        if (SelectedKPt.TurnOver > (long)1e9)
                        {
                            money = string.Format("{0}亿", (int)(SelectedKPt.TurnOver/ (int)1e8));
                        }
                        else if (SelectedKPt.TurnOver > (long)1e5)
                        {
                            money = string.Format("{0}万", (int)(SelectedKPt.TurnOver / (int)1e4));
                        }
                        else
                        {
                            money = SelectedKPt.TurnOver.ToString("F0");
                        }
                        g.DrawString(money, font, ftBrush, itemRect, StringFormats.MiddleRight);
                        break;
                    case Tab.ChartDataType.Minute:
                        var pricePrevious = MinPts.PreClosePrice;
                        // One brush colors every minute value. It is red when the close is at or
                        // above the previous close, within a 0.0001 tolerance, and green
                        // otherwise.
                        SolidBrush priceTextColor = SelectedMinPt.Close - pricePrevious > -0.0001 ? btRedBrush : btGreenBrush;
                        itemRect = new RectangleF(x + 2, y, rect.Width - 2, cy);
                        g.DrawString("时间", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        // Single-day time-share shows only the time, and multi-day shows the date
                        // too. Other processes leave the time value blank.
                        switch (CurrentTab.Process)
                        {
                            case Tab.DataProcess.MinShare:
                                g.DrawString(SelectedMinPt.Time.ToString("HH:mm"), font, ftBrush, itemRect, StringFormats.MiddleRight);
                                break;
                            case Tab.DataProcess.MultiMinShare:
                                g.DrawString(SelectedMinPt.Time.ToString("MM/dd HH:mm"), font, ftBrush, itemRect, StringFormats.MiddleRight);
                                break;
                        }
                        
                        itemRect.Y += cy;
                        g.DrawString("价格", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(SelectedMinPt.Close.ToString(), font, priceTextColor, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("成交量", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(SelectedMinPt.Vol.ToString(), font, priceTextColor, itemRect, StringFormats.MiddleRight);
                        // rise is true when the close is below the previous close, and in that
                        // case the "+" prefix is omitted.
                        var rise = SelectedMinPt.Close < pricePrevious;
                        itemRect.Y += cy;
                        g.DrawString("涨跌额", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(string.Format("{0}{1}", rise ? "" : "+", (SelectedMinPt.Close - pricePrevious).ToString("F3")), font, priceTextColor, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("涨跌幅", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        g.DrawString(string.Format("{0}{1}%", rise ? "" : "+", ((SelectedMinPt.Close - pricePrevious) / pricePrevious * 100).ToString("F2")), font, priceTextColor, itemRect, StringFormats.MiddleRight);
                        itemRect.Y += cy;
                        g.DrawString("交易额", font, ftBrush, itemRect, StringFormats.MiddleLeft);
                        string d = string.Empty;
                        if (SelectedMinPt.TurnOver > (long)1e9)
                        {
                            d = string.Format("{0}亿", (int)(SelectedMinPt.TurnOver / (int)1e8));
                        }
                        else if (SelectedMinPt.TurnOver > (long)1e5)
                        {
                            d = string.Format("{0}万", (int)(SelectedMinPt.TurnOver / (int)1e4));
                        }
                        else
                        {
                            d = SelectedMinPt.TurnOver.ToString("F0");
                        }
                        g.DrawString(d, font, priceTextColor, itemRect, StringFormats.MiddleRight);
                        break;
                }
            }
            // The border is drawn after the text so it stays on top of the background fill.
            using (Pen pen = new Pen(GALMEZA.UI.Core.Style.Color_3379F3))
            {
                g.DrawRectangle(pen,
                    rect.X, rect.Y, rect.Width, rect.Height);
            }
        }
        #endregion

    }
}
