namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 前端显示的风控参数
    /// </summary>
    public class HsRiskParam
    {
        public HsRiskParamType riskType { get; set; }

        public int riskTypeId { get; set; }

        public string riskTypeDesc { get; set; }

        /// <summary>
        /// 平仓线
        /// </summary>
        public string liquidationLine { get; set; }

        /// <summary>
        /// 预警线
        /// </summary>
        public string warnLine { get; set; }
    }
}
