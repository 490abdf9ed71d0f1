namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// Values start at 1. The member chosen decides which sub-enum, such as
    /// MonitMarketReConnectType or QuantOpenType, describes the event.
    /// </summary>
    public enum ClientMonitInfoType
    {
        /// <summary>
        /// 行情 重连 断开
        /// </summary>
        monitMarketReConnectType = 1,
        /// <summary>
        /// s2t和oms之间延迟
        /// </summary>
        tradePullDelay = 2,
        /// <summary>
        /// 推送延迟
        /// </summary>
        tradePushDelay = 3,
        /// <summary>
        /// 量化开启
        /// </summary>
        quantOpen = 4,

        /// <summary>
        /// 登陆信息
        /// </summary>
        loginInfo = 5,

        /// <summary>
        /// 交易网络事件 对应 ClientNetEventType
        /// </summary>
        NetEvent = 6
    }
}
