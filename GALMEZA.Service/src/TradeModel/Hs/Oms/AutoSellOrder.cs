using System;

namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 自动卖出设置(请求RequestType 13 及其响应)
    /// </summary>
    public class AutoSellOrder
    {
        /// <summary>
        /// 买入委托号
        /// </summary>
        public int entrustNo { get; set; }

        /// <summary>
        /// 自动卖出价格
        /// </summary>
        public decimal entrustPrice { get; set; }

        public int status { get; set; }

        public int triggerStatus { get; set; }

        public AutoSellStatus autoSellStatus { get; set; }

        public OrderFrmType orderFrmType { get; set; }

        #region L2待报
        public string requestId { get; set; }

        public string symbol { get; set; }

        public int entrustVolme { get; set; }

        public string buyEntrustNo { get; set; }

        public bool isReceiveBuyEntrustNo { get; set; }

        public DateTime sendBuyOrderTime { get; set; }
        #endregion
    }
}
