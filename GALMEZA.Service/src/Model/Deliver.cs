using System;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 成交
    /// </summary>
    public class Deliver
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public string BuyOrSell { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public string SideDesc { get; set; }
        /// <summary>
        /// 成交价格
        /// 
        /// </summary>
        public decimal DeliverPrice { get; set; }
        /// <summary>
        /// 成交数量
        /// </summary>
        public Int32 DeliverVolume { get; set; }
        /// <summary>
        /// 成交时间
        /// </summary>
        public string DeliverTime { get; set; }
        /// <summary>
        /// Turnover of this fill, kept as received rather than derived from price and volume here.
        /// </summary>
        public decimal DeliverBalance { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// 查询参数，当日成交查询时不为空
        /// </summary>
        public string QueryParamStr { get; set; }

        /// <summary>
        /// Fee charged on this fill.
        /// </summary>
        public decimal Fee { get; set; }

        /// <summary>
        /// OMS order id, used to match the fill back to its order.
        /// </summary>
        public string EntrustId { get; set; }

        /// <summary>
        /// Original order quantity, so partial fills can be compared against it.
        /// </summary>
        public int EntrustAmount { get; set; }
       
    }
}
