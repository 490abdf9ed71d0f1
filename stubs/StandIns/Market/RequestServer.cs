// Stand-in for H3, the Telleza quote request server "pro-pc-hq-socket" (017 TellezaRequestClient / HsMarket):
// basic data, ten-level book, trade data, broker queue and broker names, daily/weekly/monthly and minute K-lines,
// the minute time-share line and the security definition, all computed from MarketData for the code asked.
// An unknown code gets a reply without payload (the protocol's "no quote"); an unknown sid gets 10007.
using System;
using System.Linq;
using Google.Protobuf;
using GALMEZA.Service.Market.StockMarket.Model;

namespace StandIns.Market
{
    internal sealed class RequestServer : TellezaHost
    {
        public RequestServer(int port)
            : base("H3 quote request", port)
        {
        }

        protected override PBResponse Handle(TellezaSession session, PBRequest request)
        {
            switch (request.RequestMsgType)
            {
                case RequestMsgType.HqBasicDataQueryBasicRequestMsgType:
                    var basic = request.Payload.Unpack<HqBasicDataQueryBasicRequest>();
                    return Answer(request, ResponseMsgType.HqQueryBasicResponseMsgType, basic.SecurityCode, i => Basic(i, basic.SecurityCode, basic.DataType));
                case RequestMsgType.HqRealTimeQueryTenLevelRequestMsgType:
                    var tenLevel = request.Payload.Unpack<HqRealTimeQueryTenLevelRequest>();
                    return Answer(request, ResponseMsgType.HqLevelListDataResponseMsgType, tenLevel.SecurityCode, i => TenLevel(i, SidRegistry.HasLv2(session.Sid) ? 10 : 1));
                case RequestMsgType.HqRealTimeQueryHqTradeDataHkrequestMsgType:
                    var tradeData = request.Payload.Unpack<HqRealTimeQueryHqTradeDataHKRequest>();
                    return Answer(request, ResponseMsgType.HqTradeDataResponseMsgType, tradeData.SecurityCode, i => TradeData(i, tradeData.SecurityCode, tradeData.Offset, tradeData.Limit));
                case RequestMsgType.HqRealTimeQueryTradingBrokerRequestMsgType:
                    var broker = request.Payload.Unpack<HqRealTimeQueryTradingBrokerRequest>();
                    return Answer(request, ResponseMsgType.HqBrokerListDataResponseMsgType, broker.SecurityCode, i => BrokerList(i));
                case RequestMsgType.HqBasicDataQueryCurrentSehkEpRequestMsgType:
                    var names = new HqBasicDataQueryCurrentSehkEpResponse();
                    names.Data.AddRange(MarketData.Brokers.Select(b => new HqBasicDataQueryCurrentSehkEpVo { Code = b.Code.ToString("0000"), Name = b.Name }));
                    return Reply(request, ResponseMsgType.HqBasicDataQueryCurrentSehkEpResponseMsgType, names);
                case RequestMsgType.HqRealTimeQueryWarrantHkcodeRequestMsgType:
                    var warrant = request.Payload.Unpack<HqRealTimeQueryWarrantHKCodeRequest>();
                    return Answer(request, ResponseMsgType.HqSecurityDefinitionResponseMsgType, warrant.SecurityCode,
                        i => new HqSecurityDefinitionResponse { Data = new HqSecurityDefinitionVO { SecurityCode = warrant.SecurityCode, Name = i.Name, DataType = i.Type } });
                case RequestMsgType.HqHistoryQueryKlineRequestMsgType:
                    var kline = request.Payload.Unpack<HqHistoryQueryKlineRequest>();
                    return Answer(request, ResponseMsgType.HqHistoryQueryKlineResponseMsgType, kline.SecurityCode, i => Kline(i, kline));
                case RequestMsgType.HqHistoryMinuteMsgType:
                    var minute = request.Payload.Unpack<HqHistoryQueryMinuteRequest>();
                    return Answer(request, ResponseMsgType.HqHistoryMinuteResponseMsgType, minute.SecurityCode, i => MinuteKline(i, minute));
                case RequestMsgType.HqRealTimeQueryMinuteTimeRequestMsgType:
                    var timeShare = request.Payload.Unpack<HqRealTimeQueryMinuteTimeRequest>();
                    return Answer(request, ResponseMsgType.HqMinuteLineDataResponseMsgType, timeShare.SecurityCode, i => TimeShare(i));
                default:
                    return Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10001, "不支持的请求类型:" + request.RequestMsgType);
            }
        }

        private static PBResponse Answer(PBRequest request, ResponseMsgType type, string code, Func<Instrument, IMessage> build)
        {
            var instrument = MarketData.Find(code);
            return Reply(request, type, instrument == null || instrument.IsFuture ? null : build(instrument));
        }

        private static HqQueryBasicResponse Basic(Instrument i, string code, string dataType)
        {
            var s = MarketData.Stats(i);
            var year = Enumerable.Range(0, 250).Select(n => MarketData.DayBar(i, s.Date.AddDays(-n))).ToList();
            return new HqQueryBasicResponse
            {
                Data = new HqBasicDataVo
                {
                    SecurityCode = code,
                    Name = i.Name,
                    Type = string.IsNullOrEmpty(dataType) ? i.Type : dataType,
                    TradingDay = s.Date.ToString("yyyyMMdd"),
                    OpenPrice = MarketData.Px(s.Open),
                    PreClosePrice = MarketData.Px(s.PreClose),
                    HighPrice = MarketData.Px(Math.Max(s.High, s.Open)),
                    LowPrice = MarketData.Px(Math.Min(s.Low, s.Open)),
                    Highest = MarketData.Px(Math.Max(s.High, s.Open)),
                    Lowest = MarketData.Px(Math.Min(s.Low, s.Open)),
                    LastPrice = MarketData.Px(s.Last),
                    LotSize = i.Lot,
                    High52 = MarketData.Px(year.Max(b => b.High)),
                    Low52 = MarketData.Px(year.Min(b => b.Low)),
                    TurnOver = s.Turnover.ToString("0", MarketData.Inv),
                    Volume = s.Volume.ToString(MarketData.Inv),
                    TotShr = i.Shares.ToString(MarketData.Inv),
                    IssueShr = i.Shares.ToString(MarketData.Inv),
                    TradeStatus = "1",
                    SecurityStatus = "1",
                    MarketType = "HK",
                    SpreadLevel = MarketData.TickSize(i, s.Last).ToString("0.000", MarketData.Inv),
                    StockPrice = MarketData.Px(s.Last)
                }
            };
        }

        private static HqLevelListDataResponse TenLevel(Instrument i, int depth)
        {
            var (bids, asks) = MarketData.Book(i, depth);
            var list = new HqLevelDataListVO { SpreadLevel = MarketData.TickSize(i, bids[0].Price).ToString("0.000", MarketData.Inv) };
            list.BidLevelList.AddRange(bids.Select(LevelVo));
            list.AskLevelList.AddRange(asks.Select(LevelVo));
            return new HqLevelListDataResponse { Data = list, PreClosePrice = MarketData.Px(MarketData.Stats(i).PreClose) };
        }

        private static HqLevelDataVO LevelVo(Level l) => new HqLevelDataVO { PriceLevel = l.Rank.ToString(), NumberOfOrders = l.Orders.ToString(), Price = MarketData.Px(l.Price), AggregateQuantity = l.Qty.ToString() };

        /// <summary>
        /// Today's trades, oldest first. The client sends the count in offset and -1 in limit (its own swap);
        /// read as: a negative one of the two means "the newest", the other is the count; else skip 'offset' newest, take 'limit'.
        /// </summary>
        private static HqTradeDataResponse TradeData(Instrument i, string code, string offsetText, string limitText)
        {
            int.TryParse(offsetText, out int offset);
            int.TryParse(limitText, out int limit);
            int skip = 0, count;
            if (offset < 0 || limit < 0)
            {
                count = Math.Max(offset, limit);
            }
            else
            {
                skip = offset;
                count = limit;
            }
            count = Math.Max(1, Math.Min(count, 500));
            var now = MarketData.Now;
            var trades = MarketData.Trades(i, now.Date, now, skip + count);
            var response = new HqTradeDataResponse { PreClosePrice = MarketData.Px(MarketData.Stats(i).PreClose), Offset = skip };
            response.Data.AddRange(trades.Take(Math.Max(0, trades.Count - skip)).Select(t => new HqTradeDataVO
            {
                Time = t.Time.ToString("HH:mm:ss"),
                SecurityCode = code,
                Price = MarketData.Px(t.Price),
                Quantity = t.Qty.ToString(),
                Type = t.Side,
                Tp = "",
                TradeNumber = t.Id.ToString(),
                Id = t.Id
            }));
            return response;
        }

        private static HqBrokerListDataResponse BrokerList(Instrument i)
        {
            var (bids, asks) = MarketData.Book(i, 10);
            var list = new HqBrokerDataListVO();
            list.BidBrokerList.AddRange(bids.SelectMany(l => l.Brokers.Select(b => new HqBrokerDataVO { Level = l.Rank.ToString(), Item = b.ToString("0000"), Type = "B", Name = MarketData.BrokerName(b) })));
            list.AskBrokerList.AddRange(asks.SelectMany(l => l.Brokers.Select(b => new HqBrokerDataVO { Level = l.Rank.ToString(), Item = b.ToString("0000"), Type = "A", Name = MarketData.BrokerName(b) })));
            return new HqBrokerListDataResponse { Data = list };
        }

        /// <summary>
        /// type 2 day, 3 week, 4 month (read as the stand-in's choice; the client asks "2"); no corporate actions, so fqType changes nothing.
        /// </summary>
        private static HqHistoryQueryKlineResponse Kline(Instrument i, HqHistoryQueryKlineRequest request)
        {
            int.TryParse(request.Limit, out int limit);
            int.TryParse(request.Offset, out int offset);
            int minutes = request.Type == "3" ? 10080 : request.Type == "4" ? 43200 : 1440;
            var response = new HqHistoryQueryKlineResponse();
            response.Data.AddRange(MarketData.Bars(i, minutes, limit, offset).Select(b => new HqKlineDataVo
            {
                KlineDate = b.Time.ToString("yyyy-MM-dd"),
                Open = MarketData.Px(b.Open),
                High = MarketData.Px(b.High),
                Low = MarketData.Px(b.Low),
                Close = MarketData.Px(b.Close),
                PreClose = MarketData.Px(b.PreClose),
                Volume = b.Volume.ToString(),
                TurnOver = b.Turnover.ToString("0", MarketData.Inv)
            }));
            return response;
        }

        /// <summary>
        /// type 5 one-minute, 6 five, 7 fifteen, 8 thirty, 9 sixty minutes (the client asks "5").
        /// </summary>
        private static HqHistoryQueryMinuteResponse MinuteKline(Instrument i, HqHistoryQueryMinuteRequest request)
        {
            int.TryParse(request.Limit, out int limit);
            int.TryParse(request.Offset, out int offset);
            int minutes = request.Type == "6" ? 5 : request.Type == "7" ? 15 : request.Type == "8" ? 30 : request.Type == "9" ? 60 : 1;
            var response = new HqHistoryQueryMinuteResponse();
            response.Data.AddRange(MarketData.Bars(i, minutes, limit, offset).Select(b => new HqMinuteDataVo
            {
                MinuteDate = b.Time.ToString("MM-dd HH:mm") + " " + "日一二三四五六"[(int)b.Time.DayOfWeek],
                Open = MarketData.Px(b.Open),
                High = MarketData.Px(b.High),
                Low = MarketData.Px(b.Low),
                Close = MarketData.Px(b.Close),
                PreClose = MarketData.Px(b.PreClose),
                Volume = b.Volume.ToString(),
                TurnOver = b.Turnover.ToString("0", MarketData.Inv),
                MinuteLine = minutes.ToString()
            }));
            return response;
        }

        private static HqMinuteLineDataResponse TimeShare(Instrument i)
        {
            var day = MarketData.TradingDay(i);
            var response = new HqMinuteLineDataResponse { PreClosePrice = MarketData.Px(MarketData.DayBar(i, day.AddDays(-1)).Close) };
            response.Data.AddRange(MarketData.TimeShare(i).Select(b => new HqMinuteLineDataVo
            {
                KlineDateTime = b.Time.ToString("HH:mm"),
                Price = MarketData.Px(b.Close),
                Volume = b.Volume.ToString(),
                TrunOver = b.Turnover.ToString("0", MarketData.Inv)
            }));
            return response;
        }
    }
}
