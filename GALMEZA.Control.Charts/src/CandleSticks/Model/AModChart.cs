/*
 * Abstract base for a candlestick-chart pane. It keeps the visible window as KPts.LIndex/RIndex
 * and pans or zooms that window from mouse drag and wheel events on the parent CandleSticksChart.
 * It rebuilds indicator series whenever the chart raises DataChange. The cursor and selection
 * properties store nothing locally; they read and write the parent chart, so every pane on one
 * chart shares one cursor and selection. Each window move ends with a full chart invalidate, while
 * RefreshDataSource repaints through CmptInvalidate. Subclasses supply GetChartInfo, DrawGrid and
 * Draw, and can use CalcHSpacing to pick rounded grid steps.
 */
using GALMEZA.Control.Charts.CandleSticks.Component;
using GALMEZA.StockLibrary;
using GALMEZA.UI.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    internal abstract class AModChart : AModule
    {
        #region property
        /// <summary>
        /// 单个k 线占据的空间 包括间隔
        /// </summary>
        public float CandleSpacing { get; set; }

        /// <summary>
        /// K线图
        /// </summary>
        public ACmptChart Cmpt { get; set; }

        /// <summary>
        /// K线数据
        /// </summary>
        public virtual ChartData<KPt> KPts { get; set; }

        /// <summary>
        /// 分时数据
        /// </summary>
        public virtual ChartData<MinPt> MinPts { get; set; }

        /// <summary>
        /// 指标集合
        /// </summary>
        public TechCollection TechCols { get; set; }

        /// <summary>
        /// MACD数据
        /// </summary>
        public virtual ChartData<MACD> MacdData { get;  set; }

        /// <summary>
        /// MA数据
        /// </summary>
        public virtual ChartData<MA> MAData { get; set; }

        /// <summary>
        /// ARBR数据
        /// </summary>
        public virtual ChartData<ARBR> ArbrData { get; set; }

        /// <summary>
        /// BOLL 数据
        /// </summary>
        public virtual ChartData<BOLL> BOLLData { get; set; }

        /// <summary>
        /// KDJ 数据
        /// </summary>
        public virtual ChartData<KDJ> KdjData { get; set; }

        /// <summary>
        /// RSI 数据
        /// </summary>
        public virtual ChartData<RSI> RsiData { get; set; }

        /// <summary>
        /// DMA 数据
        /// </summary>
        public virtual ChartData<DMA> DmaData { get; set; }

        #region  从右侧空里 2023年8月31日

        /// <summary>
        ///距离右侧空间
        /// </summary>
        public int RightPadding { get; private set; }


        /// <summary>
        /// 最大值
        /// </summary>
        public float MaxVal { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public float MinVal { get; set; }

        /// <summary>
        /// 起始显示的k线
        /// </summary>
        public int LeftIndex { get; set; }

        /// <summary>
        /// 终止显示的k线
        /// </summary>
        public int RightIndex { get; set; }

        /// <summary>
        /// 下部距离边界的垂直距离
        /// </summary>
        public int FirstVSpacing { get; set; }

        /// <summary>
        /// 左侧距离边界水平距离
        /// </summary>
        public float FirstHSpacing { get; set; }


        /// <summary>
        /// Grid垂直间距
        /// </summary>
        public int VSpacing { get; set; }

        /// <summary>
        /// Grid 水平间距
        /// </summary>
        public float HSpacing { get; set; }

        #endregion

        #region 鼠标 相关数据
        #region 添加十字线功能 2023年8月31日
        /// <summary>
        /// 鼠标在邮件位置
        /// </summary>
        public Point MouseMovePoint
        {
            get
            {
                // Pure pass-through to the parent chart: a value set through one pane is what
                // every other pane on the same chart reads back.
                return Chart.MouseMovePoint;
            }
            set
            {
                Chart.MouseMovePoint = value;
            }
        }



        /// <summary>
        /// 选中的Y轴值，结合最大和最小的值来计算
        /// </summary>
        public float SelectedYAxisVal
        {
            get
            {
                return Chart.SelectedYAxisVal;
            }
            set
            {
                Chart.SelectedYAxisVal = value;
            }
        }


        /// <summary>
        /// 选中的X轴值，
        /// </summary>
        public float SelectedXAxisPos
        {
            get
            {
                return Chart.SelectedXAxisPos;
            }
            set
            {
                Chart.SelectedXAxisPos = value;
            }
        }


        /// <summary>
        /// 选中的K线
        /// </summary>
        public KPt SelectedKPt
        {
            get
            {
                return Chart.SelectedKPt;
            }
            set
            {
                Chart.SelectedKPt = value;
            }
        }
        /// <summary>
        /// 鼠标选择的指标集
        /// </summary>
        public List<IndexInfo> CurrentIndexInfo
        {
            get
            {
                return Chart.CurrentIndexInfo;
            }
            set
            {
                Chart.CurrentIndexInfo = value;
            }
        }
        #endregion
        /// <summary>
        /// 选中的点
        /// </summary>
        public MinPt SelectedMinPt
        {
            get
            {
                return Chart.SelectedMinPt;
            }
            set
            {
                Chart.SelectedMinPt = value;
            }
        }

        /// <summary>
        /// 选中数组的Index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return Chart.SelectedIndex;
            }
            set
            {
                Chart.SelectedIndex = value;
            }
        }
        #endregion


        /// <summary>
        /// B:K线向右边位移">"  F:向左边位移"<", Y:到最右边">>" ，H到最左边"<<",向上 ">" 向下"<"
        /// </summary>
        protected bool isRight = false;

        /// <summary>
        /// 按下鼠标时的 X
        /// </summary>
        protected float downPtX;
        #endregion

        #region 添加十字线功能 2023年8月31日

        /// <summary>
        /// 绘制十字线  折线图的时候会遮挡折线
        /// </summary>
        internal bool IsShowCrossFigure = true;

        /// <summary>
        /// 通常情况下，分时每分钟有数据，BOLL沪深京三市ZDT时都不一定
        /// </summary>
        protected long timeCount = 0;

        #region  改色
        /// <summary>
        /// Tab选择以后，设置指标的状态
        /// </summary>
        public Tab CurrentTab
        {
            // Read-only from this pane; the value always comes from the parent chart.
            get
            {
                return Chart.CurrentTab;
            }
        }
        #endregion
        #endregion

        #region  从右侧空里 2023年8月31日
        /// <summary>
        /// Y轴水平网格的间距 通过计算选中的窗口边界的点的值 获得
        /// </summary>
        public float AvgChartSpacing { get; set; }


        /// <summary>
        /// 平均间隔 通过计算选中的窗口宽度 / 窗口期数 得到
        /// </summary>
        public float AvgChartWidth { get; set; }

        /// <summary>
        ///网格
        /// </summary>
        protected Pen gridPen;

        /// <summary>
        /// 最小水平间距
        /// </summary>
        protected int MinHSpacing;

        /// <summary>
        /// 最小垂直间距
        /// </summary>
        protected int MinVSpacing;

        /// <summary>
        /// 文字字体
        /// </summary>
        protected Font font;

        #region 添加十字线功能 2023年8月31日

        /// <summary>
        /// 当前区域能容纳的最大交易日数
        /// </summary>
        public int CurrentChartCount { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isMinChart"></param>
        public AModChart(CandleSticksChart chart, bool isMinChart)
        {
            // Chart must be assigned before the subscriptions below, because every handler and
            // Invalidate call goes through it.
            this.Chart = chart;

            //订阅事件 创建数据完成
            this.Chart.DataChange += Chart_DataChange;

            // Minute-share panes subscribe only to DataChange, so they cannot be dragged or
            // zoomed. Several panes subscribe to the same Chart events, so each mouse handler
            // first checks that the point lies inside its own ClientRectangle.
            if (!isMinChart)
            {     
                //订阅事件 鼠标按下
                this.Chart.MouseDown += Chart_MouseDown;
                //订阅事件 鼠标滚动
                this.Chart.MouseWheel += Chart_MouseWheel;

                this.Chart.MouseMove += Chart_MouseMove;
            }


            this.font = FontCommon.TextFont;

            // RightPadding is the gap kept free at the right edge; the wheel handler subtracts it
            // from the width when it locates the cursor and when it counts candles to the right of
            // it.
            this.RightPadding = 10;
            this.MinHSpacing = 27;
            this.MinVSpacing = 92;
            gridPen = Pens.LightGray;
            #region 添加十字线功能 2023年8月31日
            IsShowCrossFigure = true;
            #endregion

        }

        #region method

        /// <summary>
        /// 获取图表信息
        /// </summary>
        protected abstract void GetChartInfo();

        /// <summary>
        /// 绘制网格
        /// </summary>
        /// <param name="g"></param>
        protected abstract void DrawGrid(Graphics g);

        #region 移动方法

        /// <summary>
        /// 左右移动移动 按住鼠标滚轮
        /// </summary>
        /// <param name="left"></param>
        public void ToLeft(int left)
        {
            // Moves the window so it starts at left while keeping its width. RIndex shifts by left
            // − LIndex and is capped at Count−1, and only then is LIndex set to left, floored at
            // 0. RIndex goes first because it needs the old LIndex. Example: LIndex 10, RIndex 50,
            // left 5 → RIndex 45, LIndex 5.
            if (KPts != null && KPts.Data != null)
            {
                //向左移动的时候 rightIndex<Count-1  因为实际K线数据个数 Count 从1开始
                KPts.RIndex = Math.Min(KPts.Data.Count - 1, KPts.RIndex - (KPts.LIndex - left));
                KPts.LIndex = Math.Max(0, left);
                isRight = false;
                // Invalidate with no rectangle repaints the whole chart, so every pane redraws
                // with the new window.
                Chart.Invalidate();
            }
        }


        #region  复杂模式

        /// <summary>
        /// 滚动处理
        /// </summary>
        /// <param name="unit">>0 向右边移动 <0向做边移动</param>
        public void MoveUnit(int unit)
        {
            if (KPts != null && KPts.Data != null)
            {
                // unit is clamped so that RIndex+unit stays ≤ Count−1 and LIndex+unit stays ≥ 0.
                // Both ends then shift by the same amount, so the number of visible candles does
                // not change. Example: Count 100, LIndex 10, RIndex 95, unit 8 → min(8, 4) = 4 →
                // LIndex 14, RIndex 99.
                unit = Math.Min(unit, KPts.Data.Count - 1 - KPts.RIndex);

                // The floor is applied after the cap, so when both limits bind, the result never
                // moves LIndex below 0.
                unit = Math.Max(unit, 0 - KPts.LIndex);
                KPts.LIndex += unit;
                KPts.RIndex += unit;
                isRight = false;
                Chart.Invalidate();
            }
        }

        /// <summary>
        /// 左右、右左移动
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void MoveUnit(int left, int right)
        {
            if (KPts != null && KPts.Data != null)
            {
                //如果不超过最大
                right = Math.Min(right, KPts.Data.Count - 1 - KPts.RIndex);
                // The ends move independently here, so this resizes the window. RIndex is moved
                // first so that the clamp on left below sees the new RIndex. right is only capped
                // above, at Count−1.
                KPts.RIndex += right;

                //如果不小于零
                left = Math.Max(left, 0 - KPts.LIndex);
                //如果左侧往左移动会大于右侧
                left = Math.Min(left, KPts.RIndex - KPts.LIndex);
                // left ends up between −LIndex and RIndex−LIndex, so LIndex stays within [0,
                // RIndex] and at least one candle remains visible.
                KPts.LIndex += left;

                isRight = false;
                Chart.Invalidate();
            }
        }

        /// <summary>
        /// 左边滚动处理
        /// </summary>
        /// <param name="left"></param>
        public void LeftMove(int left)
        {
            if (KPts != null && KPts.Data != null)
            {
                //不能超过0和右侧
                KPts.LIndex = Math.Max(0, left);
                // Sets LIndex absolutely, not by offset, and keeps it within [0, RIndex]; RIndex
                // is left untouched.
                KPts.LIndex = Math.Min(KPts.LIndex, KPts.RIndex);
                isRight = false;
                Chart.Invalidate();
            }
        }

        /// <summary>
        /// 右侧滚动处理
        /// </summary>
        /// <param name="right"></param>
        public void RightMove(int right)
        {
            if (KPts != null && KPts.Data != null)
            {
                //不能小于左侧
                KPts.RIndex = Math.Min(right, KPts.Data.Count - 1);
                // Sets RIndex absolutely, capped at Count−1 and then raised to at least LIndex;
                // LIndex is left untouched.
                KPts.RIndex = Math.Max(KPts.LIndex, KPts.RIndex);
                isRight = false;
                Chart.Invalidate();
            }
        }
        #endregion

        #endregion

        #region chart dataChange event
        private void Chart_DataChange(object sender, EventArgs e)
        {
            // Every DataChange on the parent chart recomputes the indicator series and repaints.
            RefreshDataSource();
        }
        #endregion

        #region mouse event handle

        #region 测试实现十字 和滚动取消 2023年7月4日
        /// <summary>
        /// 将滑动取消，鼠标移动时展示信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.ClientRectangle.Contains(e.Location))
            {
                // Chart.Capture is true while a mouse button held on the chart keeps capture, so
                // this branch is a drag. The window moves opposite to the pointer, which means
                // dragging right reveals earlier candles.
                if (Chart.Capture)
                {
                    //左右移动K线
                    if (downPtX > 0)
                    {
                        // The cast truncates toward zero, so a move shorter than one CandleSpacing
                        // gives 0 and nothing shifts yet. Example: CandleSpacing 8, downPtX 100,
                        // e.X 125 → unit 3, MoveUnit(−3), and downPtX becomes 124, keeping the
                        // 1-pixel remainder for the next event.
                        int unit = (int)((e.X - downPtX) / CandleSpacing);
                        MoveUnit(-unit);
                        downPtX += unit * CandleSpacing;
                    }
                }
                else
                {
                    // Once capture ends, −1 fails the > 0 test, so dragging stays off until
                    // MouseDown inside this pane records a new start.
                    downPtX = -1;

                }
            }
        }

        #endregion

        private void Chart_MouseDown(object sender, MouseEventArgs e)
        {
            if (ClientRectangle.Contains(e.Location))
            {
                // Start X of a drag; a press outside this pane leaves downPtX as it was.
                downPtX = e.X;
            }
        }
        /// <summary>
        /// 放大缩小 2023年8月31日
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_MouseWheel(object sender, MouseEventArgs e)
        {
            // Wheel zoom anchored at the cursor: a forward notch (Delta > 0) narrows the window
            // and a backward notch widens it. Each end moves in proportion to its distance from
            // the cursor, so the candles near the cursor stay roughly in place.
            if (this.ClientRectangle.Contains(e.Location) && this.KPts != null)
            {
                // SelectedXAxisPos is the cursor X held by the parent chart; a value of 0 or less
                // skips zooming.
                if (this.SelectedXAxisPos > 0)
                {
                    // count is taken from this pane's LeftIndex/RightIndex properties, while the
                    // move below changes KPts.LIndex/RIndex.
                    int count = this.RightIndex - this.LeftIndex + 1;
                    // radio is the cursor's fraction across the plot width, excluding
                    // RightPadding: 0 at the left edge, near 1 at the last candle.
                    float radio = (this.SelectedXAxisPos - this.ClientRectangle.Left) / (this.ClientRectangle.Width - this.RightPadding);
                    //先右侧收缩 后左侧收缩
                    int unit = e.Delta > 0 ? 1 : -1;
                    // About 20% of the visible candles change per notch, split by radio. Example:
                    // count 100, radio 0.75, Delta > 0 → right = round(15) = 15, left = round(−5)
                    // = −5.
                    int right = (int)Math.Round(0.2 * unit * radio * count);
                    int left = (int)Math.Round(0.2 * -unit * (1 - radio) * count);

                    // Both values round to 0 only for small windows, roughly under 5 candles,
                    // because Math.Round sends halves to the even neighbour. In that case a fixed
                    // step is used instead.
                    if (right == 0 && left == 0)
                    {

                        if (e.Delta > 0)
                        {
                            // Zooming in: left becomes minus the number of whole candles between
                            // the cursor and the right padding, and right = count + left. Example:
                            // LIndex 10, RIndex 13, count 4, one candle right of the cursor →
                            // MoveUnit(3, −1) gives RIndex 12, and LIndex is clamped to 12,
                            // leaving just that candle.
                            left = -(int)((this.ClientRectangle.Right - this.RightPadding - this.SelectedXAxisPos) / CandleSpacing);
                            right = count + left;
                        }
                        else
                        {
                            // Zooming out: MoveUnit(−1, 1) widens the window by one candle at each
                            // end, within the data bounds.
                            right = -1;
                            left = 1;
                        }

                    }
                    // The value named right goes to MoveUnit's first parameter, so it moves
                    // LIndex, and left moves RIndex. With count 100 and radio 0.75, LIndex rises
                    // by 15 and RIndex falls by 5, leaving 80 candles. A backward notch gives −15
                    // and +5, growing the window to 120 within the data bounds.
                    this.MoveUnit(right, left);
                }
            }
        }
        #endregion

        #region method

        #region 设置刷新画布的范围

        /// <summary>
        /// 
        /// </summary>
        public void CmptInvalidate()
        {
            // Repaints only the attached component's area when there is one, otherwise the whole
            // chart.
            if (Cmpt != null)
            {
                Cmpt.Invalidate();
            }
            else
            {
                Chart.Invalidate();
            }
        }

        /// <summary>
        /// 根据数据画布局出指标
        /// </summary>
        public void RefreshDataSource()
        {
            // Series are computed from the full KPts.Data, not just the visible window, using
            // fixed parameters chosen by TechCols.Name. A name with no case, such as VOL, computes
            // nothing. The repaint at the end runs even when the data or TechCols is null.
            if (KPts != null && KPts.Data != null && TechCols != null)
            {
                switch (TechCols.Name)
                {
                    case "MACD":
                        {
                            MACDParms mACDParms = new MACDParms()
                            {
                                LongN = 26,
                                ShortN = 12,
                                M = 9
                            };
                            // Each branch replaces only its own series property; series belonging
                            // to other names keep whatever they held before.
                            MacdData = new ChartData<MACD>(IndexData.GetMACD(KPts.Data, mACDParms));
                        }
                        break;
                    // BOLL, MABOLL and MA share one branch, which fills both MAData and BOLLData.
                    case "BOLL":
                    case "MABOLL":
                    case "MA":   //日K1
                        {
                            MAParms mAParms = new MAParms()
                            {
                                Ma1 = 5,
                                Ma2 = 10,
                                Ma3 = 20,
                                Ma4 = 60,
                                Ma5 = 120
                            };
                            MAData = new ChartData<MA>(IndexData.GetMA(KPts.Data, mAParms));

                            BOLLParms bOLLParms = new BOLLParms()
                            {
                                N = 20,
                                P = 2
                            };
                            BOLLData = new ChartData<BOLL>(IndexData.GetBOLL(KPts.Data, bOLLParms));

                        } 
                               break;

                    case "ARBR":
                        {
                            ARBRParms arbrParms = new ARBRParms()
                            {
                                M1 = 26,
                                M2 = 70,
                                M3 = 150
                            };

                            ArbrData = new ChartData<ARBR>(IndexData.GetARBR(KPts.Data, arbrParms));
                        }
                        break;
                    case "KDJ":
                        {
                            KDJParms arbrParms = new KDJParms()
                            {
                                N = 9,
                                M1 = 3,
                                M2 = 3
                            };
                            KdjData = new ChartData<KDJ>(IndexData.GetKDJ(KPts.Data, arbrParms));
                        }
                        break;
                    case "RSI":
                        {
                            RSIParms rsiParms = new RSIParms()
                            {
                                N1 = 6,
                                N2 = 12,
                                N3 = 24
                            };
                            RsiData = new ChartData<RSI>(IndexData.GetRSI(KPts.Data, rsiParms));
                        }
                        break;
                    case "DMA":
                        {
                            DMAParms dmaParms = new DMAParms()
                            {
                                M1 = 10,
                                M2 = 50,
                                M3 = 10
                            };
                            DmaData = new ChartData<DMA>(IndexData.GetDMA(KPts.Data, dmaParms));
                        }
                        break;
                }
            }

            // Runs on every call, including when the guard above skipped all computation.
            CmptInvalidate();
        }

        /// <summary>
        /// 计算每个Grid的大小
        /// </summary>
        /// <param name="val">差值</param>
        /// <param name="count">行或者列的个数</param>
        /// <param name="minVal">最小精度</param>
        /// <returns></returns>
        protected float CalcHSpacing(float val, int count, float minVal = 0.01f)
        {
            // Picks a rounded grid step. The raw step val/count is rounded to two significant
            // digits, and to one digit instead when that is within 20% of the raw step. Example:
            // val 7.3, count 4 → gap 1.825 → 1.8 and 2, |2−1.8| = 0.2 < 0.365 → 2. Example: val
            // 5.6, count 4 → 1.4 and 1, difference 0.4 ≥ 0.28 → 1.4.
            float result = 0f;
            // A zero range or zero count returns 0 before any division.
            if (val * count == 0)
            {
                return 0;
            }
            else
            {
                float gap = val / count;
                // The round trip through ToString("G2")/float.Parse does the significant-digit
                // rounding; both use the current culture, so the decimal separator matches.
                result = float.Parse(gap.ToString("G2"));
                float ret = float.Parse(gap.ToString("G1"));
                if (Math.Abs(ret - result) < gap * 0.2)
                {
                    result = ret;
                }
                // Floored at 0.001, so a tiny or non-positive gap never yields a step of zero or
                // less.
                return Math.Max(0.001f, result);
            }

        }
        #endregion

        #endregion

        #endregion
    }
}
