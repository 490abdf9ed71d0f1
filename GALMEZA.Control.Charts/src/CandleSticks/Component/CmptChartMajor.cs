/*
 * Lays out and paints the main price panel: a 26-pixel title strip at the top, a 26-pixel X axis
 * strip at the bottom, a Y axis column on each side, and the ModChartMajor plot in the middle. The
 * constructor builds the title, both Y axes and the X axis over the same chart and model. Draw
 * then hands each of them a sub-rectangle cut from the rectangle it receives.
 */
using GALMEZA.Control.Charts.CandleSticks.Model;
using System.Drawing;

namespace GALMEZA.Control.Charts.CandleSticks.Component
{
    /// <summary>
    /// 主图组件类（K线、分时）
    /// </summary>
    class CmptChartMajor : ACmptChart
    {
        public ModChartMajor ModChartMajor { get; set; }
        
        /// <summary>
        /// X轴坐标模型
        /// </summary>
        ModXAxis modXAxis;
        /// <summary>
        /// 当前主图类型（K线、分时）
        /// </summary>
        public Model.Tab CurrentTab { get { return Chart.CurrentTab; } }

        public CmptChartMajor(CandleSticksChart chart, ModChartMajor modChartMajor, string title)
        {
            Chart = chart;
            ModChartMajor = modChartMajor;

            modChartTitle = new ModChartTitle(Chart);
            modChartTitle.Title = Title = title.ToString();

            modYAxisLeft = new ModYAxis(Chart, ModChartMajor, ModYAxis.Position.Left);
            modYAxisRight = new ModYAxis(Chart, ModChartMajor, ModYAxis.Position.Right);

            modXAxis = new ModXAxis(Chart, ModChartMajor);
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            // Title is copied into the title model on every paint, so a change to Title after
            // construction still shows.
            modChartTitle.Title = Title;
            ClientRectangle = rect;

            var top = ClientRectangle.Top;
            var left = ClientRectangle.Left;
            var right = ClientRectangle.Right;
            var bottom = ClientRectangle.Bottom;

            var rectTitle = new Rectangle(left, top, ClientRectangle.Width, 26);
            // The plot starts 30 px down (the 26 px title plus the 4 px separator bar) and loses
            // 56 px of height (those 30 plus the 26 px X axis strip); e.g. a 400 px tall panel
            // gives a 344 px plot starting at y+30.
            rect.Y += 30;
            rect.Height -= 56;

            // Each Y axis is YAXIS_WIDTH wide, so the plot shifts right by one width and narrows
            // by two.
            rect.X += ModYAxis.YAXIS_WIDTH;
            rect.Width -= (2 * ModYAxis.YAXIS_WIDTH);
            ModChartMajor.Draw(g, rect);
            // Top now equals the plot's top, so both Y axes cover exactly the plot's rows.
            top = rect.Y;

            modYAxisLeft.Draw(g, new Rectangle(left, top, ModYAxis.YAXIS_WIDTH, rect.Height));
            left += ModYAxis.YAXIS_WIDTH;

            modYAxisRight.Draw(g, new Rectangle(right - ModYAxis.YAXIS_WIDTH, top, ModYAxis.YAXIS_WIDTH, rect.Height));
            right -= ModYAxis.YAXIS_WIDTH;

            // The X axis spans the same width as the plot and takes the bottom 26 px of the panel.
            modXAxis.Draw(g, new Rectangle(left, ClientRectangle.Bottom - 26, ClientRectangle.Width - 2 * ModYAxis.YAXIS_WIDTH, 26));

            // This draws a 1 px line just inside the title's top and a 4 px bar filling the gap
            // between title and plot.
            g.FillRectangle(Chart.SpliteBrush, new RectangleF(rectTitle.X, rectTitle.Y + 1, rectTitle.Width, 1));
            g.FillRectangle(Chart.SpliteBrush, new RectangleF(rectTitle.X, rectTitle.Bottom, rectTitle.Width, 4));

            // The title is painted after the separators, so it draws over the 1 px line inside its
            // strip.
            modChartTitle.Draw(g, rectTitle);
        }
    }
}
