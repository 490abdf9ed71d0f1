namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// Only the first member is set explicitly, so the others follow in order from 2 to 8.
    /// Inserting a member shifts every later value.
    /// </summary>
    public enum MonitMarketReConnectType
    {
        /// <summary>
        ///拉取行情 重连
        /// </summary>
        pullMarketReConnect = 1,
        /// <summary>
        /// 拉取行情 彻底中断
        /// </summary>
        pullMarketCutOff,
        /// <summary>
        /// 推送行情 重连
        /// </summary>
        pushMarketReConnect,
        /// <summary>
        /// 推送行情 彻底中断
        /// </summary>
        pushMarketCutOff,
        /// <summary>
        /// 交易下单通道 链接
        /// </summary>
        tradeReConnect,
        /// <summary>
        /// 交易下单通道 彻底中断
        /// </summary>
        tradeCutOff,
        /// <summary>
        /// 风控链接
        /// </summary>
        riskReConnect,
        /// <summary>
        /// 风控通道 彻底中断
        /// </summary>
        riskCutOff,
    }
}
