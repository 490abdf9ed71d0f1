using System;

namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 分户订单回报推送(ResponseType 101)
    /// </summary>
    public class HscOrder
    {
        public string entrustNo { get; set; }

        public string stockCode { get; set; }

        public int side { get; set; }

        public decimal entrustPrice { get; set; }

        public int entrustQty { get; set; }

        public int entrustStatus { get; set; }

        public string createTime { get; set; }

        public string transactTime { get; set; }

        /// <summary>
        /// 累计成交量
        /// </summary>
        public int cumQty { get; set; }

        /// <summary>
        /// 本次成交价
        /// </summary>
        public decimal lastPrice { get; set; }

        /// <summary>
        /// 本次成交量
        /// </summary>
        public int lastQty { get; set; }

        public bool success { get; set; }

        public string rejectCode { get; set; }

        public string rejectReason { get; set; }

        /// <summary>
        /// 客户端收到推送的时间
        /// </summary>
        public DateTime clientRecieverTime { get; set; }
    }
}
