/*
 * Describes one market-data subscription: a notification type, the stock symbols, a callback for
 * pushed protobuf messages, and a certificate that defaults to a new SubscribeCert. Two static
 * mappings link each notification type to its message class and back, so a pushed message can be
 * matched to subscriptions whose CallbackArgType is that class. IsSimilar treats two subscriptions
 * as alike when their symbols match in the same order and their types map to the same class.
 */
using Google.Protobuf;
using GALMEZA.Service.Market.Abstract;
using GALMEZA.Service.Market.StockMarket.Model;
using System;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using System.Linq;

namespace GALMEZA.Service.Market.StockMarket
{
    public class Subscribe : ISubscribe<IMessage>
    {
        public Subscribe(NotifyMsgType notifyType, string[] stockSymbols, Action<IMessage> callback, ISubscribeCert cert = null)
        {
            NotifyType = notifyType;
            StockSymbols = stockSymbols;
            Callback = callback;
            Certificate = cert != null ? cert : new SubscribeCert();
        }
        public string[] StockSymbols { get; }
        public ISubscribeCert Certificate { get; }
        public Type CallbackArgType => ConventNotifyType(NotifyType);
        public Action<IMessage> Callback { get; }

        public NotifyMsgType NotifyType { get; }
        /// <summary>
        /// Symbol order matters: ["A","B"] and ["B","A"] are not similar. It throws if either type
        /// has no mapping, since CallbackArgType calls the converter.
        /// </summary>
        public bool IsSimilar(Subscribe other)
        {
            return other.StockSymbols.SequenceEqual(StockSymbols) && CallbackArgType == other.CallbackArgType;
        }

        /// <summary>
        /// Checks the message's class against the eight subscribable classes and throws
        /// InvalidCastException for any other, e.g. a CommonStringResponse.
        /// </summary>
        internal static NotifyMsgType ConventNotifyType(IMessage message)
        {
            if (message is TradeTickerNotify)
                return NotifyMsgType.TradeTickerMsgType;

            if (message is TradeTickerNotifyBatch)
                return NotifyMsgType.TradeTickerBatchMsgType;

            if (message is TradeTickerNotifyAfBatch)
                return NotifyMsgType.TradeTickerAfBatchMsgType;

            if (message is TradeTickerNotifyBfBatch)
                return NotifyMsgType.TradeTickerBfBatchMsgType;

            if (message is TradeTickerNotifyPreIpoBatch)
                return NotifyMsgType.TradeTickerPreIpoBatchMsgType;

            if (message is StatisticsNotify)
                return NotifyMsgType.StatisticsMsgType;

            if (message is OrderBookFullNotify)
                return NotifyMsgType.OrderBookerFullMsgType;

            if (message is BrokerQueueNotify)
                return NotifyMsgType.BrokerQueueMsgType;

            throw new InvalidCastException("该IMessage不是订阅类型");
        }

        /// <summary>
        /// Inverse of the message overload for the same eight types; any other enum value throws.
        /// </summary>
        internal static Type ConventNotifyType(NotifyMsgType type)
        {
            switch (type)
            {
                case NotifyMsgType.TradeTickerMsgType: return typeof(TradeTickerNotify);
                case NotifyMsgType.TradeTickerBatchMsgType: return typeof(TradeTickerNotifyBatch);
                case NotifyMsgType.TradeTickerPreIpoBatchMsgType: return typeof(TradeTickerNotifyPreIpoBatch);
                case NotifyMsgType.TradeTickerAfBatchMsgType: return typeof(TradeTickerNotifyAfBatch);
                case NotifyMsgType.TradeTickerBfBatchMsgType: return typeof(TradeTickerNotifyBfBatch);
                case NotifyMsgType.StatisticsMsgType: return typeof(StatisticsNotify);
                case NotifyMsgType.OrderBookerFullMsgType: return typeof(OrderBookFullNotify);
                case NotifyMsgType.BrokerQueueMsgType: return typeof(BrokerQueueNotify);

                default:
                    throw new InvalidCastException($"{nameof(NotifyMsgType)}:{type},该订阅类型的转换未实现");

            }
        }
    }
}
