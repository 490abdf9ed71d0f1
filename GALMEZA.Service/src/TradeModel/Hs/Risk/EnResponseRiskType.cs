namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 风控服务器返回类型（0为心跳）
    /// </summary>
    public enum EnResponseRiskType
    {
        Login = 1,
        GetRiskStatus = 2,
        GetRiskInfo = 3,
        GetRiskSet = 4,
        /// <summary>
        /// 平仓操作推送
        /// </summary>
        Push = 5,
        CancelBrokerOrderFailure = 6,
    }
}
