/*
 * Holds the chart's three series: day K-line bars, minute K-line bars and time-share points. Each
 * is created once and cannot be swapped from outside, so references held elsewhere stay current as
 * contents change.
 */
using GALMEZA.Control.Charts.CandleSticks.Model;
using GALMEZA.StockLibrary;

namespace GALMEZA.Control.Charts.CandleSticks.Data
{
   internal class ChartDataManager
    {
        internal ChartDataManager()
        {
            DayKLine = new ChartData<KPt>();
            MinKLine = new ChartData<KPt>();
            MinuteShare = new ChartData<MinPt>();
        }
        /// <summary>
        /// 日K
        /// </summary>
        public ChartData<KPt> DayKLine { get; private set; }
        /// <summary>
        /// 分线图
        /// </summary>
        public ChartData<KPt> MinKLine { get; private set; }
        /// <summary>
        /// 分时图
        /// </summary>
        public ChartData<MinPt> MinuteShare { get; private set; }
    }
}
