/*
 * Trade message kinds numbered implicitly from 0, so inserting or reordering a member shifts every
 * later value. The blank lines change nothing: ClosePosition is 13, StatisticsRoleB 14 and
 * StatisticsDateB 15.
 */
namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// 交易 类型
    /// </summary>
    public enum MsgTradeType
    {
        AccountBusiness,
        AccountDealer,
        /// <summary>
        /// 交易持仓列表数据(概要)
        /// </summary>
        TradePositionC,
        TradePositionB,
        RealentrustB,
        RealdeliverB,
        StatisticsTradeB,
        StatisticsTradeC,
        StatisticsTradeD,
        HistoryDeliverC,
        HistoryDeliverByDealeridC,
        StatisticsTradeBDealer,
        StatisticsTradeBSymbol,
        ClosePosition,


        StatisticsRoleB,
        StatisticsDateB
    }
}
