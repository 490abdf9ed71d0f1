namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 风控模型设置值
    /// </summary>
    public class HsRiskSetValue
    {
        /// <summary>
        /// 平仓线
        /// </summary>
        public string liquidationValue { get; set; }

        /// <summary>
        /// 预警线
        /// </summary>
        public string warnLineValue { get; set; }
    }
}
