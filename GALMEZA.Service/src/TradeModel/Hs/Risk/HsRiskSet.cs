namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 风控设置（后端返回）
    /// </summary>
    public class HsRiskSet
    {
        /// <summary>
        /// 今日亏损
        /// </summary>
        public HsRiskSetValue todayAmountModel { get; set; }

        /// <summary>
        /// 本周亏损
        /// </summary>
        public HsRiskSetValue weekAmountModel { get; set; }

        /// <summary>
        /// 顶部回落
        /// </summary>
        public HsRiskSetValue topDownModel { get; set; }

        /// <summary>
        /// 单一持仓限制（比例）
        /// </summary>
        public string singlePositionLimit { get; set; }
    }
}
