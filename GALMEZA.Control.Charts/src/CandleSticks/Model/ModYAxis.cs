/*
 * Draws the price labels of one Y axis for an AModChart, plus a highlighted value box at the mouse
 * height. The paired chart supplies the value range, the first offset and the step. Draw walks
 * label positions from MinVal + FirstSpacing upward in HSpacing steps and maps each to a y inside
 * ClientRectangle. On a minute tab with the major chart, labels are coloured against the previous
 * close from the chart's minute-share data, and the right-hand axis shows percent change instead
 * of price.
 */
using GALMEZA.StockLibrary;
using System;
using System.Drawing;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 坐标标签刻度线
    /// </summary>
    class ModYAxis : AModule
    {
        /// <summary>
        /// Pixel width of one axis column. ModTimeAxis subtracts it from both sides of its strip.
        /// </summary>
        public static int YAXIS_WIDTH = 55;

        public enum Position
        {
            Left,
            Right
        }

        public enum UnitType
        {
            FloatUnit,
            PercentUnit
        }

        public float MaxVal { get { return this.modChart.MaxVal; } }
        public float MinVal { get { return this.modChart.MinVal; } }
        public float HSpacing { get { return this.modChart.HSpacing; } }
        public float FirstSpacing { get { return this.modChart.FirstHSpacing; } }
        public Point MouseMovePoint { get { return this.modChart.MouseMovePoint; } }

        public float SelectedYPrice { get { return this.modChart.SelectedYAxisVal; } }
        public float PreClosePrice { get { return this.Chart.ChartDataManager.MinuteShare.PreClosePrice; } }

        private ModYAxis.Position position;
        private AModChart modChart;
        private Font font;
        private StringFormat stringFormat;
        public ModYAxis(CandleSticksChart chart, AModChart modChart, Position position)
        {
            this.Chart = chart;
            this.modChart = modChart;
            this.position = position;
            this.Init();
        }
        private void Init()
        {
            this.font = FontCommon.ChartTextFont;
            // Left axes right-align their text toward the chart, and right axes left-align it.
            switch (position)
            {
                case Position.Left:
                    stringFormat = StringFormats.MiddleRight;
                    break;
                case Position.Right:
                    stringFormat = StringFormats.MiddleLeft;
                    break;
            }
        }


        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;
            using (SolidBrush borderBrush = new SolidBrush(this.Chart.ForeColor))
            {
                using (SolidBrush redBrush = new SolidBrush(GALMEZA.UI.Core.Style.ColorRedZhang))
                {
                    using (SolidBrush greenBrush = new SolidBrush(GALMEZA.UI.Core.Style.ColorGreenDie))
                    {
                        SolidBrush brush = borderBrush;
                        // A zero step would never end the loop, so nothing is drawn until HSpacing
                        // is positive. A range len of zero or less also draws nothing.
                        if (this.HSpacing > 0)
                        {
                            float len = this.MaxVal - this.MinVal;
                            float leftx = ClientRectangle.Left;
                            float top = ClientRectangle.Top;
                            float textHeight = g.MeasureString("0.00%", this.font).Height;
                            for (float hSpace = FirstSpacing; hSpace < len; hSpace += HSpacing)
                            {
                                float price = MinVal + hSpace;
                                String drawStr = string.Empty;
                                // Example: 1.5E9 shows as 15亿, 250000 as 25万, 12345 as 12345 and
                                // 9.5 as 9.500. Values from 1E8 up to 1E9 stay in 万, so 5E8 shows
                                // as 50000万.
                                if (price >= 10.0E8)
                                    drawStr = $"{price / 1.0E8F:G5}亿";
                                else if (price >= 100000)
                                    drawStr = $"{price / 10000F:G5}万";
                                else if (price >= 10000)
                                    drawStr = $"{price:F0}";
                                else
                                    drawStr = $"{price:F3}";
                                switch (Chart.CurrentTab.Type)
                                {


                                    case Tab.ChartDataType.Minute:
                                        if (modChart is ModChartMajor)
                                        {
                                            // Prices within 0.001 of the previous close use the
                                            // neutral brush, higher ones red and lower ones green.
                                            // The brush starts as the neutral one, so other tabs
                                            // and charts keep it.
                                            if (MinVal + hSpace - PreClosePrice > 0.001) brush = redBrush;
                                            else if (MinVal + hSpace - PreClosePrice < -0.001) brush = greenBrush;
                                            else brush = borderBrush;
                                            // A previous close of 0 is replaced by 1 in the
                                            // percent formula. The right axis shows only the
                                            // magnitude, for example price 9.8 against 10 gives
                                            // 2.000%, while the colour carries the sign.
                                            float per;
                                            if (PreClosePrice == 0)
                                                per = (float)(MinVal + hSpace - 1) / 1 * 100;
                                            else
                                                per = (float)(MinVal + hSpace - PreClosePrice) / PreClosePrice * 100;
                                            if (ModYAxis.Position.Right == position)
                                                drawStr = string.Format("{0:F3}%", Math.Abs(per));
                                        }
                                        break;

                                }
                                // Maps the offset to a y from the top. For example, MinVal 10,
                                // MaxVal 20, height 200 and hSpace 2.5 put price 12.5 at top +
                                // 150, then lift it by 0.4 of the text height. Labels not wholly
                                // inside the rect are skipped.
                                float vs = top + (len - hSpace) / len * ClientRectangle.Height - textHeight * 0.4F;
                                RectangleF rectValue = new RectangleF(leftx, vs, this.ClientRectangle.Width, textHeight);
                                if (rectValue.Top < ClientRectangle.Top ||
                                    rectValue.Bottom > ClientRectangle.Bottom) continue;
                                g.DrawString(drawStr, this.font, brush, rectValue, stringFormat);
                            }
                            //--绘制选中Y轴价格
                            if (MouseMovePoint != null && MouseMovePoint != default(Point)
                                && MouseMovePoint.Y >= ClientRectangle.Top && MouseMovePoint.Y <= ClientRectangle.Bottom)
                            {
                                // A MouseMovePoint of (0,0) counts as no hover. Otherwise the box
                                // sits at the mouse y whenever that y is within this axis.
                                RectangleF rct = new RectangleF(ClientRectangle.Left, MouseMovePoint.Y - textHeight / 3 - 2, this.ClientRectangle.Width - 1, textHeight + 2);
                                using (SolidBrush backBrush = new SolidBrush(ColorTranslator.FromHtml("#444D70")))
                                {
                                    g.FillRectangle(backBrush, rct);
                                }
                                string selStr = string.Empty;
                                // The hover value uses the same thresholds but rounds the scaled 亿
                                // and 万 values to whole numbers, so 123456 shows as 12万.
                                if (this.SelectedYPrice >= 10.0E8)
                                    selStr = string.Format("{0:G5}亿", (this.SelectedYPrice / 1.0E8F).ToString("F0"));
                                else if (this.SelectedYPrice >= 100000)
                                    selStr = string.Format("{0:G5}万", (this.SelectedYPrice / 10000F).ToString("F0"));
                                else if (this.SelectedYPrice >= 10000)
                                    selStr = this.SelectedYPrice.ToString("F0");
                                else
                                    selStr = this.SelectedYPrice.ToString("F3");

                                if (Chart.CurrentTab.Type == Tab.ChartDataType.Minute && Position.Right == position)
                                {
                                    float per;
                                    if (modChart is ModChartMajor)
                                    {
                                        // On the right axis of the minute major chart, the hover
                                        // shows signed percent change against the previous close,
                                        // with a + prefix unless the value is below -0.005.
                                        per = (float)(this.SelectedYPrice - PreClosePrice) / PreClosePrice * 100;
                                        selStr = string.Format("{0}{1:F3}%", per < -0.005 ? "" : "+", per);
                                    }
                                }
                                g.DrawString(selStr, this.font, Brushes.White, rct, stringFormat);
                            }
                        }
                    }
                }
            }
            return;
        }


    }
}
