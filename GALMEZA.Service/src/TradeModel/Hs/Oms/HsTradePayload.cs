using System;

namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 初始化/资金查询内容
    /// </summary>
    public class TradeInitPayload
    {
        public string channelName { get; set; }

        public TradeInitPayload(string channelName)
        {
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 持仓查询内容
    /// </summary>
    public class PositionPayLoad
    {
        public int pageSize { get; set; }

        public int pageNo { get; set; }

        public string channelName { get; set; }

        public PositionPayLoad(int pageSize, int pageNo, string channelName)
        {
            this.pageSize = pageSize;
            this.pageNo = pageNo;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 委托分页查询内容
    /// </summary>
    public class EntrustPayload
    {
        public int pageSize { get; set; }

        public int pageNo { get; set; }

        public string channelName { get; set; }

        public EntrustPayload(object pageSize, object pageNo, string channelName)
        {
            this.pageSize = Convert.ToInt32(pageSize);
            this.pageNo = Convert.ToInt32(pageNo);
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 下单内容
    /// </summary>
    public class TradeEntrustPayload
    {
        public PlaceOrder placeOrder { get; set; }

        public string channelName { get; set; }

        public TradeEntrustPayload(PlaceOrder placeOrder, string channelName)
        {
            this.placeOrder = placeOrder;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 撤单的委托号
    /// </summary>
    public class CancelEntrust
    {
        public string cancelEntrustNo { get; set; }

        public CancelEntrust(string cancelEntrustNo)
        {
            this.cancelEntrustNo = cancelEntrustNo;
        }
    }

    /// <summary>
    /// 撤单内容
    /// </summary>
    public class TradeCancelEntrustPayload
    {
        public CancelEntrust placeOrder { get; set; }

        public string channelName { get; set; }

        public TradeCancelEntrustPayload(CancelEntrust placeOrder, string channelName)
        {
            this.placeOrder = placeOrder;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 改单内容
    /// </summary>
    public class HCSModeifyPayload
    {
        public string entrustNo { get; set; }

        public decimal price { get; set; }

        public int qty { get; set; }

        public string channelName { get; set; }

        public HCSModeifyPayload(string entrustNo, decimal price, int qty, string channelName)
        {
            this.entrustNo = entrustNo;
            this.price = price;
            this.qty = qty;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 自动卖出设置内容
    /// </summary>
    public class AutoSellOrderRequestPayload
    {
        public AutoSellOrder autoSellOrder { get; set; }

        public string channelName { get; set; }

        public AutoSellOrderRequestPayload(AutoSellOrder autoSellOrder, string channelName)
        {
            this.autoSellOrder = autoSellOrder;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 自动卖出查询内容
    /// </summary>
    public class PullPayload
    {
        public string symbols { get; set; }

        public string channelName { get; set; }

        public PullPayload(string symbols, string channelName)
        {
            this.symbols = symbols;
            this.channelName = channelName;
        }
    }

    /// <summary>
    /// 交易统计内容
    /// </summary>
    public class StatisticDataPayload
    {
        public string channelName { get; set; }

        public StatisticDataPayload(string channelName)
        {
            this.channelName = channelName;
        }
    }
}
