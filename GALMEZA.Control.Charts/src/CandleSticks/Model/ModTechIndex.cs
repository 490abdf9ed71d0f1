/*
 * Draws one indicator panel under a candlestick chart: volume bars, MA or BOLL lines, a MACD
 * histogram with DIF/DEA lines, or the ARBR, KDJ, RSI and DMA line pairs and triples, all read
 * from the series held on ModChart. CalcMaxMinVal scans the visible index range of the selected
 * series and stores the vertical scale in MaxVal and MinVal. Draw then stores the target rectangle
 * in ClientRectangle and sends the work to a private helper, which maps values into that rectangle
 * using the stored scale. So CalcMaxMinVal is to be called before Draw whenever the data or the
 * visible range changes. ModChart is not set by the constructor and must be assigned before either
 * method does anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using GALMEZA.StockLibrary;
using System.Xml.Linq;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 技术指标模型，包含K线图成交量、MA、MACD等
    /// </summary>
    internal class ModTechIndex : AModule
    {
        /// <summary>
        /// 技术指标类型
        /// </summary>
        public enum TechType
        {
            /// <summary>
            /// 成交量
            /// </summary>
            VOL,
            /// <summary>
            /// MA
            /// </summary>
            MA,
            /// <summary>
            /// MACD
            /// </summary>
            MACD,
            /// <summary>
            /// ARBR
            /// </summary>
            ARBR,
            /// <summary>
            /// BOLL
            /// </summary>
            BOLL,
            /// <summary>
            /// KDJ
            /// </summary>
            KDJ,
            /// <summary>
            /// RSI
            /// </summary>
            RSI,
            /// <summary>
            /// DMA
            /// </summary>
            DMA,
        }
        /// <summary>
        /// 最大值
        /// </summary>
        public float MaxVal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public float MinVal { get; set; }

        /// <summary>
        /// 可见
        /// </summary>
        public bool Visable { get; set; }

        /// <summary>
        /// 技术指标所属K线图模型
        /// </summary>
        public AModChart ModChart { get; set; }
        /// <summary>
        /// 技术指标类型
        /// </summary>
        public TechType Type { get; set; }
        /// <summary>
        /// Point buffers for the Ma1 to Ma5 series. They are created on first use and cleared at
        /// the start of each DrawMA call, so points never carry over between paints.
        /// </summary>
        private List<PointF> malist1;
        private List<PointF> malist2;
        private List<PointF> malist3;
        private List<PointF> malist4;
        private List<PointF> malist5;
        /// <summary>
        /// Draws the MACD panel with its zero axis at the vertical middle of ClientRectangle. Every
        /// value is scaled by (Height/2)/MaxVal, which assumes the symmetric range -MaxVal..MaxVal
        /// that the MACD case of CalcMaxMinVal produces. MacdData.Data must hold an entry for every
        /// index from LeftIndex to RightIndex.
        /// </summary>
        private void DrawMacd(Graphics g)
        {
            // Returns unless zero lies strictly inside MinVal..MaxVal. With the symmetric range
            // from CalcMaxMinVal, this fails only when MaxVal is 0, for example when every DIF and
            // DEA in view rounds to 0.00.
            if (MinVal >= 0 || MaxVal <= 0) return;
            if (ModChart.MacdData == null || ModChart.MacdData.Data == null) return;
            // The bar layout is local to this method. Each of the cnt slots gets a gap of 20% of
            // right/cnt, and the bar fills the rest. For example, right=500 and cnt=50 give
            // totalsp=2 and itemw=(500-100)/50=8, so each slot is 10 px wide.
            int right = ClientRectangle.Width - ModChart.RightPadding;
            int cnt = (ModChart.RightIndex - ModChart.LeftIndex + 1);
            double totalsp = (float)right / cnt * 0.2;
            double itemw = (right - totalsp * cnt) / cnt;
            int left = ClientRectangle.Left;
            List<PointF> difList = new List<PointF>();
            List<PointF> deaList = new List<PointF>();
            //MACD MAX值与最小值都是距离零轴的距离 关键点 
            for (int i = ModChart.LeftIndex; i <= ModChart.RightIndex; i++)
            {
                MACD md = ModChart.MacdData.Data[i];
                // Height/2 is integer division, so an odd height of 101 gives 50. Then divide by
                // MaxVal to get pixels per unit. For example, MaxVal=2 and Dea=1 give deaY=25 px
                // above the axis.
                float deaY = ClientRectangle.Height / 2 / (MaxVal - 0) * md.Dea;
                float diffY = ClientRectangle.Height / 2 / (MaxVal - 0) * md.Diff;
                // Only the magnitude of the histogram value is kept. Whether the bar goes up or
                // down is decided further on by comparing Diff with Dea.
                float mfY = Math.Abs(ClientRectangle.Height / 2 / (MaxVal - 0) * md.Macd);

                // Clamp the line offsets to half the panel height so that DEA and DIF stay inside
                // the panel. The histogram height is clamped the same way just below.
                if(Math.Abs(deaY) > ClientRectangle.Height / 2)
                {
                    if (deaY > 0) deaY = ClientRectangle.Height / 2;
                    else deaY = 0 - ClientRectangle.Height / 2;
                }
                if (Math.Abs(diffY) > ClientRectangle.Height / 2)
                {
                    if (diffY > 0) diffY = ClientRectangle.Height / 2;
                    else diffY = 0 - ClientRectangle.Height / 2;
                }
                if (mfY > ClientRectangle.Height / 2) mfY = ClientRectangle.Height / 2;
                // Turn offsets into screen y. The axis sits at Top+Height/2, and positive values
                // go upward, hence the subtraction.
                float top1 = ClientRectangle.Top + ClientRectangle.Height / 2 - deaY;
                float top2 = ClientRectangle.Top + ClientRectangle.Height / 2 - diffY;
                // Centre of the candle slot, built from the chart's average width and spacing, the
                // same formula DrawMA and DrawBOLL use. For example, spacing 2, width 8 and the
                // fourth visible item give left+3*10+2+4 = left+36.
                float x = left + (i - ModChart.LeftIndex) * (ModChart.AvgChartWidth + ModChart.AvgChartSpacing) + ModChart.AvgChartSpacing + ModChart.AvgChartWidth / 2f;

                float y = 0;
                // Red bar, with its top mfY above the axis and its bottom at the axis. The int
                // cast truncates the top to a whole pixel.
                if (md.Diff > md.Dea) //减绿加红 红色“加”意味着上涨 绿色“减”意味着下跌
                {
                    y = (int)(ClientRectangle.Top + ClientRectangle.Height / 2 - mfY);
                    using (SolidBrush brush = new SolidBrush(Color.Red))
                    {
                        RectangleF r = new RectangleF((float)(left + (i - ModChart.LeftIndex) * (itemw + totalsp)), y, (float)itemw, mfY);
                        // Move the bar past its slot's gap, so the first bar starts at
                        // left+totalsp.
                        r.X += (float)totalsp;
                        g.FillRectangle(brush, r);
                    }
                }
                else
                {
                    // Green bar, which starts at the axis and extends mfY downward.
                    y = ClientRectangle.Top + ClientRectangle.Height / 2;
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(0, 200, 0)))
                    {
                        RectangleF r = new RectangleF((float)(left + (i - ModChart.LeftIndex) * (itemw + totalsp)), y, (float)itemw,mfY);
                        r.X += (float)totalsp;
                        g.FillRectangle(brush, r);
                    }
                }
                // Only centres inside the panel's horizontal bounds and y values inside its
                // vertical bounds become line points. Skipped points make the curve join the
                // remaining neighbours.
                if (x <= ClientRectangle.Right && x >= ClientRectangle.Left)
                {
        
                    if (top1 <= ClientRectangle.Bottom && top1 >= ClientRectangle.Top)
                    {
                        deaList.Add(new PointF(x, top1));
                    }
                    if (top2 <= ClientRectangle.Bottom && top2 >= ClientRectangle.Top)
                    {
                        difList.Add(new PointF(x, top2));
                    }
                }
            }
            // DEA is drawn in blue and DIF in orange, both as smooth curves through the Color
            // overload of DrawCurve.
            DrawCurve(g, ColorTranslator.FromHtml("#039BE5"), deaList);
            DrawCurve(g, ColorTranslator.FromHtml("#DD9537"), difList);
            
        }

        

        /// <summary>
        /// 绘制MA
        /// </summary>
        /// <param name="g">绘图面</param>
        private void DrawMA(Graphics g)
        {
            // Maps MinVal..MaxVal linearly onto the panel height with MinVal at the bottom. For
            // example, Height 200, MinVal 10 and MaxVal 20 give ratio 20, so Ma1=15 gives y1=100
            // and top1=Bottom-100.
            if (MaxVal <= MinVal) return;
            // Unlike DrawMacd, right here is an absolute coordinate (Right minus RightPadding).
            // Centres that fall in the padding strip are dropped.
            int right = ClientRectangle.Right - ModChart.RightPadding;
            int left = ClientRectangle.Left;
            if(malist1 == null) malist1 = new List<PointF>();
            else malist1.Clear();
            if(malist2 == null) malist2 = new List<PointF>();
            else malist2.Clear();
            if(malist3 == null) malist3 = new List<PointF>();
            else malist3.Clear();
            if (malist4 == null) malist4 = new List<PointF>();
            else malist4.Clear();
            if (malist5 == null) malist5 = new List<PointF>();
            else malist5.Clear();


            // Indexes MAData.Data directly by chart index, so it needs an entry for every index
            // from LeftIndex to RightIndex.
            for (int i = ModChart.LeftIndex; i <= ModChart.RightIndex; i++)
            {
                MA ma = ModChart.MAData.Data[i];
                float ratio = (float)ClientRectangle.Height / (float)(MaxVal - MinVal);
                float y1 = ratio * (ma.Ma1 - MinVal);
                float y2 = ratio * (ma.Ma2 - MinVal);
                float y3 = ratio * (ma.Ma3 - MinVal);
                float y4 = ratio * (ma.Ma4 - MinVal);
                float y5 = ratio * (ma.Ma5 - MinVal);

                float x = left + (i - ModChart.LeftIndex) * (ModChart.AvgChartWidth + ModChart.AvgChartSpacing) + ModChart.AvgChartSpacing + ModChart.AvgChartWidth / 2f;
                float top1 = ClientRectangle.Bottom - y1;
                float top2 = ClientRectangle.Bottom - y2;
                float top3 = ClientRectangle.Bottom - y3;
                float top4 = ClientRectangle.Bottom - y4;
                float top5 = ClientRectangle.Bottom - y5;
                // A point is added to a series only when its x is inside the plot and its y is
                // inside the panel. Values outside MinVal..MaxVal are skipped for that series
                // alone.
                if (x >= ClientRectangle.Left && x <= right)
                {
                    if (top1 <= ClientRectangle.Bottom && top1 >= ClientRectangle.Top)
                    {
                        malist1.Add(new PointF(x, top1));
                    }
                    if (top2 <= ClientRectangle.Bottom && top2 >= ClientRectangle.Top)
                    {
                        malist2.Add(new PointF(x, top2));
                    }
                    if (top3 <= ClientRectangle.Bottom && top3 >= ClientRectangle.Top)
                    {
                        malist3.Add(new PointF(x, top3));
                    }
                    if (top4 <= ClientRectangle.Bottom && top4 >= ClientRectangle.Top)
                    {
                        malist4.Add(new PointF(x, top4));
                    }
                    if (top5 <= ClientRectangle.Bottom && top5 >= ClientRectangle.Top)
                    {
                        malist5.Add(new PointF(x, top5));
                    }
                }

            }

            // Draws the first four MA series as smooth curves in fixed colours. A series with
            // fewer than two visible points draws nothing.
            DrawCurve(g, ColorTranslator.FromHtml("#DD9537"), malist1);
            DrawCurve(g, ColorTranslator.FromHtml("#039BE5"), malist2);
            DrawCurve(g, ColorTranslator.FromHtml("#E070C7"), malist3);
            DrawCurve(g, ColorTranslator.FromHtml("#9A83FF"), malist4);
        }

        /// <summary>
        /// Point buffers for the BOLL middle, upper and lower bands, reused and cleared on each
        /// call, like the MA buffers.
        /// </summary>
        private List<PointF> midlist;
        private List<PointF> upperlist;
        private List<PointF> lowerlist;
        /// <summary>
        /// Uses the same linear mapping and slot centres as DrawMA. The scale comes from whatever
        /// bounds the caller passed to CalcMaxMinVal, because that method has no BOLL case.
        /// </summary>
        private void DrawBOLL(Graphics g)
        {
            if (MaxVal <= MinVal) return;
            int right = ClientRectangle.Right - ModChart.RightPadding;
            if (midlist == null) midlist = new List<PointF>();
            else midlist.Clear();
            if (upperlist == null) upperlist = new List<PointF>();
            else upperlist.Clear();
            if (lowerlist == null) lowerlist = new List<PointF>();
            else lowerlist.Clear();
            for (int i = ModChart.LeftIndex; i <= ModChart.RightIndex; i++)
            {
                // Indices past the end of BOLLData.Data are skipped, so a shorter BOLL series just
                // ends early.
                if(i < ModChart.BOLLData.Data.Count)
                {
                BOLL boll = ModChart.BOLLData.Data[i];
                float ratio = (float)ClientRectangle.Height / (float)(MaxVal - MinVal);
                float y1 = ratio * (boll.Mid - MinVal);
                float y2 = ratio * (boll.Upper - MinVal);
                float y3 = ratio * (boll.Lower - MinVal);
                

                float x = ClientRectangle.Left + (i - ModChart.LeftIndex) * (ModChart.AvgChartWidth + ModChart.AvgChartSpacing) + ModChart.AvgChartSpacing + ModChart.AvgChartWidth / 2f;
                float top1 = ClientRectangle.Bottom - y1;
                float top2 = ClientRectangle.Bottom - y2;
                float top3 = ClientRectangle.Bottom - y3;
                if (x >= ClientRectangle.Left && x <= right)
                {
                    if (top1 <= ClientRectangle.Bottom && top1 >= ClientRectangle.Top)
                    {
                        midlist.Add(new PointF(x, top1));
                    }
                    if (top2 <= ClientRectangle.Bottom && top2 >= ClientRectangle.Top)
                    {
                        upperlist.Add(new PointF(x, top2));
                    }
                    if (top3 <= ClientRectangle.Bottom && top3 >= ClientRectangle.Top)
                    {
                        lowerlist.Add(new PointF(x, top3));
                    }
                    
                }
                }
            }
            DrawCurve(g, ColorTranslator.FromHtml("#9A83FF"), midlist);
            DrawCurve(g, ColorTranslator.FromHtml("#DBD23E"), upperlist);
            DrawCurve(g, ColorTranslator.FromHtml("#1CD7D7"), lowerlist);
        }

        /// <summary>
        /// Draws a smooth cardinal spline with the default tension through points that are already
        /// in screen coordinates. With zero or one point, nothing is drawn. The pen is disposed
        /// after each call.
        /// </summary>
        private void DrawCurve(Graphics graphics, Color color, List<PointF> list)
        {
            using (Pen p = new Pen(color))
            {
                if (list.Count > 1)
                {
                    graphics.DrawCurve(p, list.ToArray());
                }
            }
        }


        /// <summary>
        /// 颜色
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// 所属Tab页
        /// </summary>
        Tab CurrentTab => Chart.CurrentTab;
        private int unit;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="chart">所属折线图控件</param>
        /// <param name="type">技术指标类型</param>
        /// <param name="unit">单位间隔数量</param>
        public ModTechIndex(CandleSticksChart chart, TechType type, int unit = 1)
        {
            // Only the owning control is stored here. CurrentTab reads through Chart, while
            // ModChart stays null until a caller assigns it.
            Chart = chart;
            Type = type;
            this.unit = unit;
            Init();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // A new indicator starts visible, and Color defaults to orange.
            Visable = true;
            Color = Color.Orange;
        }
        /// <summary>
        /// 计算最大值与最小值
        /// </summary>
        /// <param name="maxVal"></param>
        /// <param name="minVal"></param>
        /// <returns></returns>
        public float CalcMaxMinVal(float maxVal = float.MinValue, float minVal = float.MaxValue)
        {
            // Starts from the bounds passed in. The defaults (float.MinValue and float.MaxValue)
            // mean an empty range, so the first scanned value sets both bounds, while explicit
            // arguments let a caller merge in a range that is already known. The result goes to
            // MaxVal and MinVal, and the return value is 0 on every path. If ModChart is null, the
            // bounds stay at the arguments.
            MaxVal = maxVal;
            MinVal = minVal;
            if (ModChart != null)
            {
                // Moves ModChart.RightIndex back to the last K point when it points past the data.
                // This changes state shared with the chart and with every later loop here.
                if(ModChart.KPts?.Data != null && ModChart.RightIndex>=ModChart.KPts.Data.Count) ModChart.RightIndex = ModChart.KPts.Data.Count - 1;
                // BOLL has no case, so for it MaxVal and MinVal stay at the arguments. With the
                // default arguments MaxVal <= MinVal, and DrawBOLL returns without drawing.
                switch (Type)
                {
                    case TechType.MA:
                        if (ModChart.MAData == null || ModChart.MAData.Data == null) return 0;
                        // Every case scans from max(0, LeftIndex) to RightIndex, so a negative
                        // LeftIndex is treated as 0.
                        for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                        {
                            MaxVal = Math.Max(MaxVal, ModChart.MAData.Data[i].Ma1);
                            MaxVal = Math.Max(MaxVal, ModChart.MAData.Data[i].Ma2);
                            MaxVal = Math.Max(MaxVal, ModChart.MAData.Data[i].Ma3);
                            MaxVal = Math.Max(MaxVal, ModChart.MAData.Data[i].Ma4);
                            MaxVal = Math.Max(MaxVal, ModChart.MAData.Data[i].Ma5);

                            MinVal = Math.Min(MinVal, ModChart.MAData.Data[i].Ma1);
                            MinVal = Math.Min(MinVal, ModChart.MAData.Data[i].Ma2);
                            MinVal = Math.Min(MinVal, ModChart.MAData.Data[i].Ma3);
                            MinVal = Math.Min(MinVal, ModChart.MAData.Data[i].Ma4);
                            MinVal = Math.Min(MinVal, ModChart.MAData.Data[i].Ma5);
                        }
                        break;
                    // In minute-share mode the maximum is taken over every minute point, not just
                    // the visible ones. For K lines it is taken over the visible range. In both
                    // modes MinVal becomes 0 only when there is data to scan.
                    case TechType.VOL:
                        if (ModChart.CurrentTab.Process == Tab.DataProcess.MinShare)
                        {
                            if (ModChart.MinPts != null && ModChart.MinPts.Data != null && ModChart.MinPts.Data.Count > 0)
                            {
                                MaxVal = ModChart.MinPts.Data.Max(p => p.Vol);
                                MinVal = 0;
                            }
                        }
                        else
                        {
                            if (ModChart.KPts != null && ModChart.KPts.Data != null && ModChart.KPts.Data.Count > 0)
                            {
                                for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                                {
                                    MaxVal = Math.Max(MaxVal, ModChart.KPts.Data[i].Vol);
                                    MinVal = 0;
                                }

                            }
                        }
                        // Leaves 10% headroom above the tallest bar. For example, a peak volume of
                        // 1000 gives MaxVal 1100, so that bar fills about 91% of the panel.
                        MaxVal *= 1.1f;
                        break;
                    case TechType.MACD:
                        if (ModChart.MacdData == null || ModChart.MacdData.Data == null) return 0;
                        for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                        {
                            MaxVal = Math.Max(MaxVal, ModChart.MacdData.Data[i].Dea);
                            MaxVal = Math.Max(MaxVal, ModChart.MacdData.Data[i].Diff);
                            MinVal = Math.Min(MinVal, ModChart.MacdData.Data[i].Dea);
                            MinVal = Math.Min(MinVal, ModChart.MacdData.Data[i].Diff);
                        }
                        // Rounds to two decimals, then makes the range symmetric around zero using
                        // the larger magnitude. For example, 0.834 and -1.268 become 0.83 and
                        // -1.27, and the range becomes -1.27..1.27. DrawMacd depends on this
                        // symmetry.
                        MaxVal = (float)Math.Round(MaxVal, 2);
                        MinVal = (float)Math.Round(MinVal, 2);
                        if (Math.Abs(MaxVal) > Math.Abs(MinVal))
                        {
                            MaxVal = Math.Abs(MaxVal);
                            MinVal = (float)(0 - MaxVal);
                        }
                        else
                        {
                            MaxVal = Math.Abs(MinVal);
                            MinVal = (float)(0 - MaxVal);
                        }
                        break;
                    case TechType.ARBR:
                        if (ModChart.ArbrData == null || ModChart.ArbrData.Data == null) return 0;
                        for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                        {
                            float ar = ModChart.ArbrData.Data[i].Ar;
                            // NaN and infinite AR or BR values are ignored, so they cannot spoil
                            // the scale. The same filter is used for KDJ and RSI.
                            if (!float.IsInfinity(ar) && !float.IsNaN(ar))
                            {
                                MaxVal = Math.Max(MaxVal, ar);
                                MinVal = Math.Min(MinVal, ar);
                            }
                            ar = ModChart.ArbrData.Data[i].Br;
                            if (!float.IsInfinity(ar) && !float.IsNaN(ar))
                            {
                                MaxVal = Math.Max(MaxVal, ar);
                                MinVal = Math.Min(MinVal, ar);
                            }
                        }
                        MaxVal = (float)Math.Round(MaxVal, 2);
                        MinVal = (float)Math.Round(MinVal, 2);
                        break;
                    case TechType.KDJ:
                        if (ModChart.KdjData == null || ModChart.KdjData.Data == null) return 0;
                        for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                        {
                            float j = ModChart.KdjData.Data[i].J;
                            if (!float.IsInfinity(j) && !float.IsNaN(j))
                            {
                                MaxVal = Math.Max(MaxVal, j);
                                MinVal = Math.Min(MinVal, j);
                            }
                            j = ModChart.KdjData.Data[i].K;
                            if (!float.IsInfinity(j) && !float.IsNaN(j))
                            {
                                MaxVal = Math.Max(MaxVal, j);
                                MinVal = Math.Min(MinVal, j);
                            }
                            j = ModChart.KdjData.Data[i].D;
                            if (!float.IsInfinity(j) && !float.IsNaN(j))
                            {
                                MaxVal = Math.Max(MaxVal, j);
                                MinVal = Math.Min(MinVal, j);
                            }
                        }
                        // Makes the range symmetric around 50 using the larger distance from it.
                        // For example, values from 5 to 112 give mv=max(62,45)=62 and a range of
                        // -12..112.
                        float mv = Math.Max(Math.Abs(50 - MaxVal), Math.Abs(50 - MinVal));
                        // Spreads below 50 are widened to 50, so the range always covers 0..100.
                        if (mv < 50) mv = 50;
                        MaxVal = 50 + mv;
                        MinVal = 50 - mv;
                        break;
                    // RSI keeps the raw minimum and maximum of its three series, with no rounding
                    // or padding.
                    case TechType.RSI:
                        if (ModChart.RsiData == null || ModChart.RsiData.Data == null) return 0;
                        for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                        {
                            float rs = ModChart.RsiData.Data[i].Rsi1;
                            if (!float.IsInfinity(rs) && !float.IsNaN(rs))
                            {
                                MaxVal = Math.Max(MaxVal, rs);
                                MinVal = Math.Min(MinVal, rs);
                            }
                            rs = ModChart.RsiData.Data[i].Rsi2;
                            if (!float.IsInfinity(rs) && !float.IsNaN(rs))
                            {
                                MaxVal = Math.Max(MaxVal, rs);
                                MinVal = Math.Min(MinVal, rs);
                            }
                            rs = ModChart.RsiData.Data[i].Rsi3;
                            if (!float.IsInfinity(rs) && !float.IsNaN(rs))
                            {
                                MaxVal = Math.Max(MaxVal, rs);
                                MinVal = Math.Min(MinVal, rs);
                            }
                        }
                        break;
                    case TechType.DMA:
                        if (ModChart.DmaData == null || ModChart.DmaData.Data == null) return 0;
                        for (int i = Math.Max(0, ModChart.LeftIndex); i <= ModChart.RightIndex; i++)
                        {
                            MaxVal = Math.Max(MaxVal, ModChart.DmaData.Data[i].DDD);
                            MaxVal = Math.Max(MaxVal, ModChart.DmaData.Data[i].AMA);
                            MinVal = Math.Min(MinVal, ModChart.DmaData.Data[i].DDD);
                            MinVal = Math.Min(MinVal, ModChart.DmaData.Data[i].AMA);
                        }
                        // Same rounding and symmetric-around-zero treatment as the MACD case,
                        // applied to DDD and AMA.
                        MaxVal = (float)Math.Round(MaxVal, 2);
                        MinVal = (float)Math.Round(MinVal, 2);
                        if (Math.Abs(MaxVal) > Math.Abs(MinVal))
                        {
                            MaxVal = Math.Abs(MaxVal);
                            MinVal = (float)(0 - MaxVal);
                        }
                        else
                        {
                            MaxVal = Math.Abs(MinVal);
                            MinVal = (float)(0 - MaxVal);
                        }
                        break;
                }
            }
            return 0;
        }
        /// <summary>
        /// Used by the MA, MACD and BOLL cases of Draw to call their private drawing methods.
        /// </summary>
        private delegate void DrawDelegate(Graphics g);
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g">绘图区域</param>
        /// <param name="rect">绘图矩形</param>
        public override void Draw(Graphics g, Rectangle rect)
        {
            // The rectangle is stored before the visibility and ModChart checks, so the helpers
            // always see the latest layout.
            ClientRectangle = rect;
            if (!Visable) return;
            if (ModChart == null) return;
            // These brushes and pens are used by the volume branches and are disposed when the
            // switch finishes.
            using (SolidBrush bsRed = new SolidBrush(Color.Red))
            using (SolidBrush bsGreen = new SolidBrush(Color.FromArgb(0, 200, 0)))
            using (Pen penRed = new Pen(Color.Red))
            using (Pen penGreen = new Pen(Color.FromArgb(0, 200, 0)))
            {
                switch (Type)
                {
                    case TechType.VOL:
                        if (ModChart.CurrentTab.Process == Tab.DataProcess.MinShare)
                        {
                            if (ModChart.MinPts == null || ModChart.MinPts.Data == null) return;
                            int mleft = ClientRectangle.Left;
                            ChartData<MinPt> dt = ModChart.MinPts;
                            // Slot count is dt.Count when positive, otherwise the number of stored
                            // points, plus one extra slot. For example, width 482 and 240 slots
                            // give len 241 and w=2, which takes the thin-line path below.
                            int len = dt.Count>0?dt.Count:dt.Data.Count;
                            len+=1;
                            float w = (float)ClientRectangle.Width/(float)len;
                            for (int i = 0; i < dt.Data.Count; i++)
                            {
                                MinPt e = dt.Data[i];
                                if (default(DateTime) == e.Time) continue;//时间为零则界面不绘制（当行情切换时，row为null或者未能交易的时间段）
                                // Bar height is (Vol-MinVal)/MaxVal of the panel height. With
                                // MinVal 0 from CalcMaxMinVal, Vol 500, MaxVal 1100 and Height 110
                                // give 50 px.
                                float r = (e.Vol - MinVal) / MaxVal * ClientRectangle.Height;
                                Brush b = bsRed;
                                Pen p = penRed;
                                // A point is green when its close is below the previous close, and
                                // the first point is compared with PreClosePrice. An unchanged or
                                // higher close stays red.
                                if( i==0 && e.Close<dt.PreClosePrice || i>0 && dt.Data[i].Close<dt.Data[i-1].Close) {
                                    b=bsGreen;
                                    p=penGreen;
                                }
                                // Slots wider than 2.8 px get a filled bar 64% of the slot wide.
                                // Narrower slots get a one-pixel vertical line.
                                if(w>2.8f){
                                    if(Chart.TimeShareType!=null) {
                                        // When Chart.TimeShareType is set, x is read from the main
                                        // chart's ptArr at index i+2 instead of being computed
                                        // from the slot. So ptArr must hold at least Data.Count+2
                                        // points.
                                        float x=Chart.cmptChartMajor.ModChartMajor.ptArr[i+2].X;
                                        g.FillRectangle(b,x,ClientRectangle.Bottom - r,w*0.64f,r);
                                    }
                                    else g.FillRectangle(b, mleft + ((i + 0.2f) / len * ClientRectangle.Width), ClientRectangle.Bottom - r, (float)w * 0.64f, (float)r);
                                }
                                else {
                                    if(Chart.TimeShareType!=null) {
                                        float x=Chart.cmptChartMajor.ModChartMajor.ptArr[i+2].X;
                                        g.DrawLine(p, x, ClientRectangle.Bottom - r, x, ClientRectangle.Bottom);
                                    }
                                    else g.DrawLine(p, mleft + (i + 0.4f) / len * ClientRectangle.Width,
                                                    ClientRectangle.Bottom - r,
                                                    mleft + (i + 0.4f) / len * ClientRectangle.Width, ClientRectangle.Bottom);
                                }
                            }
                        }
                        else
                        {
                            // The gap is 20% of CandleSpacing, and the remaining width after
                            // RightPadding is shared among CurrentChartCount bars. For example,
                            // width 600, padding 60, spacing 10 and 50 bars give itemSp 2 and
                            // item_w (600-60-100)/50 = 8.8.
                            if (ModChart.KPts == null || ModChart.KPts.Data == null) return;
                            float itemSp = ModChart.CandleSpacing * 0.2f;
                            float item_w = (ClientRectangle.Width - ModChart.RightPadding - itemSp * ModChart.CurrentChartCount) / ModChart.CurrentChartCount;
                            int mleft = ClientRectangle.Left;
                            for (int i = ModChart.LeftIndex; i <= ModChart.RightIndex; i++)
                            {
                                KPt e = ModChart.KPts.Data[i];
                                // Height is Vol/MaxVal of the panel, measured from the bottom. A
                                // bar is red when Close >= Open and green otherwise.
                                float h = e.Vol / MaxVal * ClientRectangle.Height;
                                RectangleF rect1 = new RectangleF(mleft + (i - ModChart.LeftIndex) * (item_w + itemSp) + itemSp, ClientRectangle.Bottom - h, item_w, h);
                                if (e.Close >= e.Open) g.FillRectangle(bsRed, rect1);
                                else g.FillRectangle(bsGreen, rect1);
                            }
                        }
                       
                        break;
                    case TechType.MA:
                        if(ModChart.MAData == null || ModChart.MAData.Data == null) return;
                        // MA and BOLL are skipped in minute-share mode. This check reads
                        // Chart.CurrentTab, while the VOL case reads ModChart.CurrentTab.
                        if(CurrentTab.Process == Tab.DataProcess.MinShare) return;
                        DrawDelegate drawMA = new DrawDelegate(DrawMA);
                        drawMA(g);
                        break;
                    case TechType.MACD:
                        if (ModChart.MacdData == null || ModChart.MacdData.Data == null) return;
                        DrawDelegate drawMacd = new DrawDelegate(DrawMacd);
                        drawMacd(g);
                        break;
                    case TechType.ARBR:
                        // The full series is passed in, and the Pen overload of DrawCurve picks
                        // the visible window from KPts.LIndex and KPts.RIndex, not from
                        // ModChart.LeftIndex and RightIndex.
                        if (ModChart.ArbrData == null || ModChart.ArbrData.Data == null) return;
                        //两条折线图
                        DrawCurve(g, Pens.Yellow, ModChart.ArbrData.Data.Select(s => s.Ar).ToList());
                        // BR is drawn in light sky blue over the same window and scale as AR.
                        DrawCurve(g, Pens.LightSkyBlue, ModChart.ArbrData.Data.Select(s => s.Br).ToList());
                        break;
                    case TechType.BOLL:
                        if (ModChart.BOLLData == null || ModChart.BOLLData.Data == null) return;
                        if (CurrentTab.Process == Tab.DataProcess.MinShare) return;
                        DrawDelegate drawBOLL = new DrawDelegate(DrawBOLL);
                        drawBOLL(g);
                        break;
                    case TechType.KDJ:
                        if (ModChart.KdjData == null || ModChart.KdjData.Data == null) return;
                        //三条折线图
                        DrawCurve(g, Pens.DeepSkyBlue, ModChart.KdjData.Data.Select(s => s.K).ToList());
                        // D and J share the K window and the symmetric-around-50 scale from
                        // CalcMaxMinVal.
                        DrawCurve(g, Pens.Orange, ModChart.KdjData.Data.Select(s => s.D).ToList());
                        DrawCurve(g, Pens.DarkViolet, ModChart.KdjData.Data.Select(s => s.J).ToList());
                        break;
                    case TechType.RSI:
                        if (ModChart.RsiData == null || ModChart.RsiData.Data == null) return;
                        //三条折线图
                        DrawCurve(g, Pens.Orange, ModChart.RsiData.Data.Select(s => s.Rsi1).ToList());
                        // RSI2 and RSI3 use the same raw minimum and maximum as RSI1.
                        DrawCurve(g, Pens.DeepSkyBlue, ModChart.RsiData.Data.Select(s => s.Rsi2).ToList());
                        DrawCurve(g, Pens.HotPink, ModChart.RsiData.Data.Select(s => s.Rsi3).ToList());
                        break;
                    case TechType.DMA:
                        if (ModChart.DmaData == null || ModChart.DmaData.Data == null) return;
                        // DDD and AMA are drawn against the symmetric-around-zero DMA scale.
                        DrawCurve(g, Pens.Orange, ModChart.DmaData.Data.Select(s => s.DDD).ToList());
                        DrawCurve(g, Pens.DeepSkyBlue, ModChart.DmaData.Data.Select(s => s.AMA).ToList());
                        break;

                }

            }
        }

        /// <summary>
        /// Draws nothing for an empty series or a scale that is NaN or empty. The plot width
        /// excludes RightPadding, and the index window comes from KPts, so ModChart.KPts must be
        /// set.
        /// </summary>
        private void DrawCurve(Graphics gp, Pen pen, IList<float> series)
        {
            if (series == null || series.Count == 0) return;
            if (MaxVal <= MinVal || float.IsNaN(MaxVal) || float.IsNaN(MinVal)) return;
            RectangleF rect = new RectangleF(ClientRectangle.X, ClientRectangle.Y,
                ClientRectangle.Width - ModChart.RightPadding, ClientRectangle.Height);
            DrawCurve(gp, pen, rect, MaxVal, MinVal, ModChart.KPts.LIndex, ModChart.KPts.RIndex, series);

        }
        /// <summary>
        /// Spaces the visible values evenly across rect, one slot each, with points at slot
        /// centres. For example, width 400 and indices 100..139 give 40 slots with w=10 and the
        /// first x at X+5. With max 100, min 0 and height 200, ratio is 2, so a value of 80 plots
        /// at Y+40.
        /// </summary>
        private void DrawCurve(Graphics gp, Pen pen, RectangleF rect, float max, float min, int showLeft, int showRight, IList<float> series)
        {
            if (series == null || series.Count == 0) return;
            // Clamps the window to the series bounds, so a series shorter than the K data stops at
            // its own last value.
            if (showRight >= series.Count) showRight = series.Count - 1;
            if (showLeft < 0) showLeft = 0;
            float w = rect.Width / (showRight - showLeft + 1);
            float x = rect.X + w / 2.0f;
            float ratio = rect.Height / (max - min);

            List<PointF> lstP = new List<PointF>();
            for (int i = showLeft; i <= showRight; i++)
            {
                float val = series[i];
                // NaN and infinite values are skipped, but x still advances, so the later points
                // keep their slots.
                if (!float.IsNaN(val) && !float.IsInfinity(val))
                {
                    lstP.Add(new PointF(x, rect.Y + (max - val) * ratio));
                }
                x += w;
            }
            // Tension 0 draws straight segments between the points, unlike the smooth curves of
            // the Color overload. With fewer than two points, nothing is drawn.
            if (lstP.Count > 1) gp.DrawCurve(pen, lstP.ToArray(), 0);
        }
    }
}
