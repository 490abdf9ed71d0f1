/*
 * Lists push-notification kinds with explicit numeric values. The OriginalName attributes give
 * Google.Protobuf the name to use for each value, so a renamed member keeps its wire name. Values
 * are not contiguous: there is no member for 10, and the batch kinds jump to 42 and 45–47.
 */
using Google.Protobuf.Reflection;

namespace GALMEZA.Service.Market.StockMarket.Model
{
    public enum NotifyMsgType
    {
        [OriginalName("StatisticsMsgType")]
        StatisticsMsgType = 0,
        [OriginalName("ToQueryBasicMsgType")]
        ToQueryBasicMsgType = 1,
        [OriginalName("TradeTickerMsgType")]
        TradeTickerMsgType = 2,
        [OriginalName("OrderBookerMsgType")]
        OrderBookerMsgType = 3,
        [OriginalName("HqNoticeMsgType")]
        HqNoticeMsgType = 4,
        [OriginalName("HqLv2ChangeNotifyMsgType")]
        HqLv2ChangeNotifyMsgType = 5,
        [OriginalName("StockFileUpdateNotifyMsgType")]
        StockFileUpdateNotifyMsgType = 6,
        [OriginalName("BrokerQueueMsgType")]
        BrokerQueueMsgType = 7,
        [OriginalName("SocketServerIpChangedMsgType")]
        SocketServerIpChangedMsgType = 8,
        [OriginalName("OrderBookerFullMsgType")]
        OrderBookerFullMsgType = 9,
        /// <summary>
        /// Numbering skips 10 here, so an incoming 10 casts to an enum value with no named member.
        /// </summary>
        [OriginalName("MemberSessionKicked")]
        MemberSessionKicked = 11,
        [OriginalName("StockDeliverNotifyMsgType")]
        StockDeliverNotifyMsgType = 12,
        [OriginalName("TradeTickerBatchMsgType")]
        TradeTickerBatchMsgType = 42,
        [OriginalName("TradeTickerPreIpoBatchMsgType")]
        TradeTickerPreIpoBatchMsgType = 47,
        /// <summary>
        /// Declared after 47 but numbered 45; only the explicit value matters, not the order of
        /// declaration.
        /// </summary>
        [OriginalName("TradeTickerBfBatchMsgType")]
        TradeTickerBfBatchMsgType = 45,
        [OriginalName("TradeTickerAfBatchMsgType")]
        TradeTickerAfBatchMsgType = 46,
    }

}
