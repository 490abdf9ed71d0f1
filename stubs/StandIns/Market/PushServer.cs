// Stand-in for H4, the Telleza quote push server "pro-pc-hq-push-socket" (017 TellezaSubscribeClient): subscribe and
// unsubscribe by topic and code (PushsubscribeRequest.relatedParam {"subscribeTickerCodes":[{"securityCode":..}]}),
// then, every half second, pushes to each session only what changed for the codes it subscribed: trade tickers
// single (topic 14) and batched (32, 33 before, 34 after), full order books (17, ten levels or one without the
// level-2 right), statistics (11) and broker queues (16).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.Protobuf;
using GALMEZA.Service.Market.StockMarket.Model;
using Newtonsoft.Json.Linq;

namespace StandIns.Market
{
    internal sealed class PushServer : TellezaHost
    {
        private static readonly string[] KnownTopics = { "11", "14", "16", "17", "32", "33", "34" };
        private Timer timer;

        public PushServer(int port)
            : base("H4 quote push", port)
        {
        }

        public override void Start()
        {
            base.Start();
            timer = new Timer(_ => PushAll(), null, 500, 500);
        }

        protected override PBResponse Handle(TellezaSession session, PBRequest request)
        {
            bool subscribe = request.RequestMsgType == RequestMsgType.PushsubscribeRequestMsgType;
            if (!subscribe && request.RequestMsgType != RequestMsgType.PushunsubscribeRequestMsgType)
            {
                return Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10001, "不支持的请求类型:" + request.RequestMsgType);
            }
            // PushunsubscribeRequest has the same fields as PushsubscribeRequest
            var param = subscribe ? request.Payload.Unpack<PushsubscribeRequest>() : PushsubscribeRequest.Parser.ParseFrom(request.Payload.Unpack<PushunsubscribeRequest>().ToByteArray());
            if (!KnownTopics.Contains(param.TopicId))
            {
                return Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10002, "不支持的主题:" + param.TopicId);
            }
            var codes = JObject.Parse(param.RelatedParam)["subscribeTickerCodes"].Select(c => (string)c["securityCode"]).ToList();
            lock (session.Topics)
            {
                if (!session.Topics.TryGetValue(param.TopicId, out var subscribed))
                {
                    subscribed = session.Topics[param.TopicId] = new Dictionary<string, string>();
                }
                foreach (var code in codes)
                {
                    if (!subscribe)
                    {
                        subscribed.Remove(code);
                    }
                    else if (!subscribed.ContainsKey(code))
                    {
                        // trades are pushed from the next one on; books, statistics and queues at once
                        var instrument = MarketData.Find(code);
                        subscribed[code] = instrument != null && param.TopicId != "11" && param.TopicId != "16" && param.TopicId != "17"
                            ? MarketData.TickOf(instrument, MarketData.Now).ToString() : "";
                    }
                }
            }
            Log.Info(Name, $"{(subscribe ? "subscribe" : "unsubscribe")} topic {param.TopicId}: {string.Join(",", codes)}");
            return Reply(request, ResponseMsgType.CommonResponseMsgType, null);
        }

        private void PushAll()
        {
            try
            {
                foreach (var session in Sessions)
                {
                    lock (session.Topics)
                    {
                        foreach (var topic in session.Topics)
                        {
                            foreach (var code in topic.Value.Keys.ToList())
                            {
                                var instrument = MarketData.Find(code);
                                if (instrument != null && !instrument.IsFuture)
                                {
                                    topic.Value[code] = Push(session, topic.Key, code, instrument, topic.Value[code]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(Name, "push failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Pushes what changed since 'last' (a trade number, or the content last sent) and returns the new mark.
        /// </summary>
        private string Push(TellezaSession session, string topic, string code, Instrument i, string last)
        {
            var now = MarketData.Now;
            switch (topic)
            {
                case "14":
                case "32":
                case "33":
                case "34":
                    long lastK = long.Parse(last), k = MarketData.TickOf(i, now);
                    if (k <= lastK)
                    {
                        return last;
                    }
                    var items = new List<TradeTickerItemNotify>();
                    for (long n = Math.Max(lastK + 1, k - 49); n <= k; n++)
                    {
                        var t = MarketData.TradeAt(i, n);
                        long ms = MarketData.UnixMs(t.Time);
                        if (topic == "14")
                        {
                            Notify(session, NotifyMsgType.TradeTickerMsgType, new TradeTickerNotify { StockCode = code, TradeTime = t.Time.ToString("HH:mm:ss"), Price = MarketData.Px(t.Price), Quantity = t.Qty.ToString(), Side = t.Side, TrdType = "" });
                            continue;
                        }
                        items.Add(new TradeTickerItemNotify
                        {
                            TradeTime = t.Time.ToString("HH:mm:ss"), Price = MarketData.Px(t.Price), Quantity = t.Qty.ToString(), Side = t.Side, TrdType = "",
                            Timestamp = ms.ToString(), Volume = t.Qty.ToString(), SourceTime = (ms - MarketData.SourceLagMs).ToString(), SourceRecvTime = ms.ToString(), SourcePushTime = MarketData.UnixMs(now).ToString()
                        });
                    }
                    if (topic == "32")
                    {
                        var batch = new TradeTickerNotifyBatch { StockCode = code };
                        batch.TradeTickerItemNotifyList.AddRange(items);
                        Notify(session, NotifyMsgType.TradeTickerBatchMsgType, batch);
                    }
                    else if (topic == "33")
                    {
                        var batch = new TradeTickerNotifyBfBatch { StockCode = code };
                        batch.TradeTickerItemNotifyList.AddRange(items);
                        Notify(session, NotifyMsgType.TradeTickerBfBatchMsgType, batch);
                    }
                    else if (topic == "34")
                    {
                        var batch = new TradeTickerNotifyAfBatch { StockCode = code };
                        batch.TradeTickerItemNotifyList.AddRange(items);
                        Notify(session, NotifyMsgType.TradeTickerAfBatchMsgType, batch);
                    }
                    return k.ToString();
                case "17":
                    var (bids, asks) = MarketData.Book(i, SidRegistry.HasLv2(session.Sid) ? 10 : 1);
                    var bookKey = string.Join(";", bids.Concat(asks).Select(l => l.Price + "/" + l.Qty + "/" + l.Orders));
                    if (bookKey != last)
                    {
                        Notify(session, NotifyMsgType.OrderBookerFullMsgType, BookSide(code, "0", bids, now));
                        Notify(session, NotifyMsgType.OrderBookerFullMsgType, BookSide(code, "1", asks, now));
                    }
                    return bookKey;
                case "16":
                    var book = MarketData.Book(i, 10);
                    var queueKey = string.Join(";", book.Bids.Concat(book.Asks).Select(l => string.Join(",", l.Brokers)));
                    if (queueKey != last)
                    {
                        Notify(session, NotifyMsgType.BrokerQueueMsgType, Queue(code, "0", book.Bids, now));
                        Notify(session, NotifyMsgType.BrokerQueueMsgType, Queue(code, "1", book.Asks, now));
                    }
                    return queueKey;
                default:
                    var s = MarketData.Stats(i);
                    var statKey = s.Last + "/" + s.Volume;
                    if (statKey != last)
                    {
                        // 量比: today's volume against the volume the mean trade size would have given so far
                        double expected = (s.LastK - s.FirstK + 1) * i.Lot * 5.5 * 11 / 7;
                        Notify(session, NotifyMsgType.StatisticsMsgType, new StatisticsNotify
                        {
                            StockCode = code, TradingDay = s.Date.ToString("yyyyMMdd"), LastPrice = MarketData.Px(s.Last), StockLastPrice = MarketData.Px(s.Last),
                            Volume = s.Volume.ToString(), TrunOver = s.Turnover.ToString("0", MarketData.Inv), PreClose = MarketData.Px(s.PreClose),
                            High = MarketData.Px(Math.Max(s.High, s.Open)), Low = MarketData.Px(Math.Min(s.Low, s.Open)), Open = MarketData.Px(s.Open),
                            QuantityRelativeRatio = (expected > 0 ? s.Volume / expected : 0).ToString("0.00", MarketData.Inv)
                        });
                    }
                    return statKey;
            }
        }

        private static OrderBookFullNotify BookSide(string code, string side, List<Level> levels, DateTime now)
        {
            string ms = MarketData.UnixMs(now).ToString();
            var notify = new OrderBookFullNotify { StockCode = code, Side = side, SourceTime = (MarketData.UnixMs(now) - MarketData.SourceLagMs).ToString(), SourceRecvTime = ms, SourcePushTime = ms };
            notify.OrderBookItemNotifyList.AddRange(levels.Select(l => new OrderBookItemNotify { Price = MarketData.Px(l.Price), Quantity = l.Qty.ToString(), PriceLevel = l.Rank.ToString(), NumberOfOrders = l.Orders.ToString() }));
            return notify;
        }

        /// <summary>
        /// Broker queue of one side: the brokers of level 1, then for each further level a spread marker (level - 1, below 40) and its brokers.
        /// </summary>
        private static BrokerQueueNotify Queue(string code, string side, List<Level> levels, DateTime now)
        {
            string ms = MarketData.UnixMs(now).ToString();
            var notify = new BrokerQueueNotify { StockCode = code, Side = side, SourceTime = (MarketData.UnixMs(now) - MarketData.SourceLagMs).ToString(), SourceRecvTime = ms, SourcePushTime = ms };
            foreach (var level in levels)
            {
                if (level.Rank > 1)
                {
                    notify.BrokerQueueItemNotify.Add(new BrokerQueueItemNotify { Item = level.Rank - 1, Type = "S" });
                }
                notify.BrokerQueueItemNotify.AddRange(level.Brokers.Select(b => new BrokerQueueItemNotify { Item = b, Type = "B" }));
            }
            return notify;
        }
    }
}
