using System;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 持仓
    /// </summary>
    public class Pos
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// 股票类型，买 买入 卖 卖出
        /// </summary>
        public string Side { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Volume { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 最新价
        /// </summary>
        public decimal NewestPrice { get; set; }
        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public string SpreadPrice { get { return Math.Round((this.Side[0] == '买' ? 1 : -1) * (this.NewestPrice - this.CostPrice), 2).ToString(); } }
        /// <summary>
        /// 总价值
        /// </summary>
        public string AssetBalance { get; set; }
        /// <summary>
        /// 占比
        /// </summary>
        public string AssetBalanceRatio { get; set; }
    }
}
