namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 风控状态
    /// </summary>
    public class RiskStatus
    {
        /// <summary>
        /// 状态序号：1安全 2警告 3风险 4强平
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 风控类型
        /// </summary>
        public HsRiskType hsRiskType { get; set; }
    }
}
