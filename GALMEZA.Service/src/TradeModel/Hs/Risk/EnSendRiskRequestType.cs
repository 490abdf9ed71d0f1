namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 发送到风控服务器的请求类型（登录不带RequestType，用 Action=1）
    /// </summary>
    public enum EnSendRiskRequestType
    {
        Heartbeat = 0,
        GetRiskStatus = 2,
        GetRiskInfo = 3,
        GetRiskSet = 4,
    }
}
