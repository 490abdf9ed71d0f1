/*
 * Holds a per-symbol history row that hides the base statistics' numeric members behind formatted
 * strings and reads the numbers through base.
 */
namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// 完全复写实体
    /// </summary>
    public class StockPosition_His : StatisticsTradeBSymbol
    {
        public string Turnover
        {
            get
            {
                return base.Turnover.ToString("N2");
            }
        }

        public string BalanceC
        {
            get
            {
                return base.BalanceC.ToString("N2");
            }
        }

        public string ProfitRatio
        {
            get
            {
                // The percent format multiplies by 100, so 0.625 gives "62.50%".
                return base.ProfitRatio.ToString("0.00%");
            }
        }

        public string AvgNetPl
        {
            get
            {
                if (this.DeliverCount == 0)
                {
                    // Zero trades give "0", not "0.00" as Traders_His returns.
                    return "0";
                }

                // Averages the C-side result per trade, so 300 over 4 trades gives "75.00".
                return (base.BalanceC / (decimal)this.DeliverCount).ToString("N2");
            }
        }

        public string ProfitAvg
        {
            get
            {
                return base.ProfitAvg.ToString("N2");
            }
        }

        public string LossAvg
        {
            get
            {
                return base.LossAvg.ToString("N2");
            }
        }

        public string BalanceRate
        {
            get
            {
                // The # digits drop a zero integer part, so 0.005 gives ".500%"; the base rate is
                // already 0 when FundsTheDay is 0.
                return base.BalanceRate.ToString("###,###.000%");
            }
        }
    }
}
