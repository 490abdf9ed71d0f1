/*
 * Adds string views to the position record over the numeric base values; their setters parse text
 * back into the base decimals. It also holds a list of per-trader positions.
 */
using System.Collections.Generic;

namespace GALMEZA.Service.VTrade.BossModel
{
    public class PositionManage : TradePositionB
    {
        public decimal AssetBalance { get; set; }

        public string AvgPrice
        {
            get
            {
                return base.AvgPrice.ToString("N3");
            }
            set
            {
                // The text must be a valid decimal in the current culture, or decimal.Parse
                // throws.
                base.AvgPrice = decimal.Parse(value);
            }
        }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public string Fee
        {
            get
            {
                // Computes (CostPrice − base AvgPrice) × Amount, so 1050, 1000 and 2 give
                // "100.00".
                return ((this.CostPrice - base.AvgPrice) * decimal.Parse(this.Amount.ToString())).ToString("N2");
            }
        }

        public string Balance
        {
            get
            {
                return base.Balance.ToString("N2");
            }
            set
            {
                base.Balance = decimal.Parse(value);
            }
        }

        public string Operation 
        {
            // Always returns empty text, because no stored value backs it.
            get { return ""; }
        }

        public List<TradersManage> PositionTraders { get; set; }
    }
}
