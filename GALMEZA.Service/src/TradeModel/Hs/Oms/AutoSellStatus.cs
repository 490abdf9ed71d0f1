namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 自动卖出订单状态
    /// </summary>
    public enum AutoSellStatus
    {
        /// <summary>
        /// 断开
        /// </summary>
        Close=0,
        /// <summary>
        /// 已报
        /// </summary>
        Reported,
        /// <summary>
        /// 改单中
        /// </summary>
        Modify,
        /// <summary>
        /// 启用
        /// </summary>
        Open,
        /// <summary>
        /// 失败
        /// </summary>
        Failed
        
    }
}
