/*
 * Draws a line chart of one chosen measure from a list of ChartModel records, with a value grid,
 * sampled date labels along the bottom and a hover crosshair with a tooltip. Refresh is the entry
 * point: it stores the records, picks the measure and the row count, then calls SetYAxis to fix
 * the value range and SetXAxis to store up to seven label dates. Draw reads that state and writes
 * each record's X and Y pixel position back into the records. It then paints the grid, labels,
 * polyline and dots, and the InfomationBox tooltip when the mouse is inside the plot. SetPoint
 * records the mouse position and asks for a repaint. Refresh does not set ChartDataUnit, so
 * callers choose it separately before refreshing.
 */
using GALMEZA.UI.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
namespace GALMEZA.Control.Charts.LineChart
{
    /// <summary>
    /// 折线图
    /// </summary>
    public class ChartPanel : AModule
    {
        /// <summary>
        /// Single tooltip instance reused on every paint; Draw overwrites its BoxModel fields for
        /// the hovered point before drawing it.
        /// </summary>
        private InfomationBox _infoBox { get; set; }
        /// <summary>
        /// Records being plotted; Draw writes each record's X and Y back into these objects, so
        /// after a paint they carry pixel positions as well as data.
        /// </summary>
        public List<ChartModel> ListData { get; set; }
        /// <summary>
        /// 左边距
        /// </summary>
        public float DisLeft = 65;
        /// <summary>
        /// 上边距
        /// </summary>
        public float DisTop = 13;
        /// <summary>
        /// 右边距
        /// </summary>
        public float DisRight = 38;
        /// <summary>
        /// 下边距
        /// </summary>
        public float DisBottom = 40;
        /// <summary>
        /// X轴与文字的间距
        /// </summary>
        public float DisX = 10;
        public float DisY;
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color CrBorder;
        /// <summary>
        /// 横向线颜色
        /// </summary>
        public Color CrLineR;
        /// <summary>
        /// 纵向线颜色
        /// </summary>
        public Color CrLineC;
        /// <summary>
        /// 边上行文字颜色
        /// </summary>
        public Color CrFrR;
        /// <summary>
        /// 边上列文字颜色
        /// </summary>
        public Color CrFrC;
        /// <summary>
        /// 鼠标纵向虚线颜色
        /// </summary>
        public Color CrVLine;
        /// <summary>
        /// 鼠标横向虚线颜色
        /// </summary>
        public Color CrHLine;

        /// <summary>
        /// 横行数
        /// </summary>
        public int CountR;
        /// <summary>
        /// 边上行文字字体
        /// </summary>
        public Font FontFrR;
        /// <summary>
        /// 边上列文字字体
        /// </summary>
        public Font FontFrC;
        /// <summary>
        /// X轴坐标集合
        /// </summary>
        private List<DateTime> _lstXAxis;
        /// <summary>
        /// Y轴坐标集合
        /// </summary>
        private List<decimal> _lstYAxis;
        /// <summary>
        /// Value range of the plot area, set by SetYAxis; Draw maps _maxY to the top edge and _minY
        /// to the bottom edge.
        /// </summary>
        private decimal _maxY;
        private decimal _minY;
        /// <summary>
        /// Y轴上的文字
        /// </summary>
        private decimal _yAxisValue;
        /// <summary>
        /// Y轴文字与边框的间距
        /// </summary>
        public int DisXValue = 8;
        /// <summary>
        /// Last mouse position in panel coordinates; (-1,-1) lies outside any plot area, so no
        /// crosshair is drawn until SetPoint supplies a point inside it.
        /// </summary>
        private PointF _mouseP = new PointF(-1, -1);
        /// <summary>
        /// 点半径
        /// </summary>
        public float Radii = 1.5f;
        /// <summary>
        /// 点的颜色
        /// </summary>
        public Brush BrEllipse = new SolidBrush(Color.Red);

        /// <summary>
        /// ChartDataType picks the field the tooltip shows; ChartDataUnit picks the axis range rule
        /// in SetYAxis and the label format in YAxisValue.
        /// </summary>
        public DateType ChartDateType = DateType.WEEK;
        public DataType ChartDataType = DataType.NPL;
        public DataUnit ChartDataUnit = DataUnit.NORMAL;

        /// <summary>
        /// Resets every style field to the same defaults as the field initializers and starts with
        /// an empty ListData, so Draw paints only background and border until Refresh supplies
        /// records.
        /// </summary>
        public ChartPanel(System.Windows.Forms.Control control)
            : base(control)
        {
            BackColor = Color.FromArgb(241, 241, 241);
            CrBorder = Color.FromArgb(153, 153, 153);
            _mouseP = new PointF(-1, -1);
            Radii = 1.5f;
            DisLeft = 65;
            DisTop = 13;
            DisRight = 38;
            DisBottom = 40;
            DisX = 10;
            CrLineR = Color.FromArgb(212, 212, 212);
            CrLineC = Color.FromArgb(221, 221, 221);
            CrFrR = Color.FromArgb(85, 85, 85);
            CrFrC = Color.FromArgb(85, 85, 85);
            CrVLine = Color.FromArgb(51, 51, 51);
            CrHLine = Color.FromArgb(51, 51, 51);
            BrEllipse = new SolidBrush(Color.Red);
            FontFrR = new Font("微软雅黑", 12.00f, FontStyle.Regular, GraphicsUnit.Pixel);
            FontFrC = new Font("微软雅黑", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            CountR = (int)7;
            DisXValue = 8;
            ListData = new List<ChartModel>();
            ChartDataType = DataType.NPL;
            ChartDateType = DateType.WEEK;
            ChartDataUnit = DataUnit.NORMAL;

            _infoBox = new InfomationBox();
            List<PointF> _polyline = new List<PointF>();
        }

        /// <summary>
        /// Stores the list by reference; Draw looks up each date in ListData, so every date given
        /// must match some record's CurDate.
        /// </summary>
        public void SetXAxis(List<DateTime> x_list)
        {
            _lstXAxis = x_list;
        }

        public List<DateTime> GetXAxis()
        {
            return _lstXAxis;
        }

        public void SetYAxis(List<decimal> y_list)
        {
            _lstYAxis = y_list;
            // Min and Max throw on an empty list; Refresh only calls this when there are records.
            decimal MinV = (decimal)_lstYAxis.Min();
            decimal MaxV = (decimal)_lstYAxis.Max();
            // Example with CountR 7 and values 100..800: the step is 100, giving a range of
            // 50..850 for NORMAL or 0..850 for INT.
            decimal step_value = (MaxV - MinV) / CountR;
            // NORMAL and POSITIVE pad half a step on both sides, RADTIO is fixed at 0..1, INT and
            // TENTHOUNSAND pad only the top and start at 0; any other unit leaves the previous
            // range.
            switch (ChartDataUnit)
            {
                case DataUnit.NORMAL:
                case DataUnit.POSITIVE:
                    // When all values are equal the step is 0 and _maxY equals _minY; Draw then
                    // places every point at mid-height.
                    _maxY = (decimal)MaxV + (decimal)step_value / (decimal)2;
                    _minY = (decimal)MinV - (decimal)step_value / (decimal)2;
                    break;
                case DataUnit.RADTIO:
                    _maxY = 1;
                    _minY = 0;
                    break;
                case DataUnit.INT:
                case DataUnit.TENTHOUNSAND:
                    _maxY = (decimal)MaxV + (decimal)step_value / (decimal)2;
                    _minY = 0;
                    break;


                default:
                    break;
            }
        }

        void SetModel(ChartModel cm)
        {
            ListData.Add(cm);
        }

        /// <summary>
        /// 刷新折线图
        /// </summary>
        /// <param name="date_type">日期类型</param>
        /// <param name="data_type">数据类型</param>
        /// <param name="lstcm">数据值列表</param>
        public void Refresh(DateType date_type, DataType data_type, List<ChartModel> lstcm)
        {
            ChartDateType =  date_type ;
            ChartDataType =  data_type ;
            // Clears the old list before replacing the reference, unless the caller passes the
            // same list it was given last time.
            if (!ReferenceEquals(ListData, lstcm))
            {
                ListData.Clear();
            }
            // From here ListData is the caller's list itself, so later changes the caller makes to
            // it show up in the next Draw.
            ListData = lstcm;
            List<decimal> lstY = new List<decimal>();
            List<decimal> lstX = new List<decimal>();
            // Picks the plotted field and the number of grid rows: 4 for the win ratio, 7 for the
            // others. A DataType outside these four leaves lstY empty.
            switch (data_type)
            {
                case DataType.NPL:
                    CountR = 7;
                    lstY = ListData.Select(a => a.NPL).ToList();
                    break;
                case DataType.PROFIT:
                    CountR = 4;
                    lstY = ListData.Select(a => a.ProfitRatio).ToList();
                    break;
                case DataType.DELIVERCOUNT:
                    CountR = 7;
                    lstY = ListData.Select(a => a.DeliverCount).ToList();
                    break;
                case DataType.TRADEVOL:
                    CountR = 7;
                    lstY = ListData.Select(a => a.TradeVolumn).ToList();
                    break;
            }

            var lst = ListData.Select(a => a.CurDate).ToList();
            // With no records the axis range keeps its previous values; Draw returns before using
            // it.
            if (lst.Count > 0)
            {
                SetYAxis(lstY);
            }

            // Picks at most seven label dates with a stride of count/7, rounded up when the
            // remainder exceeds 3. Examples: 30 records give stride 4 (indices 0,4,...,24); 12
            // give stride 2 (0,2,...,10, six labels); 5 give stride 1 (all five).
            int StepX = 7;
            List<DateTime> lstd = new List<DateTime>();
            int stepDate = lstY.Count / StepX;
            if (stepDate <= 0)
            {
                stepDate = 1;
            }
            else
            {
                stepDate = lstY.Count % StepX > StepX / 2 ? (int)(stepDate + 1) : (int)stepDate;
            }

            for (int i = 0; i < StepX; i++)
            {
                // Stops once the stride runs past the data, so fewer than seven labels can result.
                if (i * stepDate >= lst.Count)
                {
                    break;
                }
                lstd.Add(lst[i * stepDate]);
            }
            SetXAxis(lstd);
        }

        /// <summary>
        /// Formats _yAxisValue for the left axis according to ChartDataUnit.
        /// </summary>
        private string YAxisValue
        {
            get
            {
                switch (ChartDataUnit)
                {
                    case DataUnit.RADTIO:
                        // Truncates to a whole percent: 0.756 gives 75%.
                        string DRatio = Math.Truncate((_yAxisValue * 100)).ToString() + "%";
                        return DRatio;
                    case DataUnit.POSITIVE:
                    case DataUnit.INT:
                        return _yAxisValue.ToString("N0");
                    case DataUnit.NORMAL:
                    case DataUnit.TENTHOUNSAND:
                        // Shown in units of ten thousand with 万: whole numbers from 100000 up
                        // (250000 gives 25万), two decimals below that (8500 gives 0.85万).
                        if (_yAxisValue >= 100000M)
                        {
                            return (_yAxisValue / 10000M).ToString("N0") + "万";
                        }
                        else
                        {
                            return (_yAxisValue / 10000M).ToString("N2") + "万";
                        }


                    default:
                        return _yAxisValue.ToString();



                }

            }
        }

        #region 绘画方法

        /// <summary>
        /// Depends on Refresh having run, because it reads _lstXAxis, _lstYAxis, _maxY and _minY;
        /// the hover lookup relies on the X and Y values it writes into each record.
        /// </summary>
        public override void Draw(Graphics g, Rectangle rect)
        {
            using (SolidBrush SB = new SolidBrush(BackColor))
            {
                g.FillRectangle(SB, rect);
            }

            // The plot area is rect inset by the four margins. The inner edges Left, Top, Right
            // and Bottom sit one pixel inside the border so that grid lines and points do not
            // overdraw it.
            float left = rect.Left + DisLeft;
            float top = rect.Y + DisTop;
            float wMid = rect.Width - DisLeft - DisRight;
            float hMid = rect.Height - DisTop - DisBottom;

            float Left = left + 1;
            float Top = top + 1;
            float Right = left + wMid - 1;
            float Bottom = top + hMid - 1;

            using (Pen pBorder = new Pen(CrBorder, 1))
            {
                g.DrawRectangle(pBorder, left, top, wMid, hMid);
            }

            //列每个刻度
            float heightR = (Bottom - Top) / CountR;

            //纵坐标每个刻度差
            float StepY = ((float)(_maxY - _minY) * heightR) / hMid;

            //纵坐标的偏移量
            float curR = Top;
            //横坐标偏移量
            float curC = Left;

            using (Pen pLineR = new Pen(CrLineR, 1))
            using (Pen pLineC = new Pen(CrLineC, 1))
            using (SolidBrush frR = new SolidBrush(CrFrR))
            using (SolidBrush frC = new SolidBrush(CrFrC))
            {
                Pen _penLine = new Pen(Color.FromArgb(34, 162, 250));
                List<PointF> lstp = new List<PointF>();

                // No records: stop after background and border, because everything below assumes
                // at least one record.
                if (ListData.Count <= 0) { return; }
                //左侧Y轴文本
                _yAxisValue = _maxY;
                // A single non-ratio record gets one label, _maxY, centered vertically, matching
                // the single dot drawn at mid-height further down.
                if (ListData.Count == 1 && ChartDataUnit != DataUnit.RADTIO)
                {
                    SizeF StrByCountT = g.MeasureString(YAxisValue, FontFrR);

                    g.DrawString(YAxisValue, FontFrR, frR, new PointF(Left - DisXValue - StrByCountT.Width, curR + hMid / 2 - StrByCountT.Height / 2));
                }
                else
                {
                    // Steps down one row height per label, subtracting StepY, the value span of
                    // one row. With hMid 200 and CountR 7, heightR is 198/7, about 28.3 px, so 8
                    // labels are drawn from _maxY downward.
                    while (curR <= Top + hMid)
                    {
                        SizeF StrByCountT = g.MeasureString(YAxisValue, FontFrR);
                        // For ratios, a value under 0.01 is reset to 0 before drawing, so the
                        // label prints as 0% rather than a leftover from repeated subtraction.
                        if (ChartDataUnit == DataUnit.RADTIO && _yAxisValue < 0.01M)
                        {
                            _yAxisValue = 0;
                        }
                        g.DrawString(YAxisValue, FontFrR, frR, new PointF(Left - DisXValue - StrByCountT.Width, curR - StrByCountT.Height / 2));
                        curR += heightR;
                        _yAxisValue = _yAxisValue - (decimal)StepY;
                    }
                }

                //纵向网格线
                float lineC = Left + curC;
                // Vertical lines are spaced by curC, which equals Left itself; with rect.Left 0
                // and DisLeft 65 they fall at x 132, 198, 264 and onward while below Right.
                while (lineC < Right)
                {
                    g.DrawLine(pLineC, new PointF(lineC, Top), new PointF(lineC, Bottom));
                    lineC += curC;
                }

                //横向网格线
                float lineR = Top + heightR;
                // One line at each row boundary strictly inside the plot; the border already
                // covers the top and bottom.
                while (lineR < Bottom)
                {
                    g.DrawLine(pLineR, new PointF(Left, lineR), new PointF(Right, lineR));

                    lineR += heightR;
                }

                //first计算横坐标偏移量

                int indexX = 0;
                var countData = ListData.Count > 0 ? ListData.Count : 1;
                // Points are spaced evenly at wMid/count starting at Left, so the last point stops
                // one step short of the right edge. For example, 7 records over wMid 700 land at
                // Left, Left+100, ..., Left+600.
                float ScaleStep = wMid / countData;



                float StopC = Left;
                foreach (var item in ListData)
                {
                    // Writes the pixel X into the record; the date labels and the hover hit-test
                    // below read it back through PF.
                    ListData[indexX].X = StopC;
                    StopC += ScaleStep;
                    indexX++;
                }

                foreach (var valTxtX in _lstXAxis)
                {
                    string DateString = valTxtX.ToString("MM月dd日");
                    SizeF StrByCountC = g.MeasureString(DateString, FontFrC);
                    // Centers each date under the record with that date. Find returns null for a
                    // date that is not in ListData, so _lstXAxis must come from the same data, as
                    // Refresh builds it.
                    var curData = ListData.Find(a => a.CurDate == valTxtX);
                    g.DrawString(DateString, FontFrC, frC, new PointF(curData.PF.X - StrByCountC.Width / 2, Bottom + DisX));
                }

                #region 算折线图的Y
                // Pixels are mapped by counting one-pixel steps down from _maxY until the value is
                // reached; a zero range places every point at mid-height instead.
                decimal step = (_maxY - _minY) / (decimal)hMid;
                // Example: a range of 50..850 with hMid 200 gives 4 per pixel; a value of 450
                // stops at yCount 100 (850 - 400 = 450), so Y = Top + 99.
                int index = 0;
                if (step > 0)
                {
                    // _lstYAxis is matched to ListData by position, which holds when both come
                    // from the same Refresh call; each value costs one loop step per pixel below
                    // the top.
                    foreach (var item in _lstYAxis)
                    {
                        int yCount = 1;
                        while (_maxY - yCount * step > item)
                        {
                            yCount += 1;
                        }
                        ListData[index].Y = Top - 1 + (float)yCount;
                        index += 1;
                    }
                }
                else
                {
                    foreach (var item in ListData)
                    {
                        item.Y = Top + hMid / 2;
                    }
                }
                #endregion


                var FPointList = ListData.Select(a => a.PF).ToArray(); ;   //  你要绘制的折线上的点按顺序放在这个数组里面
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                // DrawLines needs at least two points, so a single record is shown only as a dot.
                if (FPointList.Count() > 1)
                {
                    g.DrawLines(_penLine, FPointList);
                }
                // Single non-ratio record: the dot sits at the left edge and is vertically
                // centered. curR is still Top here because the label loop did not run.
                if (ListData.Count == 1 && ChartDataUnit != DataUnit.RADTIO)
                {
                    g.FillEllipse(BrEllipse, new RectangleF(Left - Radii, curR + hMid / 2 - Radii, Radii * 2, Radii * 2));
                }
                else
                if (ListData.Count == 1 && ChartDataUnit == DataUnit.RADTIO)
                {
                    // Single ratio record: the dot uses its computed Y, since the ratio axis has
                    // the fixed range 0..1.
                    g.FillEllipse(BrEllipse, new RectangleF(Left - Radii, ListData[0].Y - Radii, Radii * 2, Radii * 2));
                }
                else
                {
                    foreach (var item in ListData)
                    {
                        g.FillEllipse(BrEllipse, new RectangleF(item.X - Radii, item.Y - Radii, Radii * 2, Radii * 2));
                    }
                }
                #region 数字统计表格

                // Crosshair and tooltip appear only when the mouse is strictly inside the inner
                // plot edges; a point outside, such as the initial (-1,-1), hides both.
                if (Left < _mouseP.X && Right > _mouseP.X && Top < _mouseP.Y && Bottom > _mouseP.Y)
                {
                    Pen pen_H = new Pen(CrHLine);
                    Pen pen_V = new Pen(CrVLine);
                    pen_H.DashStyle = pen_V.DashStyle = DashStyle.Custom;
                    // The dash pattern alternates dash and gap lengths: 3 on, 4 off, 8 on, 4 off.
                    pen_V.DashPattern = pen_H.DashPattern = new float[] { 3, 4, 8, 4 };
                    //横坐标
                    g.DrawLine(pen_H, Left, _mouseP.Y, Right, _mouseP.Y);
                    //纵坐标
                    g.DrawLine(pen_V, _mouseP.X, Top, _mouseP.X, Bottom);

                    // Finds the first record whose truncated X lies within Radii of the truncated
                    // mouse X. With Radii 1.5 that is a window of about three pixels, so the
                    // tooltip shows only when the cursor is over a point's column.
                    int index_boder = ListData.Select(a => a.PF.X).ToList().FindIndex(a => (int)a - Radii <= (int)_mouseP.X && (int)a + Radii >= (int)_mouseP.X);
                    if (index_boder >= 0)
                    {
                        float midX = Left + wMid / 2;
                        float midY = Top + hMid / 2;
                        // The 170-wide tooltip opens 10 px right of the cursor in the left half of
                        // the plot and 10 px left of it in the right half; vertically it is
                        // centered on the plot.
                        float left2 = _mouseP.X <= midX ? _mouseP.X + 10 : _mouseP.X - 170 - 10;
                        _infoBox.BoxModel.CurDate = ListData[index_boder].CurDate;
                        _infoBox.BoxModel.ValUnit = InfoBoxModel.ShowType.NORMAL;
                        // Title, value and format follow the plotted measure: the ratio as a
                        // percent, counts and volume as whole numbers, NPL with two decimals.
                        switch (ChartDataType)
                        {
                            case DataType.NPL:
                                _infoBox.BoxModel.BoxValue = ListData[index_boder].NPL;
                                _infoBox.BoxModel.TitleStr = "净盈亏";
                                _infoBox.BoxModel.ValUnit = InfoBoxModel.ShowType.NORMAL;
                                break;
                            case DataType.PROFIT:
                                _infoBox.BoxModel.BoxValue = ListData[index_boder].ProfitRatio;
                                _infoBox.BoxModel.TitleStr = "交易胜率";
                                _infoBox.BoxModel.ValUnit = InfoBoxModel.ShowType.RADTIO;

                                break;
                            case DataType.DELIVERCOUNT:
                                _infoBox.BoxModel.BoxValue = ListData[index_boder].DeliverCount;
                                _infoBox.BoxModel.TitleStr = "交易笔数";
                                _infoBox.BoxModel.ValUnit = InfoBoxModel.ShowType.POSITIVEINT;
                                break;
                            case DataType.TRADEVOL:
                                _infoBox.BoxModel.BoxValue = ListData[index_boder].TradeVolumn;
                                _infoBox.BoxModel.TitleStr = "交易总额";
                                _infoBox.BoxModel.ValUnit = InfoBoxModel.ShowType.POSITIVEINT;
                                break;
                        }
                        _infoBox.Draw(g, Rectangle.Round(new RectangleF(left2, midY - 30, 170, 60)));
                    }
                }
                #endregion
            }
        }

        #region 鼠标
        /// <summary>
        /// 设置移动点
        /// </summary>
        /// <param name="p">鼠标位置</param>
        public void SetPoint(PointF p)
        {
            // Draw uses this position to decide whether to show the crosshair, so each update
            // triggers a repaint.
            _mouseP = p;
            Invalidate();
        }
        #endregion

        #endregion

        #region 枚举
        /// <summary>
        /// Each value is the number of days in its period; Refresh stores the chosen one in
        /// ChartDateType.
        /// </summary>
        public enum DateType
        {
            /// <summary>
            /// 近一周
            /// </summary>
            WEEK = 7,
            /// <summary>
            /// 近两周
            /// </summary>
            TWOWEEK = 14,
            /// <summary>
            /// 近一个月
            /// </summary>
            MONTH = 30,
            /// <summary>
            /// 近三个月
            /// </summary>
            ONEHALFMONTH = 90,
            /// <summary>
            /// 近一年
            /// </summary>
            YEAR = 365
        }

        /// <summary>
        /// Selects which ChartModel field Refresh plots and which one the tooltip shows.
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// 净盈亏
            /// </summary>
            NPL = 0,
            /// <summary>
            /// 交易胜率
            /// </summary>
            PROFIT = 1,
            /// <summary>
            /// 交易笔数
            /// </summary>
            DELIVERCOUNT = 2,
            /// <summary>
            /// 交易总额
            /// </summary>
            TRADEVOL = 3
        }

        /// <summary>
        /// Controls both the y-axis range rule in SetYAxis and the label format in YAxisValue.
        /// </summary>
        public enum DataUnit
        {
            NORMAL = 0,
            /// <summary>
            /// %
            /// </summary>
            RADTIO = 1,
            POSITIVE = 2,

            INT = 3,
            /// <summary>
            /// 万
            /// </summary>
            TENTHOUNSAND = 4
        }
        #endregion

    }
}
