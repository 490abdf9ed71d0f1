/*
 * Lays out one technical-indicator sub-panel: a 26-pixel title strip naming the indicator,
 * ModChartMinor's plot in the middle, and a Y axis on each side, with no X axis. The constructor
 * takes the title text from the TechType value. Draw paints, in order, the plot, the title
 * background and text, and then the axes.
 */
using GALMEZA.Control.Charts.CandleSticks.Model;
using System.Drawing;
using static GALMEZA.Control.Charts.CandleSticks.Model.ModTechIndex;

namespace GALMEZA.Control.Charts.CandleSticks.Component
{
    /// <summary>
    /// 技术图组件类（技术指标）
    /// </summary>
    class CmptChartMinor : ACmptChart
    {
        public ModChartMinor ModChartMinor { get; set; }
        TechType techType;
        /// <summary>
        /// The getter adds 20 to the model's height but the setter stores the value unchanged; e.g.
        /// setting 100 then reading gives 120.
        /// </summary>
        public int Height
        {
            get
            {
                return ModChartMinor.Height + 20;
            }
            set
            {
                ModChartMinor.Height = value;
            }
        }


        public CmptChartMinor(CandleSticksChart chart, ModChartMinor modChartMinor, TechType TechType)
        {
            Chart = chart;
            techType = TechType;

            modChartTitle = new ModChartTitle(Chart);
            modChartTitle.Title = Title = TechType.ToString();

            ModChartMinor = modChartMinor;

            modYAxisLeft = new ModYAxis(Chart, ModChartMinor, ModYAxis.Position.Left);
            modYAxisRight = new ModYAxis(Chart, ModChartMinor, ModYAxis.Position.Right);
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            ClientRectangle = rect;

            var top = ClientRectangle.Top;
            var left = ClientRectangle.Left;
            var right = ClientRectangle.Right;
            var bottom = ClientRectangle.Bottom;

            var rectTitle = new Rectangle(left, top, rect.Width, 26);
            // Without an X axis strip, only the 26 px title comes off the height.
            rect.Y += 26;
            rect.Height -= 26;

            rect.X += ModYAxis.YAXIS_WIDTH;
            rect.Width -= (2 * ModYAxis.YAXIS_WIDTH);
            ModChartMinor.Draw(g, rect);

            // The whole title strip is filled as a background before the title text is drawn on
            // it.
            g.FillRectangle(Chart.SpliteBrush, rectTitle);

            modChartTitle.Draw(g, rectTitle);


            // Top moves to the plot's top so the axes line up with the plot's rows.
            top += 26;

            modYAxisLeft.Draw(g, new Rectangle(left, top, ModYAxis.YAXIS_WIDTH, rect.Height));
            left += ModYAxis.YAXIS_WIDTH;

            modYAxisRight.Draw(g, new Rectangle(right - ModYAxis.YAXIS_WIDTH, top, ModYAxis.YAXIS_WIDTH, rect.Height));
            right -= ModYAxis.YAXIS_WIDTH;


        }
    }
}
