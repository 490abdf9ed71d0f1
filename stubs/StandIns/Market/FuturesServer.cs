// Stand-in for H18, the futures market gRPC server (016 FuturesMarketService; FutureMarket QUERY/SUBSRIBE_URL/_PORT):
// the services GALMEZA.FutureMarket.Protubuf.Rpc.QueryMarketService (level 2, TOS, minute and day K-lines by day and
// by count, contract info, time-share chart) and SubMarketService (BuildConnection opens a push stream and hands its
// token in the response header "token"; Subscribe/Unsubscribe under that token; the stream then carries level 2, TOS
// and the current minute K-line of the subscribed contracts). The contracts are the futures of MarketData.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.FutureMarket.Protubuf.Rpc;

namespace StandIns.Market
{
    internal static class FuturesServer
    {
        private const string Name = "H18 futures gRPC";
        private const string QueryService = "GALMEZA.FutureMarket.Protubuf.Rpc.QueryMarketService";
        private const string SubService = "GALMEZA.FutureMarket.Protubuf.Rpc.SubMarketService";
        /// <summary>stream token -> subscribed (type, contract) -> last pushed mark</summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<(SubscribeType, string), string>> streams = new ConcurrentDictionary<string, ConcurrentDictionary<(SubscribeType, string), string>>();
        private static Server server;

        public static void Start(int port)
        {
            var query = ServerServiceDefinition.CreateBuilder();
            Unary<RequestL2, ResponseL2>(query, QueryService, "QueryLv2", r => Lv2(Find(r.Symbol)));
            Unary<RequestTos, ResponseTos>(query, QueryService, "QueryTos", r => TosList(Find(r.Symbol)));
            Unary<RequestKLineByDay, MinKLineChart>(query, QueryService, "QueryMinKLineByDay", r => MinByDay(Find(r.Symbol), r));
            Unary<RequestKLineByDay, DayKLineChart>(query, QueryService, "QueryDayKLineByDay", r => DayByDay(Find(r.Symbol), r));
            Unary<RequestKLineByLimit, MinKLineChart>(query, QueryService, "QueryMinKLineByLimit", r => MinChart(MarketData.Bars(Find(r.Symbol), 1, r.Size, r.Offset)));
            Unary<RequestKLineByLimit, DayKLineChart>(query, QueryService, "QueryDayKLineByLimit", r => DayChart(MarketData.Bars(Find(r.Symbol), 1440, r.Size, r.Offset)));
            Unary<RequestAllFuture, FullFutureInfo>(query, QueryService, "QueryFullFutureInfo", r => new FullFutureInfo { Datas = { MarketData.Futures.Select(Info) } });
            Unary<RequestFuture, FutureInfo>(query, QueryService, "QueryFutureInfo", r => Info(Find(r.Symbol)));
            Unary<RequestTimeChart, KLineTimeChart>(query, QueryService, "QueryKLineTimeSharingChart", r => TimeChart(Find(r.Symbol), r.Symbol));
            var sub = ServerServiceDefinition.CreateBuilder();
            Unary<SubscribeInitRequest, SubscribeInitResponse>(sub, SubService, "CreateSubscribeToken", r => new SubscribeInitResponse { Token = NewStream() });
            sub.AddMethod(Method<SubscribeBuilder, PushMarketData>(MethodType.ServerStreaming, SubService, "BuildConnection"), (ServerStreamingServerMethod<SubscribeBuilder, PushMarketData>)BuildConnection);
            Unary<SubscribeRequest, SubscribeResponse>(sub, SubService, "Subscribe", r => Subscribe(r.Token, r.Type, r.Symbol, true));
            Unary<UnsubscribeRequest, SubscribeResponse>(sub, SubService, "Unsubscribe", r => Subscribe(r.Token, r.Type, r.Symbol, false));
            server = new Server { Services = { query.Build(), sub.Build() }, Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) } };
            server.Start();
            Log.Info(Name, $"listening on 127.0.0.1:{port} (gRPC)");
        }

        private static Method<TReq, TResp> Method<TReq, TResp>(MethodType type, string service, string name)
            where TReq : class, IMessage<TReq>, new()
            where TResp : class, IMessage<TResp>, new()
        {
            var reqParser = new MessageParser<TReq>(() => new TReq());
            var respParser = new MessageParser<TResp>(() => new TResp());
            return new Method<TReq, TResp>(type, service, name, Marshallers.Create(m => m.ToByteArray(), reqParser.ParseFrom), Marshallers.Create(m => m.ToByteArray(), respParser.ParseFrom));
        }

        private static void Unary<TReq, TResp>(ServerServiceDefinition.Builder builder, string service, string name, Func<TReq, TResp> answer)
            where TReq : class, IMessage<TReq>, new()
            where TResp : class, IMessage<TResp>, new()
        {
            builder.AddMethod(Method<TReq, TResp>(MethodType.Unary, service, name), (UnaryServerMethod<TReq, TResp>)((request, context) => Task.FromResult(answer(request))));
        }

        /// <summary>
        /// An unknown contract is NotFound (the client turns that into null contract info).
        /// </summary>
        private static Instrument Find(string symbol)
        {
            var instrument = MarketData.Find(symbol);
            if (instrument == null || !instrument.IsFuture)
            {
                throw new RpcException(new Status(StatusCode.NotFound, "合约不存在:" + symbol));
            }
            return instrument;
        }

        #region query

        private static SideType Side(string side) => side == "A" ? SideType.Buy : side == "V" ? SideType.Sell : SideType.Not;

        private static IEnumerable<Level2> Levels(Instrument i)
        {
            var (bids, asks) = MarketData.Book(i, 10);
            return bids.Select(l => new Level2 { Rank = l.Rank, Side = SideType.Buy, Price = (float)l.Price, Number = l.Qty })
                .Concat(asks.Select(l => new Level2 { Rank = l.Rank, Side = SideType.Sell, Price = (float)l.Price, Number = l.Qty }));
        }

        private static ResponseL2 Lv2(Instrument i) => new ResponseL2 { Datas = { Levels(i) } };

        private static Tos ToTos(Trade t) => new Tos { Time = t.Time.ToString("yyyy-MM-dd HH:mm:ss"), Price = (float)t.Price, Number = t.Qty, Side = Side(t.Side) };

        /// <summary>The newest 50 trades of today, newest first.</summary>
        private static ResponseTos TosList(Instrument i)
        {
            var now = MarketData.Now;
            return new ResponseTos { Data = { MarketData.Trades(i, now.Date, now, 50).AsEnumerable().Reverse().Select(ToTos) } };
        }

        private static MinuteKLine Minute(Bar b) => new MinuteKLine { Time = b.Time.ToString("yyyy-MM-dd HH:mm:ss"), Open = (float)b.Open, High = (float)b.High, Low = (float)b.Low, Close = (float)b.Close, Vol = b.Volume, Turnover = (float)b.Turnover };

        private static MinKLineChart MinChart(IEnumerable<Bar> bars) => new MinKLineChart { Datas = { bars.Select(Minute) } };

        private static DayKLineChart DayChart(IEnumerable<Bar> bars) => new DayKLineChart
        {
            Datas = { bars.Select(b => new DayKLine { Date = b.Time.ToString("yyyy-MM-dd"), Open = (float)b.Open, High = (float)b.High, Low = (float)b.Low, Close = (float)b.Close, Vol = b.Volume, Turnover = b.Turnover }) }
        };

        private static (DateTime, DateTime) Days(RequestKLineByDay r, int maxDays)
        {
            var end = DateTime.ParseExact(r.EndDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var start = DateTime.ParseExact(r.StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            end = end > MarketData.Now.Date ? MarketData.Now.Date : end;
            return (start < end.AddDays(1 - maxDays) ? end.AddDays(1 - maxDays) : start, end);
        }

        /// <summary>Minute bars of the days asked (at most five), up to now.</summary>
        private static MinKLineChart MinByDay(Instrument i, RequestKLineByDay r)
        {
            var (start, end) = Days(r, 5);
            var now = MarketData.Now;
            var bars = new List<Bar>();
            for (var m = start; m < end.AddDays(1) && m <= now; m = m.AddMinutes(1))
            {
                var bar = MarketData.MakeBar(i, m, m.AddMinutes(1) < now ? m.AddMinutes(1) : now.AddSeconds(1));
                if (bar != null)
                {
                    bars.Add(bar);
                }
            }
            return MinChart(bars);
        }

        private static DayKLineChart DayByDay(Instrument i, RequestKLineByDay r)
        {
            var (start, end) = Days(r, 2000);
            var bars = new List<Bar>();
            for (var d = start; d <= end; d = d.AddDays(1))
            {
                bars.Add(MarketData.DayBar(i, d));
            }
            return DayChart(bars);
        }

        private static FutureInfo Info(Instrument i)
        {
            var s = MarketData.Stats(i);
            string Hours(int n) => n < i.Sessions.Length ? $"{i.Sessions[n].Start:hh\\:mm}-{i.Sessions[n].End:hh\\:mm}" : "";
            return new FutureInfo
            {
                Symbol = i.Code, Name = i.Name, Alias = i.Alias, MarketCode = "HKFE", InstrumentCode = i.Root, InstrStatus = "Trading",
                TradingHoursMorning = Hours(0), TradingHoursAfternoon = Hours(1), TradingHoursAfterHours = Hours(2),
                TradingHoursLastTradingDay = Hours(0) + "," + Hours(1), SymbolUnderlyingTicker = i.Underlying,
                ExpirationDate = i.Expiry.ToString("yyyyMMdd"), Exchange = "HKFE", CommodityTickSize = i.Tick,
                InitialMargin = i.InitialMargin, MaintenanceMargin = i.MaintenanceMargin, SellInitialMargin = i.InitialMargin, SellMaintenanceMargin = i.MaintenanceMargin,
                TradeCurrency = "HKD", ContractSize = i.ContractSize, OpenPrice = (float)s.Open, Volume = (int)Math.Min(s.Volume, int.MaxValue),
                TurnOver = (int)Math.Min(s.Turnover, int.MaxValue), PreClosePrice = (float)s.PreClose,
                HighPrice = (float)Math.Max(s.High, s.Open), LowPrice = (float)Math.Min(s.Low, s.Open),
                TotalShr = (100000 + (long)(MarketData.Hash(i.Seed, (ulong)s.Date.Ticks) % 50000)).ToString()
            };
        }

        private static KLineTimeChart TimeChart(Instrument i, string symbol)
        {
            var day = MarketData.TradingDay(i);
            var chart = new KLineTimeChart { Symbol = symbol, PreClosePrice = MarketData.DayBar(i, day.AddDays(-1)).Close, Datas = { MarketData.TimeShare(i).Select(Minute) } };
            chart.Times.AddRange(i.Sessions.Select(s => new TimeBucket { Start = day.Add(s.Start).ToString("yyyy-MM-dd HH:mm:ss"), End = day.Add(s.End).ToString("yyyy-MM-dd HH:mm:ss") }));
            return chart;
        }

        #endregion

        #region subscription

        private static string NewStream()
        {
            string token = Guid.NewGuid().ToString("N");
            streams[token] = new ConcurrentDictionary<(SubscribeType, string), string>();
            return token;
        }

        private static SubscribeResponse Subscribe(string token, SubscribeType type, string symbol, bool add)
        {
            if (token == null || !streams.TryGetValue(token, out var subscribed))
            {
                return new SubscribeResponse { Success = false, Message = "请先连接流" };
            }
            var instrument = MarketData.Find(symbol);
            if (instrument == null || !instrument.IsFuture)
            {
                return new SubscribeResponse { Success = false, Message = "合约不存在:" + symbol };
            }
            if (add)
            {
                subscribed[(type, symbol)] = type == SubscribeType.SubTos ? MarketData.TickOf(instrument, MarketData.Now).ToString() : "";
            }
            else if (!subscribed.TryRemove((type, symbol), out _))
            {
                return new SubscribeResponse { Success = false, Message = "未订阅:" + symbol };
            }
            Log.Info(Name, $"{(add ? "subscribe" : "unsubscribe")} {type} {symbol}");
            return new SubscribeResponse { Success = true, Message = "" };
        }

        /// <summary>
        /// The push stream: its token goes out in the response header "token"; every half second the changes of the
        /// subscribed contracts are written, until the client cancels.
        /// </summary>
        private static async Task BuildConnection(SubscribeBuilder request, IServerStreamWriter<PushMarketData> stream, ServerCallContext context)
        {
            string token = NewStream();
            var subscribed = streams[token];
            await context.WriteResponseHeadersAsync(new Metadata { { "token", token } });
            Log.Info(Name, "stream opened, token " + token);
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    foreach (var key in subscribed.Keys.ToList())
                    {
                        var instrument = MarketData.Find(key.Item2);
                        if (subscribed.TryGetValue(key, out string last))
                        {
                            subscribed[key] = await Push(stream, key.Item1, key.Item2, instrument, last);
                        }
                    }
                    await Task.Delay(500, context.CancellationToken);
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is OperationCanceledException || ex is InvalidOperationException || ex is RpcException)
            {
            }
            streams.TryRemove(token, out _);
            Log.Info(Name, "stream closed, token " + token);
        }

        private static async Task<string> Push(IServerStreamWriter<PushMarketData> stream, SubscribeType type, string symbol, Instrument i, string last)
        {
            var now = MarketData.Now;
            switch (type)
            {
                case SubscribeType.SubTos:
                    long lastK = long.Parse(last), k = MarketData.TickOf(i, now);
                    for (long n = Math.Max(lastK + 1, k - 49); n <= k; n++)
                    {
                        await stream.WriteAsync(new PushMarketData { Symbol = symbol, Tos = ToTos(MarketData.TradeAt(i, n)) });
                    }
                    return Math.Max(lastK, k).ToString();
                case SubscribeType.SubLv2:
                    var levels = new PushLevel2 { Items = { Levels(i) } };
                    string bookKey = levels.ToString();
                    if (bookKey != last)
                    {
                        await stream.WriteAsync(new PushMarketData { Symbol = symbol, Level2 = levels });
                    }
                    return bookKey;
                default:
                    var minute = now.Date.AddMinutes(Math.Floor(now.TimeOfDay.TotalMinutes));
                    var bar = MarketData.MakeBar(i, minute, now.AddSeconds(1));
                    if (bar == null)
                    {
                        return last;
                    }
                    var kline = Minute(bar);
                    string barKey = kline.ToString();
                    if (barKey != last)
                    {
                        await stream.WriteAsync(new PushMarketData { Symbol = symbol, Kline = kline });
                    }
                    return barKey;
            }
        }

        #endregion
    }
}
