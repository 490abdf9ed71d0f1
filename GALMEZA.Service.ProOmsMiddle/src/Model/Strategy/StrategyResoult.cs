/*
 * One strategy signal row with display helpers, plus the StrategyType enum whose Description
 * attribute carries a readable name. QuantStrategyDataCache fills sideDesc and strategyTypeDesc
 * when it stores a new row.
 */
using GALMEZA.Common.Extends;
using System;
using System.ComponentModel;

namespace GALMEZA.Service.ProOmsMiddle.Model.Strategy
{
    public class StrategyResoult
    {
        public int strategyType { get; set; }
        public string strategyTypeDesc { get; set; }
        public string stockCode { get; set; }
        public string aStockCode { get; set; }
        public string stockName { get; set; }
        public int side { get; set; }
        public string sideDesc { get; set; }
        public int period { get; set; }
        public int fromSourceId { get; set; }
        public DateTime dateTime { get; set; }
        /// <summary>
        /// Formats only the time of day in 24-hour form, so rows from different dates can show the
        /// same text; 14:05:09 on any day gives "14:05:09".
        /// </summary>
        public string dateTimeStr { get { return dateTime.ToString("HH:mm:ss"); } }

        /// <summary>
        /// Fixed labels, the same for every row.
        /// </summary>
        public string openL2Str { get { return "L2"; } }
        public string openTosStr { get { return "Tos"; } }
        public string openKlineStr { get { return "K线"; } }
    }

    public enum StrategyType
    {
        /// <summary>
        /// A股异动
        /// </summary>
        [Description("A股异动")]
        APeriodUpStrategy = 1,
    }
}
