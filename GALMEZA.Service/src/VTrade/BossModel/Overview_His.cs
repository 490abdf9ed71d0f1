/*
 * Redeclares the base statistics' Turnover, BalanceC and FeeB as formatted strings and adds
 * averages per person. These members hide the base ones rather than override them, so code that
 * holds a StatisticsTradeB reference still sees the numbers. The getters here reach those numbers
 * through base.
 */
namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// 完全复写实体
    /// </summary>
    public class Overview_His : StatisticsTradeB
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

        public string FeeB
        {
            get
            {
                return base.FeeB.ToString("N2");
            }
        }

        public string AvgAmount
        {
            get
            {
                // A zero count returns the literal "0.00" instead of dividing by zero.
                if (this.NumberOfPerson == 0) 
                {
                    return "0.00";
                }

                // Both counts go through string and back to decimal so the quotient keeps its
                // fraction; 7 trades over 2 persons gives "3.50".
                return (decimal.Parse(this.DeliverCount.ToString()) / decimal.Parse(this.NumberOfPerson.ToString())).ToString("N2");
            }
        }

        /// <summary>
        /// 人均成交额
        /// </summary>
        public string AvgVolumn
        {
            get
            {
                if (this.NumberOfPerson == 0)
                {
                    return "0.00";
                }

                // Divides the numeric turnover by the head count, so 1000 over 3 gives "333.33".
                return (base.Turnover / (decimal)this.NumberOfPerson).ToString("N2"); 
            }
        }

        /// <summary>
        /// 人均C端盈亏
        /// </summary>
        public string AvgNetPl
        {
            get
            {
                if (this.NumberOfPerson == 0)
                {
                    return "0.00";
                }

                return (base.BalanceC / (decimal)this.NumberOfPerson).ToString("N2"); 
            }
        }
    }
}
