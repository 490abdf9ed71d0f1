namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    /// <summary>
    /// 平仓操作推送信息
    /// </summary>
    public class ClosePositionInfo
    {
        public HsRiskType riskType { get; set; }
    }
}
