/*
 * Adds display strings to the per-trader position. Some of them hide numeric base members, and
 * stored strings such as NetPl and TotalFee are parsed on demand. ListCondition links each trader
 * to PositionManage rows.
 */
using System.Collections.Generic;

namespace GALMEZA.Service.VTrade.BossModel
{
    public class TradersManage : TradePositionC
    {
        public string AccountNName { get; set; }

        /// <summary>
        /// Hides the base AvgPrice as read-only text; Fee still reads the number through
        /// base.AvgPrice.
        /// </summary>
        public string AvgPrice
        {
            get
            {
                return base.AvgPrice.ToString("N3");
            }
        }

        public decimal Power { get; set; }

        public string ProfitRatio { get; set; }

        public string TotalPl
        {
            get
            {
                // Both strings must parse as decimals; "12.5" and "-3" give "9.5", with no
                // formatting applied.
                return (decimal.Parse(this.TotalFee) + decimal.Parse(this.NetPl)).ToString();
            }
        }

        public string NetPl { get; set; }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public string Fee
        {
            // For example, LastPrice 10.5, AvgPrice 10 and Amount 200 give "100.00".
            get
            {
                // (LastPrice - AvgPrice) × Amount, shown with two decimals.
                return ((this.LastPrice - base.AvgPrice) * decimal.Parse(this.Amount.ToString())).ToString("N2");
            }
        }

        public string TotalFee { get; set; }

        public int TradeCount { get; set; }

        public string TotalVolume { get; set; }

        /// <summary>
        /// 保留 不从数据库获取其只
        /// </summary>
        public string Operation 
        {
            get { return ""; }
        }

        public string Balance
        {
            get
            {
                return base.Balance.ToString("N2");
            }
            set
            {
                // Parses the text into the base decimal, so the value must be numeric.
                base.Balance = decimal.Parse(value);
            }
        }

        /// <summary>
        /// 界面显示专用（个股分布）
        /// </summary>
        public List<PositionManage> ListCondition { get; set; }
    }

}
