using System;

namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 自动卖出记录(拉取RequestType 14、推送ResponseType 105)
    /// </summary>
    public class AutoSellRecord
    {
        /// <summary>
        /// 来源委托号
        /// </summary>
        public string fromSourceId { get; set; }

        public int side { get; set; }

        public decimal entrustPrice { get; set; }

        public int status { get; set; }

        public int triggerStatus { get; set; }

        public string errorMsg { get; set; }

        /// <summary>
        /// 界面输入的价格
        /// </summary>
        public decimal txtEntrustPrice { get; set; }

        public DateTime sendOrderTime { get; set; }
    }
}
