namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 风控信息
    /// </summary>
    public class HsRiskInfo
    {
        /// <summary>
        /// 风控状态
        /// </summary>
        public RiskStatus riskStatus { get; set; }

        /// <summary>
        /// 风控类型
        /// </summary>
        public HsRiskType riskType { get; set; }

        /// <summary>
        /// 上周净盈亏
        /// </summary>
        public decimal lastWeekNetProfitAmount { get; set; }

        /// <summary>
        /// 最高盈利
        /// </summary>
        public decimal maxProfitAmount { get; set; }
    }
}
