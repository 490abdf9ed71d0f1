using System;
using GALMEZA.Service.TradeModel.Hs.Oms;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 持仓
    /// </summary>
    public class Position
    {
        /// <summary>
        /// 证券名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Volume { get; set; }
        public int Side { get; set; }
        /// <summary>
        /// Any Side value other than 1 shows as sell, including 0 or an unset side.
        /// </summary>
        public string SideDesc { get { return this.Side == 1 ? "买" : "卖"; } }
        /// <summary>
        /// 成本市值
        /// </summary>
        public decimal CostValue { get; set; }
        /// <summary>
        /// 最新价
        /// </summary>
        public decimal NewestPrice { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 盈亏
        /// </summary>
        public string SpreadPrice { get { return Math.Round((this.Side == 1 ? 1 : -1) * (this.NewestPrice - this.CostPrice), 2).ToString(); } }
        /// <summary>
        /// 持仓市值 oms推送
        /// </summary>
        public decimal MarketValue { get; set; }

        /// <summary>
        /// 当前市值 => 本地计算
        /// </summary>
        public decimal PosRealValue {
            get
            {
                decimal posValue = default;
                if (Side == 1) {
                    // Long value is latest price times volume; the round trip through text with
                    // "0.###" keeps at most three decimals.
                    posValue = decimal.Parse((NewestPrice * Volume).ToString("0.###"));
                }
                if (Side == 2) {
                    // Short value mirrors the price move around cost, e.g. cost 10, latest 9,
                    // volume 100 gives (20-9)*100 = 1100.
                    posValue = decimal.Parse(((2 * CostPrice - NewestPrice) * Volume).ToString("0.###"));
                }
                   
                // Any Side other than 1 or 2 returns 0.
                return posValue;
            }
        }

        /// <summary>
        /// 总价值
        /// </summary>
        public decimal AssetBalance { get; set; }
        /// <summary>
        /// 占比
        /// </summary>
        public string AssetBalanceRatio { get; set; }

        /// <summary>
        /// 持仓占用保证金
        /// </summary>
        public decimal MortgageFund { get; set; }

        /// <summary>
        /// 持仓成交额
        /// </summary>
        public decimal TurnOver { get; set; }

        /// <summary>
        /// 持仓浮动盈亏
        /// </summary>
        public decimal NoFeeProfit { get; set; }

        /// <summary>
        /// Direction comes only from the sign of Volume, not from Side; a volume of zero maps to
        /// Put.
        /// </summary>
        public CategoryDirectionType categoryDirectionType => (Volume > 0 ? CategoryDirectionType.Call : CategoryDirectionType.Put);
    }
}
