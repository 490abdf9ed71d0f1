/*
 * Holds a per-dealer history row that hides the dealer statistics' numeric members behind
 * formatted strings. It adds a combined name column and an average per trade.
 */
namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// 完全复写实体
    /// </summary>
    public class Traders_His : StatisticsTradeBDealer
    {
        public string AccNName
        {
            get
            {
                // Alias must be non-null; an alias of two characters or fewer gets three leading
                // spaces, so "AB" with account 1001 gives "   AB(1001)".
                if (this.Alias.Length > 2)
                {
                    return string.Format("{0}({1})", this.Alias, this.Account);
                }
                else
                {
                    return string.Format("   {0}({1})", this.Alias, this.Account);
                }
            }
        }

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
                    return "0.00";
                }

                // Averages per trade, so BalanceC 300 over 4 trades gives "75.00"; zero trades
                // return "0.00" before any division.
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
                // Keeps the leading zero, so 0.005 gives "0.500%", unlike the "###,###" pattern in
                // StockPosition_His.
                return base.BalanceRate.ToString("0.000%");
            }
        }
    }
}
