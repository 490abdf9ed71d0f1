namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 分户交易请求类型(初始化为1,心跳为0)
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// 查询资金
        /// </summary>
        InitAccount = 2,
        /// <summary>
        /// 查询持仓
        /// </summary>
        GetPosition = 3,
        /// <summary>
        /// 分页查询委托
        /// </summary>
        GetEntrust = 5,
        /// <summary>
        /// 按日期查询成交
        /// </summary>
        GetDeliver = 6,
        /// <summary>
        /// 下单
        /// </summary>
        Entrust = 7,
        /// <summary>
        /// 撤单
        /// </summary>
        CancelEntrust = 8,
        /// <summary>
        /// 改单
        /// </summary>
        ChangeEntrust = 9,
        /// <summary>
        /// 设置自动卖出
        /// </summary>
        HsGetAutoSellResponse = 13,
        /// <summary>
        /// 查询自动卖出
        /// </summary>
        HsGetAutoSellPull = 14,
        /// <summary>
        /// 当日交易统计
        /// </summary>
        GetUserAccountStrategyAnanyDatas = 10001
    }
}
