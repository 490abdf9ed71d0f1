/*
 * Draws a sub-chart panel of technical indicators (MACD, VOL, ARBR, KDJ, RSI, DMA) under the major
 * candlestick chart, sharing that chart's data and layout. The K-line, minute and MACD properties
 * forward to the major chart, and GetChartInfo copies its visible range and spacing, so both
 * panels use one data set and line up on x. Each Draw first computes and pads the value range of
 * the indicators, then draws the grid, then has every indicator draw on that shared range. It then
 * builds hover labels for the first indicator's type, converts the mouse position into a selected
 * value and point, and finally draws the dashed crosshair.
 */
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 自适应K线图的副图技术指标
    /// </summary>
    internal class ModChartMinor : AModChart
    {

        /// <summary>
        /// 自适应图表高
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Reads and writes go straight to the major chart, so data assigned through either panel
        /// lands in one place; MinPts and MacdData below work the same way.
        /// </summary>
        public override ChartData<KPt> KPts
        {
            get => modChartMajor.KPts;
            set => modChartMajor.KPts = value;
        }

        public override ChartData<MinPt> MinPts
        {
            get
            {
                return modChartMajor.MinPts;
            }
            set
            {
                modChartMajor.MinPts = value;
            }
        }

        public override ChartData<MACD> MacdData
        {
            get
            {
                return modChartMajor.MacdData;
            }
            set
            {
                modChartMajor.MacdData = value;
            }
        }

        /// <summary>
        /// Source of shared data and of layout values such as LeftIndex, VGrid and ptArr. It is
        /// dereferenced without null checks, so the constructor must receive a real instance.
        /// </summary>
        private ModChartMajor modChartMajor;

        /// <summary>
        /// techs is the set of indicators this panel draws, and its first entry decides which hover
        /// labels are built; isMinChart is passed through to the base class.
        /// </summary>
        public ModChartMinor(CandleSticksChart chart, ModChartMajor modChartMajor,TechCollection techs,bool isMinChart=false) : base(chart, isMinChart) {
            this.modChartMajor = modChartMajor;
            this.TechCols = techs;
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // A zero or negative size has nothing to draw into, and it would also make the
            // value-to-pixel ratios below divide by zero.
            if (rect.Height <= 0 || rect.Width <= 0)
                return;
            this.ClientRectangle = rect;
            // Must run before the padding so that MaxVal and MinVal hold the indicators' raw
            // extremes.
            GetChartInfo();
            // Adds 10% of the range as headroom. For example, with Min 20 and Max 80 the spacing
            // is 6, so Max becomes 86 and Min becomes 14, except for MACD, where only the top is
            // padded.
            float adjustSpacing = (MaxVal - MinVal) / 10;
            MaxVal += adjustSpacing;
            if (this.TechCols.Techs[0].Type != ModTechIndex.TechType.MACD)
            {
                MinVal -= adjustSpacing;
            }

            DrawGrid(g);

            if (TechCols != null && TechCols.Techs != null)
            {
                foreach (ModTechIndex tech in TechCols.Techs)
                {
                    // A non-finite range on any indicator makes Draw return here, which also skips
                    // the later indicators, the labels and the crosshair.
                    if (float.IsNaN(tech.MaxVal) || float.IsNaN(tech.MinVal) ||
                        float.IsInfinity(tech.MaxVal) || float.IsInfinity(tech.MinVal))
                        return ;
                    // Every indicator is given the panel's padded range, so all of them share one
                    // vertical scale.
                    tech.MaxVal = this.MaxVal;
                    tech.MinVal = this.MinVal;
                    tech.Draw(g, rect);
                }
            }

            // The mouse X is captured before the switch; in time-share mode it becomes the
            // crosshair X when the cursor is inside the point array.
            float leftXOfLong = MouseMovePoint.X;
            if (TechCols != null && TechCols.Techs != null)
            {
                // Only the first indicator's type is examined, so only that indicator's values
                // appear as title labels.
                switch (this.TechCols.Techs[0].Type)
                {
                    case ModTechIndex.TechType.MACD:
                        if (MacdData != null && MacdData.Data != null)
                        {
                            List<MACD> macdData = MacdData.Data;
                            // An out-of-range SelectedIndex skips the labels, but the Y value
                            // under the mouse is still computed.
                            if (SelectedIndex < MacdData.Data.Count && SelectedIndex >= 0)
                            {
                                MACD macd = macdData[SelectedIndex];
                                var deaInfo = new IndexInfo();
                                deaInfo.IndexColor = ColorTranslator.FromHtml("#039BE5");
                                deaInfo.IndexTxt = "DEA：" + macd.Dea.ToString("F2");

                                var diffInfo = new IndexInfo();
                                diffInfo.IndexColor = ColorTranslator.FromHtml("#DD9537");
                                diffInfo.IndexTxt = "DIFF：" + macd.Diff.ToString("F2");

                                var macdInfo = new IndexInfo();
                                macdInfo.IndexColor = Color.White;
                                macdInfo.IndexTxt = "MACD：" + macd.Macd.ToString("F2");

                                CurrentIndexInfo.Add(deaInfo);
                                CurrentIndexInfo.Add(diffInfo);
                                CurrentIndexInfo.Add(macdInfo);
                            }
                            if (ClientRectangle.Contains(MouseMovePoint))
                            {
                                // Converts the pixel height above the bottom into a value. For
                                // example, with Bottom 200, Height 100, Min 0, Max 50 and mouse Y
                                // 150, the result is 0 + 50/100 × 50 = 25.
                                SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }

                        break;
                    case ModTechIndex.TechType.VOL:
                        // VOL adds no labels; it records the selected K-line point instead and
                        // does nothing in minute time-share mode.
                        if (CurrentTab.Process != Tab.DataProcess.MinShare && KPts != null && KPts.Data != null)
                        {
                            List<KPt> kptData = KPts.Data;
                            if (SelectedIndex < KPts.Data.Count && SelectedIndex >= 0)
                            {
                                SelectedKPt = kptData[SelectedIndex];
                            }
                            if (ClientRectangle.Contains(MouseMovePoint))
                            {
                                SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }
                        break;
                    case ModTechIndex.TechType.ARBR:
                        if (ArbrData != null && ArbrData.Data != null)
                        {
                            List<ARBR> arbrData = ArbrData.Data;
                            if (SelectedIndex < ArbrData.Data.Count && SelectedIndex >= 0)
                            {
                                ARBR arbr = arbrData[SelectedIndex];
                                var arInfo = new IndexInfo();
                                arInfo.IndexColor = Color.Yellow;
                                arInfo.IndexTxt = "AR：" + arbr.Ar.ToString("F2");
                                CurrentIndexInfo.Add(arInfo);
                                var brInfo = new IndexInfo();
                                brInfo.IndexColor = Color.LightSkyBlue;
                                brInfo.IndexTxt = "BR：" + arbr.Br.ToString("F2");
                                CurrentIndexInfo.Add(brInfo);
                            }
                            if (ClientRectangle.Contains(MouseMovePoint))
                            {
                                SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }
                        break;
                    case ModTechIndex.TechType.KDJ:
                        if (KdjData != null && KdjData.Data != null)
                        {
                            List<KDJ> kdjData = KdjData.Data;
                            if (SelectedIndex < KdjData.Data.Count && SelectedIndex >= 0)
                            {
                                KDJ kdj = kdjData[SelectedIndex];
                                var kInfo = new IndexInfo();
                                kInfo.IndexColor = Color.DeepSkyBlue;
                                kInfo.IndexTxt = "K：" + kdj.K.ToString("F2");
                                CurrentIndexInfo.Add(kInfo);

                                var dInfo = new IndexInfo();
                                dInfo.IndexColor = Color.Orange;
                                dInfo.IndexTxt = "D：" + kdj.D.ToString("F2");
                                CurrentIndexInfo.Add(dInfo);
                                var jInfo = new IndexInfo();
                                jInfo.IndexColor = Color.DarkViolet;
                                jInfo.IndexTxt = "J：" + kdj.J.ToString("F2");
                                CurrentIndexInfo.Add(jInfo);
                            }
                            if (ClientRectangle.Contains(MouseMovePoint))
                            {
                                SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }
                        break;
                    case ModTechIndex.TechType.RSI:
                        if (RsiData != null && RsiData.Data != null)
                        {
                            List<RSI> rsiData = RsiData.Data;
                            if (SelectedIndex < RsiData.Data.Count && SelectedIndex >= 0)
                            {
                                RSI rsi = rsiData[SelectedIndex];
                                var rsi1Info = new IndexInfo();
                                rsi1Info.IndexColor = Color.Orange;
                                rsi1Info.IndexTxt = "Rsi1：" + rsi.Rsi1.ToString("F2");
                                CurrentIndexInfo.Add(rsi1Info);

                                var rsi2Info = new IndexInfo();
                                rsi2Info.IndexColor = Color.DeepSkyBlue;
                                rsi2Info.IndexTxt = "Rsi2：" + rsi.Rsi2.ToString("F2");
                                CurrentIndexInfo.Add(rsi2Info);
                                var rsi3Info = new IndexInfo();
                                rsi3Info.IndexColor = Color.HotPink;
                                rsi3Info.IndexTxt = "Rsi3：" + rsi.Rsi3.ToString("F2");
                                CurrentIndexInfo.Add(rsi3Info);

                            }
                            if (ClientRectangle.Contains(MouseMovePoint))
                            {
                                SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }
                        break;
                    case ModTechIndex.TechType.DMA:
                        if (DmaData != null && DmaData.Data != null)
                        {
                            List<DMA> dmaData = DmaData.Data;
                            if (SelectedIndex < DmaData.Data.Count && SelectedIndex >= 0)
                            {
                                DMA dma = dmaData[SelectedIndex];
                                var dddInfo = new IndexInfo();
                                dddInfo.IndexColor = Color.Orange;
                                dddInfo.IndexTxt = "DDD：" + dma.DDD.ToString("F2");
                                CurrentIndexInfo.Add(dddInfo);

                                var amaInfo = new IndexInfo();
                                amaInfo.IndexColor = Color.DeepSkyBlue;
                                amaInfo.IndexTxt = "AMA：" + dma.AMA.ToString("F2");
                                CurrentIndexInfo.Add(amaInfo);
                            }
                            if (ClientRectangle.Contains(MouseMovePoint))
                            {
                                SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                            }
                        }
                        break;
                }

                // In minute time-share mode the selected minute point is chosen from the cursor's
                // X, independent of the indicator type.
                if (CurrentTab.Process == Tab.DataProcess.MinShare)
                {
                    if (MinPts != null && MinPts.Data != null && MinPts.Data.Count > 0)
                    {

                        // Uses MinPts.Count when it is positive, otherwise the length of the data
                        // list; one is then added to get the number of slots across the width.
                        int candleCount = this.MinPts.Count > 0 ? this.MinPts.Count : MinPts.Data.Count;
                        candleCount++;

                        if (Chart.TimeShareType != null && this.modChartMajor.ptArr != null)
                        {
                            // Finds the first of the major chart's points at or to the right of
                            // the mouse. When none qualifies, FirstOrDefault yields the default
                            // value, whose IsEmpty is true.
                            var ptA = this.modChartMajor.ptArr.FirstOrDefault(a => a.X >= MouseMovePoint.X);
                            var IndexOf = 0;

                            // The cursor is right of every point, so the crosshair snaps to the
                            // last point and its index is used.
                            if (ptA.IsEmpty)
                            {
                                this.SelectedXAxisPos = this.modChartMajor.ptArr.Last().X;
                                IndexOf = Array.IndexOf(this.modChartMajor.ptArr, this.modChartMajor.ptArr.Last());
                            }
                            else
                            {
                                // The cursor follows the mouse unless it is left of the first
                                // point, in which case it snaps to that point.
                                this.SelectedXAxisPos = MouseMovePoint.X >= this.modChartMajor.ptArr[0].X ? leftXOfLong : this.modChartMajor.ptArr[0].X;
                                IndexOf = Array.IndexOf(this.modChartMajor.ptArr, ptA);
                            }
                            // The found position is reduced by half of ptArrCount and clamped at 0
                            // before indexing the minute data.
                            SelectedMinPt = MinPts.Data[Math.Max(0, IndexOf - (this.modChartMajor.ptArrCount / 2))];
                        }
                        else
                        {
                            // Maps X proportionally across the width. For example, Left 0, Width
                            // 400, candleCount 241 and X 200 give (int)(0.5 × 241) = 120, clamped
                            // to [0, Count−1].
                            SelectedMinPt = MinPts.Data[Math.Min(MinPts.Data.Count - 1, Math.Max(0, (int)((SelectedXAxisPos - ClientRectangle.Left) / ClientRectangle.Width * candleCount)))];
                        }


                        if (ClientRectangle.Contains(MouseMovePoint))
                        {
                            SelectedYAxisVal = MinVal + (float)(ClientRectangle.Bottom - MouseMovePoint.Y) / ClientRectangle.Height * (MaxVal - MinVal);
                        }
                    }
                }
            }

            // The vertical line spans the full panel height; the horizontal line is added only
            // when the mouse Y lies within this panel.
            if (SelectedXAxisPos > 0 && IsShowCrossFigure)
            {
                using (Pen dottedPen = new Pen(Color.Gray))
                {
                    dottedPen.DashStyle = DashStyle.Custom;
                    // The dashes repeat as 3 on, 4 off, 8 on, 4 off.
                    dottedPen.DashPattern = new[] { 3f, 4f, 8f, 4f };

                    g.DrawLine(dottedPen, SelectedXAxisPos, ClientRectangle.Top, SelectedXAxisPos, ClientRectangle.Bottom);
                    if (MouseMovePoint.Y >= ClientRectangle.Top && MouseMovePoint.Y <= ClientRectangle.Bottom)
                    {
                        g.DrawLine(dottedPen, ClientRectangle.Left, MouseMovePoint.Y, ClientRectangle.Right, MouseMovePoint.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Layout values are copied from the major chart only when K-line data exists, which keeps
        /// candle positions aligned. The range then starts from opposite extremes and widens over
        /// every indicator; with no indicators it stays inverted, and DrawGrid falls back to a
        /// fixed grid.
        /// </summary>
        protected override void GetChartInfo()
        {
            if (KPts != null)
            {
                this.LeftIndex = modChartMajor.LeftIndex;
                this.RightIndex = modChartMajor.RightIndex;
                this.CandleSpacing = modChartMajor.CandleSpacing;
                this.CurrentChartCount = modChartMajor.CurrentChartCount;
                this.AvgChartSpacing = modChartMajor.AvgChartSpacing;
                this.AvgChartWidth = modChartMajor.AvgChartWidth;
            }

            MaxVal = float.MinValue;
            MinVal = float.MaxValue;
            if (TechCols != null && TechCols.Techs != null)
            {
                foreach (ModTechIndex techIndex in TechCols.Techs)
                {
                    techIndex.ModChart = this;
                    // Each indicator is first bound to this panel and then computes its own MaxVal
                    // and MinVal, which are merged here.
                    techIndex.CalcMaxMinVal(float.MinValue, float.MaxValue);
                    MaxVal = Math.Max(MaxVal, techIndex.MaxVal);
                    MinVal = Math.Min(MinVal, techIndex.MinVal);
                }
            }
        }

        /// <summary>
        /// With a positive range, horizontal lines are placed at value steps and vertical lines
        /// reuse the major chart's VGrid positions. Otherwise a fixed-pixel grid is drawn.
        /// </summary>
        protected override void DrawGrid(Graphics g)
        {
            float valRange = MaxVal - MinVal;
            bool isSetVal = true;
            // Number of horizontal lines that fit at the minimum spacing, for example 1 + 100/20 =
            // 6.
            int hCount = 1 + ClientRectangle.Height / MinHSpacing;
            var penSpliter = Chart.PenSpliter;
            var spanPen = Chart.PenSpliter;
            if (valRange > 0)
            {
                // An exactly symmetric range is rebuilt around zero with half the lines on each
                // side. For example, Max 10 and hCount 6 give 3 steps of 3.33, so Max becomes 9.99
                // and Min becomes −9.99.
                if (MinVal < 0 && MaxVal > 0 && MinVal + MaxVal == 0)
                {
                    valRange = MaxVal - 0;
                    // Odd counts round up, so 7 becomes 4.
                    hCount = hCount % 2 == 0 ? hCount / 2 : hCount / 2 + 1;
                    HSpacing = (float)Math.Round(valRange / hCount, 2);
                    MaxVal = HSpacing * hCount;
                    MinVal = -1 * MaxVal;
                    valRange = MaxVal - MinVal;
                }
                else
                {
                    HSpacing = CalcHSpacing(valRange, hCount);
                }
                for (float val = FirstHSpacing; val < valRange; val += HSpacing)
                {
                    // The value is measured upward from the bottom, so y counts down from the top.
                    // For example, valRange 20, val 5 and Height 100 give y = 75.
                    float y = (valRange - val) / valRange * ClientRectangle.Height;
                    if (!float.IsInfinity(y) && !float.IsNaN(y))
                        g.DrawLine(penSpliter, ClientRectangle.Left, ClientRectangle.Top + y, ClientRectangle.Right, ClientRectangle.Top + y);
                }

                // Taking the x positions from the major chart's VGrid keeps the vertical lines
                // aligned with the candles above.
                foreach (float x in modChartMajor.VGrid.Keys)
                {
                    g.DrawLine(spanPen, x, ClientRectangle.Top, x, ClientRectangle.Bottom);
                }
                isSetVal = false;
            }
            // Reached only when the range is zero or negative; lines are then spaced evenly in
            // pixels by MinHSpacing and MinVSpacing.
            if (isSetVal)
            {
                hCount = 1 + ClientRectangle.Height / MinHSpacing;
                for (int i = 0; i < hCount; i++)
                {
                    int y = i * MinHSpacing;
                    g.DrawLine(penSpliter, ClientRectangle.Left, ClientRectangle.Top + y, ClientRectangle.Right, ClientRectangle.Top + y);
                }

                int vCount = 1 + ClientRectangle.Width / MinVSpacing;
                for (int i = 0; i < vCount; i++)
                {
                    int x = i * MinVSpacing;
                    g.DrawLine(spanPen, ClientRectangle.Left + x, ClientRectangle.Top, ClientRectangle.Left + x, ClientRectangle.Bottom);
                }
            }
        }
    }
}
