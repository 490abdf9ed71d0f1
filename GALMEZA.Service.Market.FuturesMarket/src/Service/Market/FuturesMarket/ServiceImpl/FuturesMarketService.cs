/*
 * Client for a futures market-data server over two gRPC channels: one for request/response queries
 * (K-lines, Level2, time-and-sales, contract info, time-sharing charts), offered in async and
 * blocking forms, and one for a server-streaming push subscription. A background loop started by
 * the constructor connects the stream, reads a token from its response headers, replays every
 * subscription held in subscribeManager, raises Reconnect, then hands each pushed message to the
 * callbacks subscribeManager returns for its symbol and data type. If reading fails with an
 * RpcException after StopAsync set the state to Closed, the loop stops. Otherwise, and whenever
 * the stream simply ends, it marks the state Broken and reconnects. Subscribe and unsubscribe
 * calls update subscribeManager first, then send server requests carrying the current stream token
 * for the symbols it reports back; disposing the stream call is how other methods force a
 * reconnect and replay.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.FutureMarket.Protubuf.Rpc;
using GALMEZA.Service.Market.FuturesMarket.ClientImpl;
using GALMEZA.Service.Market.FuturesMarket.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.FuturesMarket.ServiceImpl
{
    public class FuturesMarketService : IFuturesMarketService
    {
        /// <summary>
        /// Raised after each successful stream connection, once every stored subscription has been
        /// replayed; it runs through Task.Run so handlers never block reading of the push stream.
        /// </summary>
        public event EventHandler Reconnect;
        /// <summary>
        /// Raised by every assignment to State, including one that repeats the current value.
        /// </summary>
        public event EventHandler<ConnectionState> StateChange;

        /// <summary>
        /// Starts as Connecting; the background loop moves it through Connecting, Open and Broken,
        /// and only StopAsync sets Closed.
        /// </summary>
        private ConnectionState _state = ConnectionState.Connecting;
        public ConnectionState State
        {
            get => _state;
            // The setter raises StateChange before logging, and it uses logger, so logger must be
            // set before anything assigns State.
            private set
            {
                _state = value;
                StateChange?.Invoke(this, _state);
                logger.LogInformation("行情状态变化:{}", value.ToString());
            }

        }

        //连接行情服务端的RPC流
        private Channel queryChannel;
        /// <summary>
        /// Channel used for the push stream and for the subscribe and unsubscribe requests.
        /// </summary>
        private Channel subscribeChanel;
        private QueryMarketService.QueryMarketServiceClient queryClient;
        private SubMarketService.SubMarketServiceClient subscribeClient;
        //订阅管理
        private readonly SubscribeManager subscribeManager = new SubscribeManager();
        /// <summary>
        /// The live push stream; it is replaced on each reconnect, and disposing it makes the
        /// listening loop's read fail, which starts a reconnect.
        /// </summary>
        private AsyncServerStreamingCall<PushMarketData> subscribeStreamCall;
        /// <summary>
        /// Token the server returns in the stream's response headers; every subscribe and
        /// unsubscribe request carries it. It is null while no stream is connected. It is volatile
        /// because the listening loop writes and clears it while callers on other threads read it.
        /// </summary>
        private volatile string rpcSubToken;
        //Logger
        private readonly ILogger<FuturesMarketService> logger;

        /// <summary>
        /// Wait-for-ready options: calls made with these wait for the channel to become ready
        /// instead of failing at once while it is still connecting.
        /// </summary>
        private readonly CallOptions waitReadyCall = new CallOptions().WithWaitForReady(true);

        public FuturesMarketService(FutureMarketOptions options, ILogger<FuturesMarketService> logger)
        {
            // Assigned first because starting the listening loop below sets State synchronously,
            // and the State setter writes to this logger.
            this.logger = logger;
            //连接行情服务端(请求与订阅各一个通道)
            queryChannel = new Channel(options.QueryHost.Address.ToString(), options.QueryHost.Port, ChannelCredentials.Insecure);
            subscribeChanel = new Channel(options.SubscibeHost.Address.ToString(), options.SubscibeHost.Port, ChannelCredentials.Insecure);
            queryClient = new QueryMarketService.QueryMarketServiceClient(queryChannel.Intercept(new RetryInterceptor()));
            // After both clients exist, the listening loop is started without being awaited, so
            // connecting begins during construction and StateChange may fire before any handler is
            // attached.
            subscribeClient = new SubMarketService.SubMarketServiceClient(subscribeChanel.Intercept(new RetryInterceptor()));
            //监听订阅流
            _ = ListeningDataAsync();
        }

        //重新订阅
        private async Task Resubscribe()
        {
            // Waits 500 ms, then flattens every subscribeManager entry into (type, symbol) pairs
            // and sends one subscribe request per pair. Any exception disposes the new stream
            // call, so the listening loop fails its read and goes round again to reconnect and
            // replay.
            try
            {
                await Task.Delay(500);
                var symbols = from m in subscribeManager
                              from symbol in m.Value.StockSymbols
                              select (type: m.Value.SubscribeType, symbol);

                foreach (var (stype, symbol) in symbols)
                {
                    await SendSubscribeMessageAsync(stype, symbol);
                }
                logger.LogInformation("重新订阅成功.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "重新订阅失败.");
                subscribeStreamCall.Dispose();
            }
        }

        /// <summary>
        /// Returns true at once when already Open. Otherwise it waits up to 30 seconds for the
        /// subscribe channel, replaces the stream call, and reads the "token" response header,
        /// matched case-insensitively. A missing token counts as failure. Failures are logged and
        /// return false without throwing; a timeout is logged as an error, anything else as
        /// information.
        /// </summary>
        public async Task<bool> TryConnectStreamAsync()
        {
            try
            {
                if (State == ConnectionState.Open)
                    return true;
                State = ConnectionState.Connecting;
                await subscribeChanel.ConnectAsync(DateTime.UtcNow.AddSeconds(30));
                subscribeStreamCall?.Dispose();
                subscribeStreamCall = subscribeClient.BuildConnection(new SubscribeBuilder());
                var headers = await subscribeStreamCall.ResponseHeadersAsync;
                rpcSubToken = headers.FirstOrDefault(m => m.Key.Equals("token", StringComparison.CurrentCultureIgnoreCase))?.Value;
                if (rpcSubToken == null)
                {
                    throw new Exception("未获取正确token");
                }
                State = ConnectionState.Open;
                return true;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Reached deadline"))
                {
                    logger.LogError(ex, "期货行情订阅流连接超时.");
                }
                else
                {
                    logger.LogInformation(ex, "尝试连接到期货行情订阅流失败,{0}", ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Runs for the life of the service. A failed connect is retried after 100 ms; a successful
        /// one is followed by replaying subscriptions and raising Reconnect before messages are
        /// read. A read error clears the token so subscribe calls stop sending until the next
        /// connect, except after StopAsync, when the loop exits.
        /// </summary>
        private async Task ListeningDataAsync()
        {
            while (true)
            {
                bool status = await TryConnectStreamAsync();
                if (status == false)
                {
                    await Task.Delay(100);
                    continue;
                }
                await Resubscribe();
                _ = Task.Run(() => Reconnect?.Invoke(this, new EventArgs()));
                var stream = subscribeStreamCall.ResponseStream;

                try
                {
                    while (await stream.MoveNext())
                    {
                        var pushdata = stream.Current;
                        _DispenseMessageAsync(pushdata);
                    }
                }
                catch (RpcException tex)
                {
                    if (State == ConnectionState.Closed)
                        break;
                    rpcSubToken = null;
                    logger.LogError("期行情数据流异常,{}", tex.Message);
                }
                State = ConnectionState.Broken;
            }
        }

        /// <summary>
        /// Runs synchronously on the reading loop. The try also covers GetMarketPushType, so an
        /// unknown data case is logged here and the stream keeps running. Because the catch sits
        /// outside the loop, a throwing callback stops delivery of that message to the callbacks
        /// after it.
        /// </summary>
        private void _DispenseMessageAsync(PushMarketData data)
        {
            try
            {
                var cloneList = subscribeManager.GetInvokes(data.Symbol, GetMarketPushType(data.DataCase));
                foreach (var invoke in cloneList)
                {
                    invoke(data);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "处理行情回调时出现错误,{}", ex.Message);
            }
        }

        public async Task<IEnumerable<MinuteKLine>> RequestKLineByLimitAsync(string symbol, int offset = 0, int size = 10)
        {
            var query = new RequestKLineByLimit
            {
                Symbol = symbol,
                Offset = offset,
                Size = size,
            };
            var resp = await queryClient.QueryMinKLineByLimitAsync(query, waitReadyCall);
            return resp.Datas;
        }

        /// <summary>
        /// Only the calendar day of each DateTime is sent, formatted as yyyy-MM-dd; the time of day
        /// is dropped.
        /// </summary>
        public async Task<IEnumerable<MinuteKLine>> RequestKLineByDayAsync(string symbol, DateTime startDate, DateTime endDate)
        {
            var query = new RequestKLineByDay
            {
                Symbol = symbol,
                StartDate = startDate.ToString("yyyy-MM-dd"),
                EndDate = endDate.ToString("yyyy-MM-dd")
            };
            var resp = await queryClient.QueryMinKLineByDayAsync(query, waitReadyCall);
            return resp.Datas;
        }

        public async Task<IEnumerable<DayKLine>> RequestDayKLineByLimitAsync(string symbol, int offset = 0, int size = 10)
        {
            var query = new RequestKLineByLimit
            {
                Symbol = symbol,
                Offset = offset,
                Size = size,
            };
            var resp = await queryClient.QueryDayKLineByLimitAsync(query, waitReadyCall);
            return resp.Datas;
        }

        public async Task<IEnumerable<Level2>> RequestLevel2Async(string symbol)
        {
            var query = new RequestL2 { Symbol = symbol };
            // This call uses the default call options rather than waitReadyCall.
            var resp = await queryClient.QueryLv2Async(query);
            return resp.Datas;
        }


        public async Task<IEnumerable<Tos>> RequestTosAsync(string symbol)
        {
            var query = new RequestTos { Symbol = symbol };
            var resp = await queryClient.QueryTosAsync(query, waitReadyCall);
            return resp.Data;
        }

        public async Task<IEnumerable<FutureInfo>> RequestFutureInfoAsync()
        {
            var resp = await queryClient.QueryFullFutureInfoAsync(new RequestAllFuture(), waitReadyCall);
            return resp.Datas;
        }

        /// <summary>
        /// A NotFound reply becomes null; any other RpcException reaches the caller.
        /// </summary>
        public async Task<FutureInfo> RequestFutureInfoAsync(string symbol)
        {
            var query = new RequestFuture { Symbol = symbol };
            try
            {
                return await queryClient.QueryFutureInfoAsync(query, waitReadyCall);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.NotFound)
            {
                return null;
            }
        }

        public async Task<TimeSharingChart> RequestTimeSharingChartAsync(string symbol)
        {
            var query = new RequestTimeChart { Symbol = symbol };
            var resp = await queryClient.QueryKLineTimeSharingChartAsync(query, waitReadyCall);
            // The previous close is converted to decimal, and each time bucket's start and end
            // strings are parsed with DateTime.Parse into a (start, end) tuple.
            return new TimeSharingChart
            {
                Symbol = resp.Symbol,
                Datas = resp.Datas,
                PerClosePrice = Convert.ToDecimal(resp.PreClosePrice),
                TimeBuckets = resp.Times.Select(m => (DateTime.Parse(m.Start), DateTime.Parse(m.End))).ToArray()
            };
        }

        //订阅K线(异步)
        public Task<ISubscribeCert> SubscribeKLineAsync(KLineSubscribe subscribe) => SubscribeAsync(subscribe);
        //订阅Level2(异步)
        public Task<ISubscribeCert> SubscribeLevel2Async(Level2Subscribe subscribe) => SubscribeAsync(subscribe);
        //订阅TOs(异步)
        public Task<ISubscribeCert> SubscribeTosAsync(TosSubscribe subscribe) => SubscribeAsync(subscribe);

        /// <summary>
        /// Rejects a subscription without a Certificate, then registers Unsubscribe as the cert's
        /// unsubscribe action. Re-submitting the same subscription object returns early. A
        /// different subscription under the same certificate has its old certificate disposed
        /// before the new one is added. Only the symbols that Add reports are sent to the server,
        /// one request each, and their results are not checked.
        /// </summary>
        private async Task<ISubscribeCert> SubscribeAsync(SubscribeBase subscribe)
        {
            if (subscribe.Certificate == null)
            {
                throw new ArgumentNullException("Certificate", "退订Token不能为空");
            }

            //设置注册回调退订订阅Action
            subscribe.SubscribeCert.SetUnscribeAction(Unsubscribe);

            if (subscribeManager.Find(subscribe.Certificate, out var oldSubscribe))
            {
                if (oldSubscribe == subscribe)
                    return subscribe.Certificate;
                //卸载掉之前的订阅  不需要退订  找到新的订阅即可
                oldSubscribe.Certificate.Dispose();
            }
            if (subscribeManager.Add(subscribe, out var unScbscribeItems))
            {
                foreach (var symbol in unScbscribeItems)
                {
                    await SendSubscribeMessageAsync(subscribe.SubscribeType, symbol);
                }
            }
            return subscribe.Certificate;
        }
        /// <summary>
        /// Returns false without sending while no stream token exists; the symbol stays in
        /// subscribeManager, so Resubscribe sends it after the next connect.
        /// </summary>
        private async Task<bool> SendSubscribeMessageAsync(SubscribeType type, string symbol)
        {
            if (rpcSubToken == null)
                return false;

            var msg = new SubscribeRequest
            {
                Symbol = symbol,
                Token = rpcSubToken,
                Type = type
            };
            var resp = await subscribeClient.SubscribeAsync(msg, waitReadyCall);//订阅行情数据
            if (!resp.Success)
            {
                logger.LogError("期货订阅失败," + resp.Message);
                // A reply asking to connect the stream first disposes the stream call, which
                // drives the listening loop through reconnect and a full replay.
                if (resp.Message.Contains("先连接流"))
                {
                    subscribeStreamCall.Dispose();//触发重新连接订阅
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null cert is ignored. Unsubscribe requests go out only for the symbols Remove reports,
        /// using the removed subscription's type.
        /// </summary>
        public async Task UnsubscribeAsync(ISubscribeCert cert)
        {
            if (cert == null)
                return;
            if (subscribeManager.Remove(cert, out var waitItem, out var unsubscribeItems))
            {
                foreach (var symbol in unsubscribeItems)
                {
                    await SendUnsubscribeAync(waitItem.SubscribeType, symbol);
                }
            }
        }
        private async Task SendUnsubscribeAync(SubscribeType type, string symbol)
        {
            // With no token nothing is sent, but the subscription has already been removed from
            // subscribeManager, so the next replay leaves it out.
            if(rpcSubToken == null)
                return;

            var msg = new UnsubscribeRequest
            {
                Symbol = symbol,
                Token = rpcSubToken,
                Type = type,
            };
            var resp = await subscribeClient.UnsubscribeAsync(msg, waitReadyCall);//退订行情数据
            if (!resp.Success)
            {
                logger.LogError($"在退订[{type}:{symbol}]时,发生错误:{resp.Message}");
                if (resp.Message.Contains("先连接流"))
                {
                    subscribeStreamCall.Dispose();//触发重新连接订阅
                }
            }
        }

        //停止
        public Task StopAsync()
        {
            // Closed is set before disposing the stream so the listening loop, seeing the
            // resulting RpcException, exits instead of reconnecting.
            State = ConnectionState.Closed;
            subscribeStreamCall?.Dispose();
            return Task.WhenAll(queryChannel.ShutdownAsync(), subscribeChanel.ShutdownAsync());
        }
        /// <summary>
        /// Maps the pushed message's oneof case to the CLR type subscribeManager uses as a key;
        /// note Level2 pushes map to PushLevel2, not Level2. None and any other case throw.
        /// </summary>
        private Type GetMarketPushType(PushMarketData.DataOneofCase dataCase)
        {
            switch (dataCase)
            {
                case PushMarketData.DataOneofCase.Kline:
                    return typeof(MinuteKLine);
                case PushMarketData.DataOneofCase.Level2:
                    return typeof(PushLevel2);
                case PushMarketData.DataOneofCase.Tos:
                    return typeof(Tos);
                default:
                    throw new InvalidCastException($"{typeof(PushMarketData.DataOneofCase).Name}:{dataCase}转换未实现");
            }
        }

        /// <summary>
        /// Blocking counterparts of the async queries follow; they block the calling thread until
        /// the server replies.
        /// </summary>
        public IEnumerable<Tos> RequestTos(string symbol)
        {
            var query = new RequestTos { Symbol = symbol };
            var resp = queryClient?.QueryTos(query, waitReadyCall);
            return resp?.Data;
        }

        public IEnumerable<Level2> RequestLevel2(string symbol)
        {
            var query = new RequestL2 { Symbol = symbol };
            var resp = queryClient?.QueryLv2(query, waitReadyCall);
            return resp?.Datas;
        }

        public IEnumerable<MinuteKLine> RequestKLineByLimit(string symbol, int offset = 0, int size = 10)
        {
            var query = new RequestKLineByLimit
            {
                Symbol = symbol,
                Offset = offset,
                Size = size,
            };
            var resp = queryClient?.QueryMinKLineByLimit(query, waitReadyCall);
            return resp?.Datas;
        }

        public IEnumerable<MinuteKLine> RequestKLineByDay(string symbol, DateTime startDate, DateTime endDate)
        {
            var query = new RequestKLineByDay
            {
                Symbol = symbol,
                StartDate = startDate.ToString("yyyy-MM-dd"),
                EndDate = endDate.ToString("yyyy-MM-dd")
            };
            var resp = queryClient?.QueryMinKLineByDay(query, waitReadyCall);
            return resp?.Datas;
        }

        public IEnumerable<DayKLine> RequestDayKLineByLimit(string symbol, int offset = 0, int size = 10)
        {
            var query = new RequestKLineByLimit
            {
                Symbol = symbol,
                Offset = offset,
                Size = size,
            };
            var resp = queryClient?.QueryDayKLineByLimit(query, waitReadyCall);
            return resp?.Datas;
        }

        /// <summary>
        /// Unlike the other blocking queries this one uses the default call options rather than
        /// waitReadyCall.
        /// </summary>
        public IEnumerable<FutureInfo> RequestFutureInfo()
        {
            var resp = queryClient?.QueryFullFutureInfo(new RequestAllFuture());
            return resp?.Datas;
        }

        /// <summary>
        /// As in the async form, NotFound becomes null and other RpcExceptions propagate.
        /// </summary>
        public FutureInfo RequestFutureInfo(string symbol)
        {
            var query = new RequestFuture { Symbol = symbol };
            try
            {
                return queryClient?.QueryFutureInfo(query, waitReadyCall);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.NotFound)
            {
                return null;
            }
        }

        public TimeSharingChart RequestTimeSharingChart(string symbol)
        {
            var query = new RequestTimeChart { Symbol = symbol };
            var resp = queryClient?.QueryKLineTimeSharingChart(query, waitReadyCall);
            if (resp == null)
                return null;
            return new TimeSharingChart
            {
                Symbol = resp.Symbol,
                Datas = resp.Datas,
                PerClosePrice = Convert.ToDecimal(resp.PreClosePrice),
                TimeBuckets = resp.Times.Select(m => (DateTime.Parse(m.Start), DateTime.Parse(m.End))).ToArray()
            };
        }

        //订阅TOs
        public ISubscribeCert SubscribeTos(TosSubscribe subscribe) => Subscribe(subscribe);
        //订阅Level2
        public ISubscribeCert SubscribeLevel2(Level2Subscribe subscribe) => Subscribe(subscribe);
        //订阅KLine
        public ISubscribeCert SubscribeKLine(KLineSubscribe subscribe) => Subscribe(subscribe);

        /// <summary>
        /// Same registration steps as SubscribeAsync, but the subscribe requests run synchronously
        /// and their failures surface as exceptions. By the time one is thrown, the subscription is
        /// already stored in subscribeManager.
        /// </summary>
        private ISubscribeCert Subscribe(SubscribeBase subscribe)
        {
            if (subscribe.Certificate == null)
            {
                throw new ArgumentNullException("Certificate", "退订Token不能为空");
            }

            //设置注册回调退订订阅Action
            subscribe.SubscribeCert.SetUnscribeAction(Unsubscribe);

            if (subscribeManager.Find(subscribe.Certificate, out var oldSubscribe))
            {
                if (oldSubscribe == subscribe)
                    return subscribe.Certificate;
                //卸载掉之前的订阅  不需要退订  找到新的订阅即可
                oldSubscribe.Certificate.Dispose();
            }
            if (subscribeManager.Add(subscribe, out var unScbscribeItems))
            {
                SendSubscribeMessage(subscribe.SubscribeType, unScbscribeItems);
            }
            return subscribe.Certificate;
        }

        /// <summary>
        /// Also the action registered on each subscription's cert, so unsubscribing through the
        /// cert takes this blocking path.
        /// </summary>
        public void Unsubscribe(ISubscribeCert cert)
        {
            if (subscribeManager.Remove(cert, out var waitItem, out var unsubscribeItems))
            {
                foreach (var symbol in unsubscribeItems)
                {
                    SendUnsubscribe(waitItem.SubscribeType, symbol);
                }
            }
        }

        private void SendUnsubscribe(SubscribeType type, string symbol)
        {
            if (rpcSubToken == null)
                return;

            var msg = new UnsubscribeRequest
            {
                Symbol = symbol,
                Token = rpcSubToken,
                Type = type,
            };
            // The request is not sent if subscribeClient is null.
            if (subscribeClient == null)
                return;
            var resp = subscribeClient.Unsubscribe(msg, waitReadyCall);//退订行情数据
            if (!resp.Success)
            {
                logger.LogError($"在退订[{type}:{symbol}]时,发生错误:{resp.Message}");
            }
        }

        /// <summary>
        /// Sends one request per symbol and skips everything while no token exists. If symbols
        /// holds exactly one entry, a failure throws MarketServiceException at once. Otherwise
        /// every symbol is tried, failures are collected, and one AggregateException is thrown at
        /// the end; for example, three symbols with two rejected give an AggregateException holding
        /// two exceptions.
        /// </summary>
        private void SendSubscribeMessage(SubscribeType type, IEnumerable<string> symbols)
        {
            if (subscribeClient == null || rpcSubToken == null)
                return;
            List<MarketServiceException> exceptions = null;
            foreach (var symbol in symbols)
            {
                var msg = new SubscribeRequest
                {
                    Symbol = symbol,
                    Token = rpcSubToken,
                    Type = type
                };
                var resp = subscribeClient.Subscribe(msg, waitReadyCall);//订阅行情数据
                if (!resp.Success)
                {
                    var ex = new MarketServiceException(resp.Message);
                    // symbols is enumerated again here to count it, on each failure.
                    if (symbols.Count() == 1)
                        throw ex;
                    if (exceptions == null)
                        exceptions = new List<MarketServiceException>();
                    exceptions.Add(ex);
                }
            }
            if (exceptions != null)
            {
                throw new AggregateException("在订阅期货行情时出现一个或多个错误", exceptions);
            }
        }
    }
}
