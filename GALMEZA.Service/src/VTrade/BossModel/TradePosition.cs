using System;

namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// Position of the business account in one stock; CostPrice is the total cost and AvgPrice the
    /// cost per share.
    /// </summary>
    [Serializable()]
    public class TradePositionB
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public string Side { get; set; }

        /// <summary>
        /// Raw name; the getter converts it with DataConversion.ToDBC on every read.
        /// </summary>
        private string _stockName;

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return DataConversion.ToDBC(_stockName); }
            set { this._stockName = value; }
        }
        /// <summary>
        /// 持有手数
        /// </summary>
        public int Amount { get; set; }
        /// <summary>
        /// 总成本
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 成本均价
        /// </summary>
        public decimal AvgPrice { get; set; }
        /// <summary>
        /// 当前价
        /// </summary>
        public decimal LastPrice { get; set; }
        /// <summary>
        /// 盈亏
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// 盈亏比例
        /// </summary>
        public string BalanceRatio { get; set; }
        /// <summary>
        /// 持仓金额
        /// </summary>
        public decimal MarketValue { get; set; }
    }

    /// <summary>
    /// Position held by one trader, keyed by a string ID, with the trader account and alias.
    /// </summary>
    [Serializable()]
    public class TradePositionC
    {
        /// <summary>
        /// 雪花ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public string Side { get; set; }

        /// <summary>
        /// Raw name, converted on read.
        /// </summary>
        private string _stockName;

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return DataConversion.ToDBC(_stockName); }
            set { this._stockName = value; }
        }
        /// <summary>
        /// 持有手数
        /// </summary>
        public int Amount { get; set; }
        /// <summary>
        /// 总成本
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 成本均价
        /// </summary>
        public decimal AvgPrice { get; set; }
        /// <summary>
        /// 当前价
        /// </summary>
        public decimal LastPrice { get; set; }
        /// <summary>
        /// 盈亏
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// 盈亏比例
        /// </summary>
        public string BalanceRatio { get; set; }
        /// <summary>
        /// 持仓金额
        /// </summary>
        public decimal MarketValue { get; set; }
        /// <summary>
        /// 操盘手账号
        /// </summary>
        public decimal AccountDealer { get; set; }

        /// <summary>
        /// Trader name shown with the position.
        /// </summary>
        public string Alias { get; set; }
    }
}
