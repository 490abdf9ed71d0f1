/*
 * Draws the time axis: a separator line and an orange time label at each x in the major chart's
 * VGrid, then a highlighted box with the time of the point selected in the major chart. The grid
 * positions, the selected x and the selected point all come from ModChartMajor. The data type and
 * period come from the chart's CurrentTab. This class only formats and paints them.
 */
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Linq;
using UI.Style.Common;


namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// K线图表 X轴
    /// </summary>
    internal class ModXAxis : AModule
    {
        /// <summary>
        /// Maps each grid x to times. Draw labels each line with element 0 and, when TimeShareType
        /// is null, compares its month with element 1.
        /// </summary>
        public Dictionary<float, DateTime[]> VGrid
        {
            get { return this.modChartMajor.VGrid; }
        }

        /// <summary>
        /// x of the selection. Draw shows the selected time only when this is above 0.
        /// </summary>
        public float SelectedXAxisPos
        {
            get { return this.modChartMajor.SelectedXAxisPos; }
        }

        /// <summary>
        /// Minute tabs read the selected minute point and K-line tabs the selected K point. Any
        /// other type yields default(DateTime), which Draw treats as no selection.
        /// </summary>
        public DateTime SelectedPtTime
        {
            get
            {
                DateTime time = new DateTime();
                switch (this.CurrentTab.Type)
                {
                    case Tab.ChartDataType.Minute:
                        time = this.modChartMajor.SelectedMinPt.Time;
                        break;
                    case Tab.ChartDataType.Kline:
                        time = this.modChartMajor.SelectedKPt.Time;
                        break;

                }
                return time;
            }

        }

        public Tab CurrentTab
        {
            get { return this.Chart.CurrentTab; }
        }

        private ModChartMajor modChartMajor;
        private Font font;
        private Color bgColor;
        public ModXAxis(CandleSticksChart chart, ModChartMajor modChartMajor)
        {
            this.Chart = chart;
            this.modChartMajor = modChartMajor;
            this.Init();
        }

        private void Init()
        {
            font = FontCommon.TextFont;
            this.bgColor = System.Drawing.ColorTranslator.FromHtml("#444D70");
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            if (this.CurrentTab.Type == Tab.ChartDataType.Minute)
            {
                RectangleF rctSplitBottom = new RectangleF(
                    0, this.ClientRectangle.Top, this.ClientRectangle.Right, this.ClientRectangle.Height);
            }

            Pen spliterPen = this.Chart.PenSpliter;
            // With TimeShareType set, every label is HH:mm. Otherwise, a label whose two times
            // fall in different months shows yy/MM and the rest show HH:mm.
            if (this.Chart.TimeShareType != null)
            {
                foreach (var item in VGrid)
                {
                    g.DrawLine(spliterPen,
                        item.Key, this.ClientRectangle.Top,
                        item.Key, this.ClientRectangle.Bottom);
                    //绘制文本
                    RectangleF textRct = new RectangleF(item.Key, this.ClientRectangle.Top, this.ClientRectangle.Right - item.Key, this.ClientRectangle.Height);
                    string  drawStr = string.Empty;
                    // The label box runs from the grid line to the right edge with MiddleLeft
                    // alignment, so each label starts just right of its line.
                    drawStr = item.Value[0].ToString("HH:mm");
                    g.DrawString(drawStr, this.font, Brushes.Orange,
                    textRct, StringFormats.MiddleLeft);
                }
            }
            else
            {
                foreach (var item in VGrid)
                {
                    g.DrawLine(spliterPen,
                        item.Key, this.ClientRectangle.Top,
                        item.Key, this.ClientRectangle.Bottom);
                    //绘制文本
                    RectangleF textRct = new RectangleF(item.Key, this.ClientRectangle.Top, this.ClientRectangle.Right - item.Key, this.ClientRectangle.Height);
                    string  drawStr = string.Empty;
                    if (item.Value[0].Month != item.Value[1].Month)
                    {
                        drawStr = item.Value[0].ToString("yy/MM");
                    }
                    else
                    {
                        drawStr = item.Value[0].ToString("HH:mm");
                    }
                    g.DrawString(drawStr, this.font, Brushes.Orange,
                    textRct, StringFormats.MiddleLeft);
                }
            }
            if (this.SelectedXAxisPos > 0)
            {
                DateTime time = this.SelectedPtTime;
                // A default time means nothing is selected, so no box is drawn.
                if (time != default(DateTime))
                {
                    string timeStr = string.Empty;
                    SizeF sizeText;
                    RectangleF rctShow;

                    // Day and longer periods show the date plus the weekday character picked
                    // below. Minute K-lines show month, day and time, the single-day share shows
                    // time only, and the multi-day share shows month, day and time. A Process the
                    // switch does not list leaves timeStr empty.
                    switch (this.CurrentTab.Process)
                    {
                        case Tab.DataProcess.DayK: //日
                        case Tab.DataProcess.WeekK: //周
                        case Tab.DataProcess.MonthK: //月
                        case Tab.DataProcess.SeasonK: //季
                        case Tab.DataProcess.YearK: //年
                            string week = string.Empty;
                            switch (this.SelectedPtTime.DayOfWeek)
                            {
                                case DayOfWeek.Monday: week = "一";
                                    break;
                                case DayOfWeek.Tuesday: week = "二";
                                    break;
                                case DayOfWeek.Wednesday: week = "三";
                                    break;
                                case DayOfWeek.Thursday: week = "四";
                                    break;
                                case DayOfWeek.Friday: week = "五";
                                    break;
                                case DayOfWeek.Saturday: week = "六";
                                    break;
                                case DayOfWeek.Sunday: week = "日";
                                    break;
                            }

                            timeStr = string.Format("{0}/{1}",
                                this.SelectedPtTime.ToString("yyyy/MM/dd"),
                                week);
                            break;

                        case Tab.DataProcess.MinK1:
                        case Tab.DataProcess.MinK3:
                        case Tab.DataProcess.MinK5:
                        case Tab.DataProcess.MinK15:
                        case Tab.DataProcess.MinK30:
                        case Tab.DataProcess.MinK60:
                            timeStr = this.SelectedPtTime.ToString("MM/dd HH:mm");
                            break;
                        case Tab.DataProcess.MinShare:
                            timeStr = this.SelectedPtTime.ToString("HH:mm");
                            break;
                        case Tab.DataProcess.MultiMinShare:
                            timeStr = this.SelectedPtTime.ToString("MM/dd HH:mm");
                            break;
                    }

                    sizeText = g.MeasureString(timeStr, this.font);
                    // The 18 px box is centred vertically and centred horizontally on the
                    // selection, then clamped to the axis. For example, Right 800, text 60 wide
                    // and x 790 give a box starting at 740.
                    rctShow = new RectangleF(Math.Min(Math.Max(this.ClientRectangle.Left, this.SelectedXAxisPos - sizeText.Width / 2), this.ClientRectangle.Right - sizeText.Width),
                        this.ClientRectangle.Top + (this.ClientRectangle.Height - 18) / 2,
                        sizeText.Width, 18);
                    using (SolidBrush bgBrush = new SolidBrush(this.bgColor))
                    {
                        g.FillRectangle(bgBrush, rctShow);
                    }
                    g.DrawString(timeStr, this.font, Brushes.White, rctShow, StringFormats.MiddleCenter);

                }
            }
        }

    }
}
