namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 当日交易统计(RequestType 10001)
    /// </summary>
    public class StatisticDataC
    {
        /// <summary>
        /// 胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }

        /// <summary>
        /// 交易额
        /// </summary>
        public decimal Turnover { get; set; }

        /// <summary>
        /// 交易笔数
        /// </summary>
        public int DeliverCount { get; set; }
    }
}
