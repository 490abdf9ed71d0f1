/*
 * Serves Hong Kong market data from one lazily created shared instance. It wires a platform
 * client, a request client, a subscribe client and a value-added client, and starts them in its
 * constructor. Caller requests for basic data, the ten-level book, trade ticks, brokers and charts
 * become protobuf requests with an id. Each request is recorded so a two-second timer can resend
 * it until a success response removes the record. Responses and push notifications are decoded
 * into L2, Tos, KPt, MinPt, HKStockInfo and broker dictionaries. Along the way the latest trade
 * price, basic data and order book are cached, and the L2Recived event is raised.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Market.StockMarket.MarketCache;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Market.StockMarket.PushMarketDelay;
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket
{
    public class HsMarket : IMarketMsg
    {
        #region 属性

        //行情在线状态
        private bool isMarketOnline = false;
        /// <summary>
        /// Reports online only when both the request client and the subscribe client report
        /// Connected; the setter ignores the assigned value.
        /// </summary>
        public bool IsMarketOnline { get => requestClient.Connected && subscribeClient.Connected; set { } }

        /// <summary>
        /// 平台客户端
        /// </summary>
        public ITellezaPlatClient tellezaPlatClient;
        /// <summary>
        /// 请求客户端
        /// </summary>
        public ITellezaRequestClient requestClient;
        /// <summary>
        /// 订阅客户端
        /// </summary>
        public ITellezaSubscribeClient subscribeClient { get; set; }

        /// <summary>
        /// 登录
        /// </summary>
        private static IStockMarketLogin login = new MarketLogin();


        /// <summary>
        /// 经纪商编号和名称映射
        /// </summary>
        public static Dictionary<string, string> BrokerNameMap { get; set; }
        /// <summary>
        /// 最新tos记录缓存
        /// </summary>
        public ConcurrentDictionary<string, decimal> tosCachDic { get; set; }
        /// <summary>
        /// 基础数据缓存
        /// </summary>
        public ConcurrentDictionary<string, HKStockInfo> basicDataCachDic { get; set; }


        //业务扩展对象
        private TellezaValueAddedClient valueAddedClient;
        /// <summary>
        /// 空的十档买盘
        /// </summary>
        private List<L2> buyL2InitList;
        /// <summary>
        /// 空的十档卖盘
        /// </summary>
        private List<L2> sellL2InitList;
        /// <summary>
        /// 重新请求行情定时器
        /// </summary>
        private Timer timerReGetMarket;
        /// <summary>
        /// 日志打印
        /// </summary>
        private ConcurrentDictionary<string, DateTime> tosLogDic = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// 请求记录
        /// </summary>
        private ConcurrentDictionary<string, MarketRequestRecord> marketRequestRecordDic = new ConcurrentDictionary<string, MarketRequestRecord>();
        /// <summary>
        /// 缓存
        /// </summary>
        private IMarketCacheServer marketCacheServer = MarketCacheServer.Instance;
        /// <summary>
        /// 保活时间
        /// </summary>
        private DateTime keepSidActiveTime = DateTime.Now;
        /// <summary>
        /// 发送或订阅异常等待队列
        /// </summary>
        private IPushMarketDelayServer pushMarketDelayServer;

        /// <summary>
        /// Lock held by RecordTosLog so the check-then-write on tosLogDic per symbol happens as one
        /// step.
        /// </summary>
        private object RecordTosLogObj = new object();
        /// <summary>
        /// Guards creation of the single instance in GetInstance.
        /// </summary>
        private static readonly object _lock = new object();

        //私有静默请求L2缓存对列
        private HashSet<string> subSet = new HashSet<string>();
        
        #endregion



        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="marketConfigServer"></param>
        /// <param name="tellezaPlatClient"></param>
        /// <param name="requestClient"></param>
        /// <param name="subscribeClient"></param>
        private HsMarket(MarketConfigServer marketConfigServer, ITellezaPlatClient tellezaPlatClient, ITellezaRequestClient requestClient, ITellezaSubscribeClient subscribeClient)
        {
            // Steps run in order: the caches and client fields are set up, each client is started,
            // and only then are the event handlers attached and the empty book rows built.
            pushMarketDelayServer = PushMarketDelayServer.Instance;


            //间隔定时器
            timerReGetMarket = new Timer(RefreshReGetMarket, null, 4000, 2000);

            //内存缓存
            tosCachDic = new ConcurrentDictionary<string, decimal>();
            basicDataCachDic = new ConcurrentDictionary<string, HKStockInfo>();

            this.tellezaPlatClient = tellezaPlatClient;
            this.requestClient = requestClient;
            this.subscribeClient = subscribeClient;

            valueAddedClient = new TellezaValueAddedClient();

            //初始化HsPlatClient
            tellezaPlatClient.RefrashIpAndReStartServer();


            //初始化HsRequestClient
            requestClient.Start();
            //初始化HsSubscribeClient
            subscribeClient.Start();


            // The value-added client must be started here because its
            // Lv2SwitchRequestSuccsessEvent and l2PermissionQueue are used by the handlers
            // attached below.
            valueAddedClient.Start();

            // Both null-payload events from the request and subscribe clients end up queuing a
            // timestamp on the value-added client's l2PermissionQueue.
            requestClient.payloadResponseNullEvent += RequestClient_PayloadResponseNullEvent;
            subscribeClient.payloadResponseNullEvent += SubscribeClient_PayloadResponseNullEvent;
            valueAddedClient.Lv2SwitchRequestSuccsessEvent += ValueAddedClient_Lv2SwitchRequestSuccsessEvent;


            // Builds the shared ten-row bid and ask placeholders that DoNotifyMessage returns for
            // empty order book notifications.
            InitL2List();
        }

        #endregion

        #region 外部接口

        /// <summary>
        /// 获取实例
        /// </summary>
        public static HsMarket Instance
        {
            get
            {
                return GetInstance();
            }
        }

        private static HsMarket _instance;
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once built, and the inner
        /// test stops two racing threads from both running the private constructor.
        /// </summary>
        private static HsMarket GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new HsMarket(MarketConfigServer.Instance, new TellezaPlatClient(), new TellezaRequestClient(), new TellezaSubscribeClient());
                    }
                }
            }

            return _instance;
        }

        /// <summary>
        /// L2权限切换成功后重新订阅
        /// </summary>
        private void ValueAddedClient_Lv2SwitchRequestSuccsessEvent(object sender, EventArgs e)
        {
            // After a level-2 permission switch succeeds, every existing subscription is sent
            // again through the subscribe client.
            subscribeClient.ReSubscribeAll();
        }

        /// <summary>
        /// 请求回报数据为空
        /// </summary>
        private async void RequestClient_PayloadResponseNullEvent(object sender, EventArgs e)
        {
            // Waits 50 ms, then queues the current time on the value-added client's
            // l2PermissionQueue; as an async void handler, any exception here is not seen by the
            // raiser of the event.
            await Task.Delay(50);
            valueAddedClient.l2PermissionQueue.Enqueue(DateTime.Now);
        }

        /// <summary>
        /// 订阅回报数据为空
        /// </summary>
        private async void SubscribeClient_PayloadResponseNullEvent(object sender, EventArgs e)
        {
            await Task.Delay(50);
            valueAddedClient.l2PermissionQueue.Enqueue(DateTime.Now);
        }

        /// <summary>
        /// 重新请求行情方法
        /// </summary>
        private async void RefreshReGetMarket(object state)
        {
            // At most once every 30 minutes, a basic-data request for a fixed symbol is sent so
            // the session stays in use; its response still passes through DoResponseMessage, which
            // caches the basic data.
            if ((DateTime.Now - keepSidActiveTime).TotalMinutes > 30)
            {
                //保活请求
                Instance.GetMsg(GetStockBasic, MarketType.HK, "00700.HK", MsgType.BasicData);
                keepSidActiveTime = DateTime.Now;
            }

            if (marketRequestRecordDic.Values == null) return;
            // Resends each recorded request whose age is over 5 and under 20 seconds, 200 ms
            // apart. Records are dropped only by a success response in DoResponseMessage, so a
            // request 8 seconds old is resent on every tick until it succeeds. Once a record is 20
            // seconds old it is no longer resent.
            foreach (var item in marketRequestRecordDic.Values)
            {
                //超过5秒又小于20秒
                var t = (DateTime.Now - item.requestTime).TotalSeconds;
                if (t > 5 && t < 20)
                {
                    var pb = item.GetPbRequest();
                    requestClient.BeginSend(pb, item.callback);
                    await Task.Delay(200);
                }
            }

        }

        /// <summary>
        /// Callback for the keep-alive request in RefreshReGetMarket; it does nothing with the
        /// result.
        /// </summary>
        private void GetStockBasic(object arg1, object arg2)
        {
        }
        #endregion

        /// <summary>
        /// 初始化空的十档买卖盘
        /// </summary>
        private void InitL2List()
        {
            buyL2InitList = new List<L2>();
            sellL2InitList = new List<L2>();

            // Each of the ten rows has zero broker, zero size and price "0.000", with buy values
            // in one list and sell values in the other; Level is left at its default.
            for (int i = 0; i < 10; i++)
            {
                //买单
                var l2 = new L2();
                l2.BidBroker = "0";
                l2.BidSize = "0";
                l2.BidPrice = "0.000";
                buyL2InitList.Add(l2);
                //卖单
                l2 = new L2();
                l2.AskBroker = "0";
                l2.AskSize = "0";
                l2.AskPrice = "0.000";
                sellL2InitList.Add(l2);
            }
        }


        public static void CloseHSMarket()
        {
            try
            {
                // Reading Instance creates the singleton if none exists yet; the four clients are
                // then stopped in order, and any exception is logged instead of thrown.
                if (HsMarket.Instance != null)
                {
                    HsMarket.Instance.tellezaPlatClient.Stop();
                    HsMarket.Instance.requestClient.Stop();
                    HsMarket.Instance.subscribeClient.Stop();
                    HsMarket.Instance.valueAddedClient.Stop();
                }

            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("关闭行情服务异常:{0}", ex));
            }

        }
        #region 提供给上层的接口功能（请求功能）


        /// <summary>
        /// 获取品种的消息(一次性请求)
        /// </summary>
        public void GetMsg(Action<object, object> action, MarketType area, string symbol, MsgType type)
        {
            string requestId = type + symbol;//每个消息的ID

            string symbolType = string.Empty;
            string flag = string.Empty;
            // Maps the market area to the data-type code sent with the request; any other area
            // leaves an empty string.
            switch (area)
            {
                case MarketType.HK:
                    symbolType = "10000";//香港
                    break;
                case MarketType.HKIndex:
                    symbolType = "10001";
                    break;
                case MarketType.HKLever:
                    symbolType = "20000";//杠杆
                    break;
            }

            //请求方法委托
            Action<PBResponse> method = response =>
            {
                // The caller's action runs only when the decoded result is not null, so a false
                // result from a missing payload still reaches it, while error codes and unhandled
                // response types do not.
                var data = DoResponseMessage(response);
                if (data.Item1 != null)
                { //成功请求到数据才回调
                    action(data.Item1, data.Item2);
                }
            };

            switch (type)
            {
                case MsgType.TOS:
                    // Several comma-separated symbols become one TOS request each, and only the
                    // request for the last symbol carries the callback. For "00700.HK,00005.HK"
                    // only the second request's response reaches action.
                    var argsSymbols = symbol.Split(',');
                    for (int i = 0; i < argsSymbols.Length; i++)
                    {
                        RequestTos(symbolType, argsSymbols[i], -1, 20, i == argsSymbols.Length - 1 ? method : null);
                    }
                    break;
                case MsgType.L2:
                    RequestL2(symbolType, symbol, method);
                    break;
                case MsgType.BasicData:
                    RequestBasicData(symbolType, symbol, method);
                    break;
                case MsgType.Broker:
                    RequestBroker(symbolType, symbol, method);
                    break;
                case MsgType.BrokerName:
                    RequestBrokerName(method);
                    break;
                case MsgType.Kline:
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 获取图表
        /// </summary>
        public void GetChartMsg(Action<object, object> action, MarketType area, string symbol, MsgType type, int SymbolType, FqType fqType = FqType.Prev, int limit = 0, int offset = 0)
        {
            // For HK the caller's SymbolType number is used as the data type, for HKLever a fixed
            // code is used, and any other area sends an empty string.
            string symbolType = string.Empty;
            switch (area)
            {
                case MarketType.HK:
                    symbolType = SymbolType.ToString();
                    break;
                case MarketType.HKLever:
                    symbolType = "20000";//杠杆
                    break;
            }

            //方法委托
            Action<PBResponse> method = (response) =>
            {
                var res = DoResponseMessage(response);//核心业务逻辑
                object resualt = res.Item1;
                object ext = res.Item2;
                // A false result means the response carried no payload: a warning is logged, the
                // cached SID value is cleared and SID is read again, which the inline note marks
                // as refreshing the validation.
                if (resualt is bool && !(bool)resualt)
                {
                    Logger.Singleton.Warn("请求行情没有返回数据,请求ID为：" + ext?.ToString());
                    HsLogin.Instance.loginSidValue = null;
                    var sid = HsLogin.Instance.SID;//刷新验证
                }
                // Unlike GetMsg, the action here is called for every response, including null
                // results from error codes.
                action(resualt, ext);//回调
            };
            switch (type)
            {
                case MsgType.Kline:
                    RequestKLine(symbolType, symbol, (int)fqType, limit, offset, method);
                    break;
                case MsgType.MinKline:
                    RequestMinKLine(symbolType, symbol, (int)fqType, limit, offset, method);
                    break;
                case MsgType.TimeShare:
                    RequestTimeShare(symbolType, symbol, method);
                    break;
            }
        }


        /// <summary>
        /// 订阅
        /// </summary>
        public void SubscribeMsg(Action<object, object> action, MarketType area, string symbols, MsgType type)
        {
            // A four-argument call binds to this overload rather than the one with the optional
            // cert, because C# prefers the candidate that needs no default arguments.
            string[] symbolArray = symbols.Split(',');
            Action<IMessage> method = (message) =>
            {
                var res = DoNotifyMessage(message);//执行核心操作
                if (res.Item1 != null)//有数据才回调
                {
                    action(res.Item1, res.Item2);
                }
            };

            Subscribe sub;
            // TOS and TOSBatchAf both subscribe to the after-batch ticker type; TimeShare is not
            // accepted here and falls to the exception.
            switch (type)
            {
                case MsgType.TOS:
                    sub = new Subscribe(NotifyMsgType.TradeTickerAfBatchMsgType, symbolArray, method);
                    break;
                case MsgType.TOSBatchAf:
                    sub = new Subscribe(NotifyMsgType.TradeTickerAfBatchMsgType, symbolArray, method);
                    break;
                case MsgType.TOSBatchBf:
                    sub = new Subscribe(NotifyMsgType.TradeTickerBfBatchMsgType, symbolArray, method);
                    break;
                case MsgType.L2:
                    sub = new Subscribe(NotifyMsgType.OrderBookerFullMsgType, symbolArray, method);
                    break;
                case MsgType.Statistics:
                    sub = new Subscribe(NotifyMsgType.StatisticsMsgType, symbolArray, method);
                    break;
                case MsgType.Broker:
                    sub = new Subscribe(NotifyMsgType.BrokerQueueMsgType, symbolArray, method);
                    break;
                default:
                    throw new InvalidOperationException("不支持当前通知类型的订阅");
            }
            //发送订阅包
            subscribeClient.Subscribe(sub, type);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        public ISubscribeCert SubscribeMsg(Action<object, object> action, MarketType area, string symbols, MsgType type, ISubscribeCert cert = null)
        {
            // Same as the overload above but also takes and returns a subscription certificate,
            // and supports TimeShare and LeverTimeShare through the order-book message type.
            string[] symbolArray = symbols.Split(',');
            Action<IMessage> method = (message) =>
            {
                // The receive timestamp is taken before any decoding, so the delay recorded later
                // does not include the time spent in DoNotifyMessage or in the caller's action.
                long a = (long)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();//客户端收到时间戳
                var res = DoNotifyMessage(message);

                if (res.Item1 != null)
                {
                    action(res.Item1, res.Item2);
                }

                //推送时延
                PushMessgeTime pushMessgeTime = new PushMessgeTime()
                {
                    message = message,
                    clientReciverTime = a
                };
                // Every notification, including ones that decode to null, is queued with its
                // receive time for the push-delay server.
                pushMarketDelayServer.pBNotifyQueue.Enqueue(pushMessgeTime);

            };

            Subscribe sub;
            switch (type)
            {
                case MsgType.TimeShare:
                    sub = new Subscribe(NotifyMsgType.OrderBookerMsgType, symbolArray, method, cert);
                    break;
                case MsgType.LeverTimeShare:
                    sub = new Subscribe(NotifyMsgType.OrderBookerMsgType, symbolArray, method, cert);
                    break;
                case MsgType.TOS:
                    sub = new Subscribe(NotifyMsgType.TradeTickerAfBatchMsgType, symbolArray, method, cert);//TradeTickerAfList
                    break;
                case MsgType.TOSBatchAf:
                    sub = new Subscribe(NotifyMsgType.TradeTickerAfBatchMsgType, symbolArray, method, cert);
                    break;
                case MsgType.TOSBatchBf:
                    sub = new Subscribe(NotifyMsgType.TradeTickerBfBatchMsgType, symbolArray, method, cert);
                    break;
                case MsgType.L2:
                    sub = new Subscribe(NotifyMsgType.OrderBookerFullMsgType, symbolArray, method, cert);
                    break;
                case MsgType.Statistics:
                    sub = new Subscribe(NotifyMsgType.StatisticsMsgType, symbolArray, method, cert);
                    break;
                case MsgType.Broker:
                    sub = new Subscribe(NotifyMsgType.BrokerQueueMsgType, symbolArray, method, cert);
                    break;
                default:
                    throw new InvalidOperationException("不支持当前通知类型的订阅");
            }
            // The certificate returned by the subscribe client is what UnsubscribMsg later needs.
            return subscribeClient.Subscribe(sub, type);
        }


        /// <summary>
        /// 退订
        /// </summary>
        public void UnsubscribMsg(ISubscribeCert cert)
        {
            // Removes the subscription identified by the certificate from the subscribe client.
            subscribeClient.Unsubscribe(cert);
        }

        #endregion

        #region 消息处理


        /// <summary>
        /// 处理请求回报
        /// </summary>
        /// <param name="pb"></param>
        /// <returns></returns>
        public (object, object) DoResponseMessage(PBResponse pb)
        {
            object itemObj = null;
            object Obj = null;
            string requestPID = string.Empty;

            // Only a zero response code is decoded; any other code is logged and the method
            // returns (null, null).
            if (pb.ResponseCode == 0)
            {//回报正确
                // Removing the record stops RefreshReGetMarket from resending this request.
                if (marketRequestRecordDic.ContainsKey(pb.RequestId))
                {
                    marketRequestRecordDic.TryRemove(pb.RequestId, out _);
                }
                switch (pb.ResponseMsgType)
                {

                    case ResponseMsgType.HqHistoryQueryKlineResponseMsgType:
                        // Each case unpacks the Any payload into the response message type that
                        // matches ResponseMsgType.
                        var klineRes = pb.Payload.Unpack<HqHistoryQueryKlineResponse>();
                        if (klineRes.Data.Count > 0)
                        {
                            // The protobuf message's ToString gives JSON with camelCase field
                            // names, which is parsed back so rows can be read by name such as
                            // "klineDate" and "turnOver".
                            JObject json = JObject.Parse(klineRes.ToString());
                            JArray array = json["data"] as JArray;
                            // A row without "preClose" gets 0. Every other field must be present,
                            // or reading it throws.
                            itemObj = array.Select(u => new KPt(DateTime.Parse(u["klineDate"].ToString()), u["open"].ToObject<float>(), u["close"].ToObject<float>(), u["high"].ToObject<float>(), u["low"].ToObject<float>(), u["volume"].ToObject<long>(), u["preClose"] == null ? 0 : u["preClose"].ToObject<float>(), u["turnOver"].ToObject<float>())).ToList();
                            // The request id is symbol plus counter, so the symbol is recovered by
                            // cutting two characters past the first dot: "00700.HK12" has its dot
                            // at index 5, giving the first 8 characters "00700.HK".
                            requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);//流水单号

                            array.ToString();
                        }
                        break;
                    case ResponseMsgType.HqMinuteLineDataResponseMsgType:
                        var minuteRes = pb.Payload.Unpack<HqMinuteLineDataResponse>();
                        if (minuteRes.Data.Count > 0)
                        {
                            JObject json = JObject.Parse(minuteRes.ToString());
                            // The minute time such as "09:31" has its colon removed and is parsed
                            // as "HHmm", so the resulting DateTime carries today's date. The
                            // second item is the previous close as a float.
                            itemObj = json["data"].Select(u => new MinPt(DateTime.ParseExact(u["klineDateTime"].ToString().Replace(":", ""), "HHmm", CultureInfo.CurrentCulture), u["price"].ToObject<float>(), u["volume"].ToObject<long>(), u["trunOver"].ToObject<float>())).ToList();
                            Obj = json["preClosePrice"].ToObject<float>();
                            requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);//流水单号
                        }
                        break;
                    case ResponseMsgType.HqHistoryMinuteResponseMsgType://历史分钟线 
                        var historyMinuteRes = pb.Payload.Unpack<HqHistoryQueryMinuteResponse>();
                        if (historyMinuteRes.Data.Count > 0)
                        {
                            JObject json = JObject.Parse(historyMinuteRes.ToString());
                            JArray array = json["data"] as JArray;
                            itemObj = array.Select(u =>
                            {
                                // The date text is cut at its last space and parsed as "MM-dd
                                // HH:mm". Because that format has no year, the current year is
                                // used.
                                DateTime dt = DateTime.ParseExact(u["minuteDate"].ToString().Substring(0, u["minuteDate"].ToString().LastIndexOf(' ')), "MM-dd HH:mm", CultureInfo.CurrentCulture);
                                // A time that parses into the future must belong to last year: a
                                // December row read in January would otherwise land eleven months
                                // ahead, so it is moved back one year.
                                if (dt > DateTime.Now)
                                {
                                    dt = dt.AddYears(-1);
                                }
                                return new KPt(dt, u["open"].ToObject<float>(), u["close"].ToObject<float>(), u["high"].ToObject<float>(), u["low"].ToObject<float>(), u["volume"].ToObject<long>(), u["preClose"].ToObject<float>(), u["turnOver"].ToObject<float>());
                            }).ToList();
                            requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);//流水单号
                        }
                        break;
                    case ResponseMsgType.HqQueryBasicResponseMsgType://股票当前基本信息查询
                        if (pb.Payload != null)
                        {
                            // The pattern matches a run of Chinese characters. Turnover or volume
                            // text that already contains a Chinese unit is kept, and plain numbers
                            // are shortened by NumToChnShortHand.
                            Regex regexCh = new Regex("[一-龥]+");
                            var basicRes = pb.Payload.Unpack<HqQueryBasicResponse>();
                            var s = basicRes.Data;
                            // Type "10001" is the same code GetMsg sends for HKIndex. For it,
                            // Highest and Lowest take the day high and low, and volume, total
                            // shares and spread level are not filled.
                            if (s.Type == "10001")
                            {
                                itemObj = new HKStockInfo()
                                {
                                    Symbol = s.SecurityCode,
                                    Name = s.Name,
                                    PreClose = decimal.Parse(s.PreClosePrice),
                                    NewestPrice = decimal.Parse(s.LastPrice),
                                    LotSize = s.LotSize,
                                    Open = s.OpenPrice,
                                    High = s.HighPrice,
                                    Low = s.LowPrice,
                                    High52 = s.High52,
                                    Low52 = s.Low52,
                                    Highest = s.HighPrice,
                                    Lowest = s.LowPrice,
                                    TurnOver = regexCh.IsMatch(s.TurnOver) ? s.TurnOver : NumToChnShortHand(decimal.Parse(s.TurnOver))
                                };
                            }
                            else
                            {
                                itemObj = new HKStockInfo()
                                {
                                    Symbol = s.SecurityCode,
                                    Name = s.Name,
                                    PreClose = decimal.Parse(s.PreClosePrice),
                                    NewestPrice = decimal.Parse(s.LastPrice),
                                    LotSize = s.LotSize,
                                    Open = s.OpenPrice,
                                    High = s.HighPrice,
                                    Low = s.LowPrice,
                                    High52 = s.High52,
                                    Low52 = s.Low52,
                                    Highest = s.Highest,
                                    Lowest = s.Lowest,
                                    Volume = regexCh.IsMatch(s.Volume) ? s.Volume : NumToChnShortHand(float.Parse(s.Volume)),
                                    TurnOver = regexCh.IsMatch(s.TurnOver) ? s.TurnOver : NumToChnShortHand(decimal.Parse(s.TurnOver)),
                                    TotalShr = s.TotShr,
                                    SpreadLevel = decimal.Parse(s.SpreadLevel)
                                };
                            }
                            // Here the second item is the security code from the payload, not one
                            // cut from the request id. The basic-data cache is updated before
                            // returning; decimal.Parse throws on a malformed price, and nothing in
                            // this method catches it.
                            requestPID = basicRes.Data.SecurityCode;
                            Obj = requestPID;
                            SaveBasicDataToCacheDic(requestPID, itemObj);
                        }
                        else
                        {
                            // With no payload, the result is false and the second item is the full
                            // request id.
                            requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);
                            itemObj = false;
                            Obj = pb.RequestId;
                        }
                        break;
                    case ResponseMsgType.HqLevelListDataResponseMsgType:
                        requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);//流水单号
                        if (pb.Payload != null)
                        {
                            var trades = pb.Payload.Unpack<HqLevelListDataResponse>();
                            // Bid rows take their level from PriceLevel. A price above 100 is
                            // reformatted to two decimals, such as "150.5" becoming "150.50";
                            // prices of 100 or less keep the server text.
                            List<L2> L2List = trades.Data.BidLevelList.Select(p => new L2
                            {
                                Level = int.Parse(p.PriceLevel),
                                BidPrice = (decimal.Parse(p.Price) > 100) ? double.Parse(p.Price).ToString("#0.00") : p.Price,
                                BidSize = p.AggregateQuantity,
                                BidBroker = p.NumberOfOrders
                            }).ToList();
                            // Bid rows are padded with zero rows to ten, so the indexes 0 to 9
                            // used for asks below always exist. Padded rows use the zero-based
                            // loop index as Level.
                            if (L2List.Count < 10)
                            {
                                for (int i = L2List.Count; i < 10; i++)
                                {
                                    var l2 = new L2();
                                    l2.Level = i;
                                    l2.BidBroker = "0";
                                    l2.BidSize = "0";
                                    l2.BidPrice = "0.000";
                                    L2List.Add(l2);
                                }
                            }
                            // Ask slots past the number of asks received are zeroed. With 3 asks,
                            // rows 3 to 9 get "0.000", "0" and "0".
                            if (trades.Data.AskLevelList.Count < 10)
                            {
                                for (int i = trades.Data.AskLevelList.Count; i < 10; i++)
                                {
                                    L2List[i].AskPrice = "0.000";
                                    L2List[i].AskSize = "0";
                                    L2List[i].AskBroker = "0";
                                }
                            }
                            foreach (var ask in trades.Data.AskLevelList)
                            {
                                // An ask with PriceLevel 1 goes to row 0. A level beyond the list
                                // length is dropped.
                                int index = int.Parse(ask.PriceLevel) - 1;

                                if (index < L2List.Count)
                                {
                                    L2List[index].AskPrice = decimal.Parse(ask.Price) > 100 ? double.Parse(ask.Price).ToString("#0.00") : ask.Price;
                                    L2List[index].AskSize = ask.AggregateQuantity;
                                    L2List[index].AskBroker = ask.NumberOfOrders;
                                }
                            }
                            itemObj = L2List;
                            Obj = requestPID;
                            // The decoded book is cached under the symbol, and L2Recived is raised
                            // for all listeners as well as the per-call callback.
                            marketCacheServer.AddOrUpdataL2Dic(requestPID, L2List);
                            if (L2List != null && L2List.Count > 0)
                            {
                                L2Recived?.Invoke(requestPID, L2List);
                            }
                        }
                        else
                        {
                            itemObj = false;
                            Obj = pb.RequestId;
                        }
                        break;
                    case ResponseMsgType.HqTradeDataResponseMsgType:
                        requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);//流水单号
                        if (pb.Payload != null)
                        {
                            var trades = pb.Payload.Unpack<HqTradeDataResponse>();
                            if (trades.Data != null)
                            {
                                // Trade type "A" maps to Buy, "O" to Mid, and anything else, "V"
                                // included, to Unknown.
                                List<Tos> tos_list = trades.Data.Select(t =>
                                {
                                    Side side = Side.Unknown;
                                    switch (t.Type)
                                    {
                                        case "A":
                                            side = Side.Buy;
                                            break;
                                        case "O":
                                            side = Side.Mid;
                                            break;
                                        case "V":
                                            break;
                                        default:
                                            break;
                                    }
                                    return new Tos
                                    {
                                        Price = t.Price,
                                        Mmid = "H",
                                        Side = side,
                                        Size = t.Quantity,
                                        Time = t.Time,
                                        TrdType = t.Tp
                                    };
                                })
                                        .ToList();

                                itemObj = new HqTradeData()
                                {
                                    tos = tos_list,
                                    PreClosePrice = trades.PreClosePrice
                                };
                                // The latest qualifying trade price for the symbol is cached only
                                // when at least one tick came back.
                                if (tos_list.Count > 0)
                                {
                                    AddToTosCacheDic(requestPID, tos_list);
                                }
                            }
                            // When Data is null the result stays null, so GetMsg does not call its
                            // action.
                            Obj = requestPID;
                        }
                        else
                        {
                            itemObj = false;
                            Obj = pb.RequestId;
                        }
                        break;
                    case ResponseMsgType.HqBrokerListDataResponseMsgType:
                        requestPID = pb.RequestId.Substring(0, pb.RequestId.IndexOf(".") + 3);//流水单号
                        if (pb.Payload != null)
                        {
                            var data = pb.Payload.Unpack<HqBrokerListDataResponse>();
                            var brokerDic = new Dictionary<string, List<Broker>>();
                            // Unparsable levels become 0. Only entries with a non-empty code whose
                            // number is above 40 are kept, then sorted by level; a non-numeric
                            // code makes int.Parse throw. Asks are under "A" and bids under "B",
                            // and the first item is true.
                            brokerDic.Add("A", data.Data.AskBrokerList.Select(a => { int.TryParse(a.Level, out var level); return new Broker() { Level = level, Code = a.Item, Name = a.Name }; }).Where(b => !string.IsNullOrEmpty(b.Code) && int.Parse(b.Code) > 40).OrderBy(p => p.Level).ToList());
                            brokerDic.Add("B", data.Data.BidBrokerList.Select(b => { int.TryParse(b.Level, out var level); return new Broker() { Level = level, Code = b.Item, Name = b.Name }; }).Where(b => !string.IsNullOrEmpty(b.Code) && int.Parse(b.Code) > 40).OrderBy(p => p.Level).ToList());
                            itemObj = true;
                            Obj = brokerDic;
                        }
                        else
                        {
                            itemObj = false;
                            Obj = pb.RequestId;
                        }
                        break;

                    case ResponseMsgType.HqBasicDataQueryCurrentSehkEpResponseMsgType:
                        if (pb.Payload != null)
                        {
                            var dataResp = pb.Payload.Unpack<HqBasicDataQueryCurrentSehkEpResponse>();
                            var dic = new Dictionary<string, string>();
                            foreach (var item in dataResp.Data)
                            {
                                // Each broker code is stored as sent, and again without leading
                                // zeros, so "0123" can be found as both "0123" and "123".
                                dic.AddOrUpdate(item.Code, item.Name);//正常码值

                                //杠杆数据特殊处理
                                if (item.Code.StartsWith("0"))
                                {
                                    // The loop strips zeros from the code on the message itself; a
                                    // code made only of zeros ends as the empty string.
                                    while (item.Code.StartsWith("0"))
                                    {
                                        item.Code = item.Code.Substring(1, item.Code.Length - 1);
                                    }
                                    dic.AddOrUpdate(item.Code, item.Name);//消除前导0
                                }
                            }
                            itemObj = dic;
                        }
                        else
                        {
                            itemObj = false;
                            Obj = pb.RequestId;
                        }
                        break;
                    case ResponseMsgType.HqSecurityDefinitionResponseMsgType:
                        if (pb.Payload != null)
                        {
                            Obj = pb.Payload.Unpack<HqSecurityDefinitionResponse>();
                            // The first item is the first 8 characters of the request id, and the
                            // second is the unpacked definition message.
                            requestPID = pb.RequestId.Substring(0, 8);
                            itemObj = requestPID;
                        }
                        else
                        {
                            itemObj = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Error responses are only logged; their request records stay, so the timer may
                // resend them.
                Logger.Singleton.Info(string.Format("回报错误,id:{0},reqtype:{1},code:{2},msg:{3}", pb.RequestId, pb.RequestMsgType.ToString(), pb.ResponseCode, pb.ResponseMsg));
            }
            return (itemObj, Obj);
        }
        //存储基础数据
        private async Task SaveBasicDataToCacheDic(string symbol, object obj)
        {
            // Replaces the cached entry if one exists, or adds it; a non-HKStockInfo value is
            // stored as null.
            var b = obj as HKStockInfo;
            HKStockInfo info;
            if (basicDataCachDic.TryGetValue(symbol, out info))
            {
                basicDataCachDic.TryUpdate(symbol, b, info);
            }
            else
            {
                basicDataCachDic.TryAdd(symbol, b);
            }
        }

        private long requstMsgNo = 0;
        /// <summary>
        /// Builds and sends a PBRequest stamped with the current time and the login SID. It records
        /// the request for resending, and the callback given here is kept with the record and
        /// reused when the timer resends.
        /// </summary>
        private void Request(RequestMsgType msgType, string symbol, Google.Protobuf.IMessage subParam, Action<PBResponse> callback, string requestId = null)
        {
            long time = ExDateTime.GetTime(DateTime.Now);
            // Without an explicit id, the id is the symbol plus a counter that increases per call,
            // such as "00700.HK" and 12 giving "00700.HK12". DoResponseMessage cuts the symbol
            // back out of this form.
            if (requestId == null)
            {
                requstMsgNo++;
                requestId = symbol + requstMsgNo;
            }
            PBRequest request = new PBRequest
            {
                RequestMsgType = msgType,
                RequestId = requestId,
                RequestTime = time,
                Sid = HsLogin.Instance.SID
            };
            // An id already recorded keeps its original record and callback.
            if (!marketRequestRecordDic.ContainsKey(requestId))
            {
                MarketRequestRecord marketRequestRecord = new MarketRequestRecord(msgType, symbol, subParam, callback, requestId);
                marketRequestRecordDic.TryAdd(requestId, marketRequestRecord);
            }

            if (subParam != null)
            {
                // A request without parameters, such as the broker-name query, is sent with no
                // payload.
                request.Payload = Any.Pack(subParam);
            }

            requestClient.BeginSend(request, callback);
        }

        #region 请求各种数据方法

        /// <summary>
        /// 请求基础数据
        /// </summary>
        private void RequestBasicData(string dataType, string symbol, Action<PBResponse> callback)
        {

            // An empty symbol sends nothing, so the callback is never called.
            if (symbol == "") return;

            HqBasicDataQueryBasicRequest hStockInfo = new HqBasicDataQueryBasicRequest()
            {
                SecurityCode = symbol,
                DataType = dataType
            };

            Request(RequestMsgType.HqBasicDataQueryBasicRequestMsgType, symbol, hStockInfo, callback);
        }


        /// <summary>
        /// 请求十档
        /// </summary>
        private void RequestL2(string dataType, string symbol, Action<PBResponse> callback)
        {//方法内部封装报文
            HqRealTimeQueryTenLevelRequest hStockInfo = new HqRealTimeQueryTenLevelRequest()
            {
                SecurityCode = symbol,
                DataType = dataType
            };

            Request(RequestMsgType.HqRealTimeQueryTenLevelRequestMsgType, symbol, hStockInfo, callback);
        }

        /// <summary>
        /// 请求实时tos
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        private void RequestTos(string dataType, string symbol, int offset = -1, int limit = 20, Action<PBResponse> callback = null)
        {
            // The offset and limit arguments are written into the request's Offset and Limit
            // fields as text.
            HqRealTimeQueryHqTradeDataHKRequest hStockInfo = new HqRealTimeQueryHqTradeDataHKRequest()
            {
                SecurityCode = symbol,
                Offset = limit.ToString(),
                Limit = offset.ToString()
            };

            Request(RequestMsgType.HqRealTimeQueryHqTradeDataHkrequestMsgType, symbol, hStockInfo, callback);
        }



        /// <summary>
        /// 请求经纪商队列
        /// </summary>
        private void RequestBroker(string dataType, string symbol, Action<PBResponse> callback)
        {
            HqRealTimeQueryTradingBrokerRequest hStockInfo = new HqRealTimeQueryTradingBrokerRequest()
            {
                SecurityCode = symbol
            };

            Request(RequestMsgType.HqRealTimeQueryTradingBrokerRequestMsgType, symbol, hStockInfo, callback);
        }

        /// <summary>
        /// 请求经纪商编号和名称映射
        /// </summary>
        private void RequestBrokerName(Action<PBResponse> callback)
        {
            // The text "BrokerName" stands in as the symbol, so ids take the form "BrokerName1";
            // the matching response branch does not cut a symbol out of the id.
            Request(RequestMsgType.HqBasicDataQueryCurrentSehkEpRequestMsgType, MsgType.BrokerName.ToString(), null, callback);
        }

        /// <summary>
        /// 查询窝轮代码列表
        /// </summary>
        private void RequestWarrantHKCode(string dataType, string symbol, Action<PBResponse> callback)
        {
            HqRealTimeQueryWarrantHKCodeRequest hStockInfo = new HqRealTimeQueryWarrantHKCodeRequest()
            {
                SecurityCode = symbol
            };

            Request(RequestMsgType.HqRealTimeQueryWarrantHkcodeRequestMsgType, symbol, hStockInfo, callback);
        }

        /// <summary>
        /// 请求历史K线
        /// </summary>
        private void RequestKLine(string dataType, string symbol, int fqType, int limit, int offset, Action<PBResponse> callback)
        {
            // K-line requests send fixed Type "2" and minute-line requests Type "5", with the
            // adjustment type, limit and offset as text.
            HqHistoryQueryKlineRequest hStockInfo = new HqHistoryQueryKlineRequest()
            {
                SecurityCode = symbol,
                DataType = dataType,
                Type = "2",
                FqType = fqType.ToString(),
                Limit = limit.ToString(),
                Offset = offset.ToString()
            };

            Request(RequestMsgType.HqHistoryQueryKlineRequestMsgType, symbol, hStockInfo, callback);
        }

        /// <summary>
        /// 请求历史分钟线
        /// </summary>
        private void RequestMinKLine(string dataType, string symbol, int fqType, int limit, int offset, Action<PBResponse> callback)
        {
            HqHistoryQueryMinuteRequest hStockInfo = new HqHistoryQueryMinuteRequest()
            {
                SecurityCode = symbol,
                DataType = dataType,
                Type = "5",
                FqType = fqType.ToString(),
                Limit = limit.ToString(),
                Offset = offset.ToString()
            };

            Request(RequestMsgType.HqHistoryMinuteMsgType, symbol, hStockInfo, callback);
        }
        /// <summary>
        /// 请求实时分时数据
        /// </summary>
        private void RequestTimeShare(string dataType, string symbol, Action<PBResponse> callback)
        {
            HqRealTimeQueryMinuteTimeRequest hStockInfo = new HqRealTimeQueryMinuteTimeRequest()
            {
                SecurityCode = symbol,
                DataType = dataType
            };

            Request(RequestMsgType.HqRealTimeQueryMinuteTimeRequestMsgType, symbol, hStockInfo, callback);
        }

        #endregion

        #endregion

        //通知处理
        #region 订阅处理

        /// <summary>
        /// 处理通知消息
        /// </summary>
        public (object, object) DoNotifyMessage(IMessage pb)
        {
            object itemObj = null;
            object Obj = null;
            string requestPID = string.Empty;

            // Notifications are matched by runtime type; any type not listed returns (null, null).
            switch (pb)
            {

                // This batch type is also logged at most once every two minutes per symbol, and
                // the other ticker cases are not logged.
                case TradeTickerNotifyBatch Tickers:

                    itemObj = MapObjByTickerBatch(Tickers.TradeTickerItemNotifyList);
                    requestPID = Tickers.StockCode;
                    AddToTosCacheDic(requestPID, itemObj);
                    RecordTosLog(requestPID, itemObj);
                    Obj = requestPID;
                    break;
                //after transaction list
                case TradeTickerNotifyAfBatch TickersAf:

                    itemObj = MapObjByTickerBatch(TickersAf.TradeTickerItemNotifyList);
                    requestPID = TickersAf.StockCode;
                    AddToTosCacheDic(requestPID, itemObj);
                    Obj = requestPID;
                    break;
                //before transaction list
                case TradeTickerNotifyBfBatch TickersBuy:

                    itemObj = MapObjByTickerBatch(TickersBuy.TradeTickerItemNotifyList);
                    requestPID = TickersBuy.StockCode;
                    AddToTosCacheDic(requestPID, itemObj);
                    Obj = requestPID;
                    break;
                // A single ticker decodes to one Tos, not a list, so AddToTosCacheDic ignores it
                // and the latest price is not cached.
                case TradeTickerNotify Ticker:
                    itemObj = MapObjByTicker(Ticker);
                    requestPID = Ticker.StockCode;
                    AddToTosCacheDic(requestPID, itemObj);
                    Obj = requestPID;
                    break;

                case StatisticsNotify Statistics:
                    requestPID = Statistics.StockCode;

                    var bo = new HKStockInfo()
                    {
                        Symbol = Statistics.StockCode,
                        High = Statistics.High,
                        Low = Statistics.Low,
                        Open = Statistics.Open,
                        QuantityRelativeRatio = Statistics.QuantityRelativeRatio,
                        TurnOver = Statistics.TrunOver,
                        Volume = Statistics.Volume
                    };
                    // The latest price and previous close are set only when the text is non-empty;
                    // the second item stays null for statistics.
                    if (!string.IsNullOrEmpty(Statistics.LastPrice))
                    {
                        bo.NewestPrice = decimal.Parse(Statistics.LastPrice);
                    }
                    if (!string.IsNullOrEmpty(Statistics.PreClose))
                    {
                        bo.PreClose = decimal.Parse(Statistics.PreClose);
                    }

                    itemObj = bo;
                    break;
                case OrderBookFullNotify Order:
                    List<L2> L2List = new List<L2>();
                    if (Order != null)
                    {
                        if (Order.OrderBookItemNotifyList != null)
                        {
                            if (Order.OrderBookItemNotifyList.Count > 0)
                            {
                                // Side "1" fills the ask fields and any other side fills the bid
                                // fields. An empty price becomes "0", prices above 100 get two
                                // decimals, and quantities are shortened to K or M text.
                                if (Order.Side == "1")
                                {
                                    itemObj = Order.OrderBookItemNotifyList.Select(u => new L2 { Level = int.Parse(u.PriceLevel), AskPrice = string.IsNullOrEmpty(u.Price) ? "0" : decimal.Parse(u.Price) > 100 ? double.Parse(u.Price).ToString("#0.00") : u.Price, AskSize = LongToEngShortHand(long.Parse(u.Quantity)), AskBroker = u.NumberOfOrders }).ToList();
                                }
                                else
                                {
                                    itemObj = Order.OrderBookItemNotifyList.Select(u => new L2 { Level = int.Parse(u.PriceLevel), BidPrice = string.IsNullOrEmpty(u.Price) ? "0" : decimal.Parse(u.Price) > 100 ? double.Parse(u.Price).ToString("#0.00") : u.Price, BidSize = LongToEngShortHand(long.Parse(u.Quantity)), BidBroker = u.NumberOfOrders }).ToList();
                                }
                            }
                            else
                            {
                                // An empty item list yields the shared ten-row placeholder for
                                // that side; the same list instances are handed to every such
                                // notification.
                                if (Order.Side == "1")
                                {
                                    itemObj = sellL2InitList;
                                }
                                else
                                {
                                    itemObj = buyL2InitList;
                                }
                            }
                        }
                        requestPID = Order.StockCode;
                        // Any non-empty book, placeholders included, is cached and raised through
                        // L2Recived; a null item list leaves the result null and skips both.
                        if (itemObj is List<L2> list)
                        {
                            if (list != null && list.Count > 0)
                            {
                                marketCacheServer.AddOrUpdataL2Dic(requestPID, list);
                                L2Recived?.Invoke(requestPID, list);
                            }
                        }

                        Obj = requestPID;
                    }
                    break;
                case BrokerQueueNotify brokerNotify:
                    // The queue mixes level markers and broker codes. An item below 40 sets the
                    // level for the codes after it, so [0, 1234, 5678, 1, 2345] gives level 1 to
                    // 1234 and 5678 and level 2 to 2345.
                    int level = 1;

                    var brokerDic = new Dictionary<string, List<Broker>>();
                    // Side "0" is stored under "B" and every other side under "A"; only one side
                    // is present per notification.
                    brokerDic.Add(brokerNotify.Side == "0" ? "B" : "A", brokerNotify.BrokerQueueItemNotify.Select(b =>
                    {
                        var name = string.Empty;
                        // Marker items get no name. The filter below removes them because their
                        // padded code is 40 or less, and item 40 itself is removed by the same
                        // test.
                        if (b.Item < 40)
                        {
                            level = b.Item + 1;
                        }
                        else if (BrokerNameMap != null)
                        {
                            if (BrokerNameMap.ContainsKey(b.Item.ToString()))
                            {
                                name = BrokerNameMap[b.Item.ToString()];
                            }
                        }
                        // Codes shorter than four digits are zero-padded, such as 123 becoming
                        // "0123". Names come from BrokerNameMap and stay empty when the map is
                        // null or lacks the code.
                        return new Broker() { Name = name, Code = b.Item.ToString().Length != 4 ? ConvertFormat(b.Item.ToString()) : b.Item.ToString(), Level = level };
                    }).Where(p => int.Parse(p.Code) > 40).ToList());
                    itemObj = true;
                    Obj = brokerDic;

                    requestPID = brokerNotify.StockCode;//流水号为代码
                    break;
                default:
                    break;
            }
            return (itemObj, Obj);
        }

        /// <summary>
        /// 缓存最近一次成交的价格
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="obj"></param>
        private void AddToTosCacheDic(string symbol, object obj)
        {
            try
            {
                // Only a List<Tos> is cached; a single Tos, a null or an empty list returns at
                // once.
                List<Tos> ts = obj as List<Tos>;
                if (ts == null || ts.Count < 1) return;
                // Walks from the end of the list, so the price stored is that of the last tick
                // whose trade type is not X, M or D.
                for (int i = ts.Count - 1; i >= 0; i--)
                {
                    var item = ts[i];
                    // A tick with a null TrdType throws here; that exception, like a price that
                    // will not parse, is logged and the cache is left unchanged.
                    if (!item.TrdType.Equals("X") && !item.TrdType.Equals("M") && !item.TrdType.Equals("D"))
                    {
                        var v = decimal.Parse(item.Price);
                        decimal pv;
                        if (tosCachDic.TryGetValue(symbol, out pv))
                        {
                            tosCachDic.TryUpdate(symbol, v, pv);
                        }
                        else
                        {
                            tosCachDic.TryAdd(symbol, v);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info(string.Format("缓存最新价异常:{0}", ex));
            }
        }
        /// <summary>
        /// 记录tos日志
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="obj"></param>
        private void RecordTosLog(string symbol, object obj)
        {
            // The first tick for a symbol is always logged. After that, a batch is logged only
            // when more than two minutes have passed since the last logged one.
            lock (RecordTosLogObj)
            {
                DateTime lastDate;
                if (tosLogDic.TryGetValue(symbol, out lastDate))
                {
                    if (DateTime.Now.AddMinutes(-2) > lastDate)
                    {
                        GALMEZA.Common.Logs.Logger.Singleton.Info("tos日志" + symbol + JsonConvert.SerializeObject(obj));
                        tosLogDic.TryUpdate(symbol, DateTime.Now, lastDate);
                    }
                }
                else
                {
                    GALMEZA.Common.Logs.Logger.Singleton.Info("tos日志" + symbol + JsonConvert.SerializeObject(obj));
                    tosLogDic.TryAdd(symbol, DateTime.Now);
                }
            }
        }
        /// <summary>
        /// Maps each ticker item to a Tos in order, with the same side rules as the TOS response:
        /// "A" is Buy, "O" is Mid, and others are Unknown.
        /// </summary>
        private object MapObjByTickerBatch(RepeatedField<TradeTickerItemNotify> tradeTickerItemNotifyList)
        {
            List<Tos> tos_list = new List<Tos>();
            foreach (var item in tradeTickerItemNotifyList)
            {
                var s = item.Side;
                Side _s = Side.Unknown;
                switch (s)
                {
                    case "A":
                        _s = Side.Buy;
                        break;
                    case "O":
                        _s = Side.Mid;
                        break;
                    case "V":
                        break;
                    default:
                        break;
                }

                Tos tos = new Tos
                {
                    Size = item.Quantity,
                    Price = item.Price,
                    Time = item.TradeTime,
                    Mmid = "H",
                    Side = _s,
                    TrdType = item.TrdType.ToString()
                };
                tos_list.Add(tos);
            }
            return tos_list;
        }

        /// <summary>
        /// Single-ticker form of MapObjByTickerBatch, returning one Tos instead of a list.
        /// </summary>
        private object MapObjByTicker(TradeTickerNotify ticker)
        {
            var s = ticker.Side;
            Side _s = Side.Unknown;
            switch (s)
            {
                case "A":
                    _s = Side.Buy;
                    break;
                case "O":
                    _s = Side.Mid;
                    break;
                case "V":
                    break;
                default:
                    break;
            }
            return new Tos
            {
                Size = ticker.Quantity,
                Price = ticker.Price,
                Time = ticker.TradeTime,
                Mmid = "H",
                Side = _s,
                TrdType = ticker.TrdType.ToString()
            };
        }


        /// <summary>
        /// Text containing "+" is returned unchanged. Codes of one to three characters are
        /// left-padded with zeros to four, such as "7" becoming "0007"; longer text is unchanged.
        /// </summary>
        private string ConvertFormat(string itemStr)
        {
            if (itemStr.Contains("+"))
            {
                return itemStr;
            }
            switch (itemStr.Length)
            {
                case 3:
                    itemStr = "0" + itemStr;
                    break;
                case 2:
                    itemStr = "00" + itemStr;
                    break;
                case 1:
                    itemStr = "000" + itemStr;
                    break;
                default:
                    break;
            }
            return itemStr;
        }



        #endregion


        /// <summary>
        /// l2返回总通知
        /// </summary>
        public event Action<string, List<L2>> L2Recived;

        /// <summary>
        /// 订阅一个l2并缓存
        /// </summary>
        /// <param name="symbols"></param>
        public void SubL2(params string[] symbols)
        {//初始化l2都在这

            // A null or empty argument list does nothing.
            if (symbols == null || symbols.Length == 0)
            {
                return;
            }

            foreach (var symbol in symbols)
            {
                // The subscription is sent only the first time a symbol is seen on this instance,
                // but a snapshot request goes out on every call. Results reach users through the
                // L2 cache and L2Recived, not the callback.
                if (subSet.Add(symbol))//首次才订阅
                {
                    SubscribeMsg(SubL2ActionDoNothing, MarketType.HK, symbol, MsgType.L2);//订阅
                }
                // The request fetches the current book right away, rather than waiting for the
                // first push.
                GetMsg(SubL2ActionDoNothing, MarketType.HK, symbol, MsgType.L2);//请求
            }
        }

        /// <summary>
        /// 不做回调
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj1"></param>
        private void SubL2ActionDoNothing(object obj, object obj1)
        {

        }

        /// <summary>
        /// Above one million, the value is shown in millions with up to three decimals, so 2500000
        /// gives "2.5M". Above one thousand it is shown in thousands, so 1500 gives "1.5K". Exactly
        /// 1000 stays "1000".
        /// </summary>
        private string LongToEngShortHand(long val)
        {
            var valStr = val.ToString();
            if (val > 1000000)
            {
                valStr = string.Format("{0:0.###}M", val / 1000000f);
            }
            else if (val > 1000)
            {
                valStr = string.Format("{0:0.###}K", val / 1000f);
            }
            return valStr;

        }

        /// <summary>
        /// Above 100,000,000, the value is shown in units of 亿 with up to two decimals, so
        /// 123456789 gives "1.23亿". Above 10,000 it is shown in 万, so 56789 gives "5.68万".
        /// </summary>
        private string NumToChnShortHand(long val)
        {
            var valStr = val.ToString();
            if (val > 100000000L)
            {
                valStr = (val / 100000000f).ToString("0.##") + "亿";
            }
            else if (val > 10000L)
            {
                valStr = (val / 10000f).ToString("0.##") + "万";
            }
            return valStr;
        }

        /// <summary>
        /// Float form of the same shortening, used for volume; float precision limits large values
        /// to about seven significant digits before rounding.
        /// </summary>
        private string NumToChnShortHand(float val)
        {
            var valStr = val.ToString();
            if (val > 100000000f)
            {
                valStr = (val / 100000000f).ToString("0.##") + "亿";
            }
            else if (val > 10000f)
            {
                valStr = (val / 10000f).ToString("0.##") + "万";
            }
            return valStr;
        }

        /// <summary>
        /// Decimal form of the same shortening, used for turnover: 250000 gives "25万", and values
        /// of 10,000 or less keep their plain text.
        /// </summary>
        private string NumToChnShortHand(decimal val)
        {
            var valStr = val.ToString();
            if (val > 100000000m)
            {
                valStr = (val / 100000000m).ToString("0.##") + "亿";
            }
            else if (val > 10000m)
            {
                valStr = (val / 10000m).ToString("0.##") + "万";
            }
            return valStr;
        }

        /// <summary>
        /// 行情登录
        /// </summary>
        private class MarketLogin : IStockMarketLogin
        {
            /// <summary>
            /// The token is read from the login singleton's SID on each access, not stored.
            /// </summary>
            public string Token { get => HsLogin.Instance.SID; }
        }
    }
}
