namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 资金
    /// </summary>
    public class Funds
    {
        /// <summary>
        /// 资产余额
        /// </summary>
        public decimal AssetBalance { get; set; }

        /// <summary>
        /// 可用金额
        /// </summary>
        public decimal EnableBalance { get; set; }

        /// <summary>
        /// 下单冻结
        /// </summary>
        public decimal CashOnHold { get; set; }

        /// <summary>
        /// 冻结金额/保证金
        /// </summary>
        public decimal FrozenBalance { get; set; }

        /// <summary>
        /// 市值
        /// </summary>
        public decimal MarketValue { get; set; }

        /// <summary>
        /// 累计盈亏
        /// </summary>
        public decimal OutOfBalance { get; set; }

        /// <summary>
        /// 可交易金额
        /// </summary>
        public decimal BuyingPower { get; set; }

        /// <summary>
        /// 当日平仓盈亏
        /// </summary>
        public decimal dayClosePositionProfit { get; set; }

        /// <summary>
        /// 上一个交易日的市值
        /// </summary>
        public decimal prevMarketValue { get; set; }
    }
}
