namespace GALMEZA.Service.Model
{
    /// <summary>
    /// Members from L1 on are implicit. L2 is 3 and each later member adds one, so inserting
    /// anywhere renumbers everything after it.
    /// </summary>
    public enum MsgType:int 
    {
        NULL = 0,
        BasicData = 1,
        /// <summary>
        /// 盘口
        /// </summary>
        L1 = 2,
        /// <summary>
        /// 交易统计
        /// </summary>
        L2,
        /// <summary>
        /// 价位队列
        /// </summary>
        TOS,
        /// <summary>
        /// 有限档经纪队列
        /// </summary>
        TOSBatch,
        /// <summary>
        /// 完整经纪队列 全部
        /// </summary>
        TOSBatchAf,
        /// <summary>
        /// 完整经纪队列 买
        /// </summary>
        TOSBatchBf,
        /// <summary>
        /// 经纪人明细
        /// </summary>
        Broker,
        /// <summary>
        /// 股票统计数据
        /// </summary>
        Statistics,
        /// <summary>
        /// 经纪人名称
        /// </summary>
        BrokerName,
        /// <summary>
        /// K线
        /// </summary>
        Kline,
        /// <summary>
        /// 分钟K线
        /// </summary>
        MinKline,
        /// <summary>
        /// 分时
        /// </summary>
        TimeShare,
        /// <summary>
        /// Login continues the implicit numbering from TimeShare. These values depend only on
        /// position.
        /// </summary>
        Login,
        Funds,
        Position,
        CancelList,
        RealEntrust,
        HistoryEntrust,
        RealDeliver,
        HistoryDeliver,
        UnOrder,
        Trade,
        NotifyEntrust,
        StatisticDataC,
        Warrant2Code,
        ClosePosition,
        /// <summary>
        /// 订阅自动卖出
        /// </summary>
        SubAutoSell,
        /// <summary>
        /// 自动卖出
        /// </summary>
        AutoSellOrder,
        /// <summary>
        /// 查询自动卖出订单数据
        /// </summary>
        QueryAutoSellOrders,
        /// <summary>
        /// 确认下单弹窗
        /// </summary>
        Order,
        /// <summary>
        /// 修改订单弹窗
        /// </summary>
        ChangeOrder,
        /// <summary>
        /// 杠杆分时
        /// </summary>
        LeverTimeShare,
        /// <summary>
        /// 期货追保下单
        /// </summary>
        OrderMarginCall
    }
}
