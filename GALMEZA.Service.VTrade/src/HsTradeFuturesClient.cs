/*
 * Keeps a single TCP connection to the futures trading server open, exchanges newline-delimited
 * JSON messages over it, and routes each reply to the callbacks that asked for it. The static
 * constructor reads the server addresses from configuration and builds Instance, whose constructor
 * picks an endpoint, starts a heartbeat timer, hooks the login event and launches the reconnect
 * loop. StartHouseTradeClient connects, sends the init request when a token is known, then hands
 * every received line to DoResponseMessage. That method turns the payload into model objects,
 * sending one-shot replies through SendMsg (matched on RequestId in dicMsgs) and server pushes
 * through SendNotify (matched on the MsgType name in dicSubs). GetMsg holds requests until
 * IsTradeOnline is set and isIniting is cleared by the init reply; RequestMsg then registers the
 * callback and writes under sendLock.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.ChineseBrokerCompliance;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Map.HS.HK;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Logger = GALMEZA.Common.Logs.Logger;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// 恒生分户建议读写分离，否则可能存在不及时的情况
    /// </summary>
    public class HsTradeFuturesClient : ITradeMsg, ITradeServiceState, ILastError
    {
        /// <summary>
        /// True from connect, reconnect or a login event until the server answers the init request
        /// (RequestType 1). While it is set, GetMsg delays requests instead of sending them.
        /// </summary>
        private bool isIniting = false;

        /// <summary>
        /// Static, so every instance connects to the same endpoint. The constructor sets it, and it
        /// can be replaced through the explicit ITradeMsg property; the reconnect loop reads it on
        /// each connect attempt.
        /// </summary>
        private static IPEndPoint addressHouseTrade = null;
        /// <summary>
        /// Read once in the static constructor and parsed by the instance constructor, which is why
        /// they are assigned before Instance is created.
        /// </summary>
        public static string tradeIP;
        public static string tradePort;
        public static string tradeIP_Sim;
        public static string tradePort_Sim;

        /// <summary>
        /// Fires TimerFunc every 60 seconds, starting 60 seconds after construction; CloseVTrade
        /// disables it.
        /// </summary>
        private Timer timer = null;
        private DateTime lastStartTime = default(DateTime);

        /// <summary>
        /// Persistent subscriptions: each callback maps to a MsgType name, and the entry stays
        /// until RemovePushMsg removes it. Entries come from GetMsg with isNotify true. The
        /// delegate is the key, so registering the same delegate again replaces its type.
        /// </summary>
        private ConcurrentDictionary<Action<object, object>, string> dicSubs = new ConcurrentDictionary<Action<object, object>, string>();
        /// <summary>
        /// One-shot callbacks: each maps to the RequestId it waits for, and SendMsg removes it once
        /// it has been invoked. Keyed by delegate, so reusing a delegate before its reply arrives
        /// replaces the RequestId it waits for.
        /// </summary>
        private ConcurrentDictionary<Action<object, object>, string> dicMsgs = new ConcurrentDictionary<Action<object, object>, string>();

        /// <summary>
        /// Replaced on every reconnect and set to null by StopTradeClient, which the read loop
        /// checks.
        /// </summary>
        private TcpClient tcpTrade = null;
        private StreamReader brTrade;
        /// <summary>
        /// Recreated under sendLock on every request; it is kept only so StopTradeClient can close
        /// it.
        /// </summary>
        private StreamWriter bwTrade;
        // Serialises the writes of the heartbeat timer and of user requests on the one socket.
        private readonly object sendLock = new object();

        /// <summary>
        /// Static shutdown flag cleared by CloseVTrade. It ends the reconnect and read loops and
        /// stops State changes from raising StateChange.
        /// </summary>
        private static bool isServerStatusRun = true;

        /// <summary>
        /// 交易服务是否连接
        /// </summary>
        public bool IsTradeOnline { get; private set; }

        /// <summary>
        /// When true, order requests are not sent; RequestMsg stores an error record in their
        /// place.
        /// </summary>
        public bool isStopOrder {get;set;}

        #region 构造函数
        /// <summary>
        /// Runs before any instance exists, so the config strings the instance constructor parses
        /// are already loaded when Instance is built here.
        /// </summary>
        static HsTradeFuturesClient()
        {
            tradeIP = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_TradeIPAddress");
            tradePort = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_TradePort");

            tradeIP_Sim = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_TradeIPAddress_Sim");
            tradePort_Sim = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_TradePort_Sim");
            Instance = new HsTradeFuturesClient();
        }

        public static HsTradeFuturesClient Instance { get; set;}
        /// <summary>
        /// 构造函数
        /// </summary>
        public HsTradeFuturesClient()
        {
            // vTradeLogin is a field initializer, so it is already set when this body runs. "0"
            // uses the plain address keys and "1" uses the _Sim keys; any other value leaves the
            // static endpoint as it was, which is null on first construction.
            if (vTradeLogin.Platform == "0")
            {       
                addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP), Convert.ToInt32(tradePort));
            }
            else if (vTradeLogin.Platform == "1")
            {
                addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP_Sim), Convert.ToInt32(tradePort_Sim));
            }

            dicSubs = new ConcurrentDictionary<Action<object, object>, string>();
            dicMsgs = new ConcurrentDictionary<Action<object, object>, string>();
            // Both the first delay and the period are 60,000 ms.
            timer = new Timer(TimerFunc, this, 1000 * 60, 1000 * 60);

            // A later login sends the init request on the current socket, with the event sender's
            // text as the token.
            VTradeFuturesLogin.Instance.LoginTradeEvent += InitTradeEvent;

            StartServer();
            
        }

        /// <summary>
        /// Setting isIniting first makes GetMsg hold new requests until the server confirms the new
        /// token.
        /// </summary>
        private void InitTradeEvent(object sender, StringEventArgs e)
        {
            isIniting = true;

            InitSocketRequest(sender.ToString());
        }

        /// <summary>
        /// The heartbeat is skipped while no password is stored, so no Funds request goes out
        /// before a login.
        /// </summary>
        private void TimerFunc(object obj)
        {
            if (!string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Password))
            {
                SendHeartBeat();
            }
        }

        private void SendHeartBeat()
        {
            // A Funds query with an empty callback. It goes into dicMsgs under the RequestId
            // "Funds", so its reply also runs and removes any other callback waiting on "Funds".
            GetMsg((a, b) => { }, MarketType.HK, MsgType.Funds, false);
        }

        #endregion

        #region Socket逻辑

        /// <summary>
        /// Starts as Connecting; the reconnect loop, the read-failure handler, StopTradeClient and
        /// the init reply are the places that change it.
        /// </summary>
        private ConnectionState _state = ConnectionState.Connecting;
        public event EventHandler Reconnect;
        public event EventHandler<ConnectionState> StateChange;
        public event EventHandler<string> ConditionErrorMsg;
        public event EventHandler<List<Position>> PositionPush;
        public event EventHandler ConnectedEvent;
        public ConnectionState State
        {
            get { return _state; }
            // Handler exceptions are caught and logged, so a failing StateChange subscriber cannot
            // break the reconnect or read loop that set the state.
            private set
            {
                try
                {
                    _state = value;
                    if (isServerStatusRun)
                    {
                        StateChange?.Invoke(this, _state);
                    }
                }
                catch (Exception e)
                {
                    Logger.Singleton.Info("期货交易服务重连触发异常:" + e?.ToString());
                }
            }
        }

        

        /// <summary>
        /// Lookup table for GetFuturesName; only entries whose Symbol has no spaces can match.
        /// </summary>
        public List<FutureInfo> futureInfoList { get; set; } = new List<FutureInfo>();

        private string LastError { get; set; }

        VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        public GetEntrustDataIncomingEvent getEntrustDataIncoming { get; set; }
        public GetPositionDataIncomingEvent getPositionDataIncomingEvent { get; set; }
        public IIpCheckServer ipCheckServer { get; set; }
        public ISymbolDataService symbolDataService { get; set; }
        /// <summary>
        /// Backed by the static field, so setting it through any instance changes where the next
        /// reconnect attempt connects.
        /// </summary>
        IPEndPoint ITradeMsg.addressHouseTrade { get { return addressHouseTrade; } set { addressHouseTrade = value; } }

        public string GetLastError()
        {
            return LastError;
        }
        /// <summary>
        /// StartHouseTradeClient contains no await, so the whole reconnect loop runs synchronously
        /// on this thread-pool thread until shutdown.
        /// </summary>
        public void StartServer()
        {
           
                Task.Run(() =>
                {
                    Instance.lastStartTime = DateTime.Now;
                    Instance.StartHouseTradeClient();
                });
            

        }

        /// <summary>
        /// 连接交易服务器
        /// </summary>
        /// <returns></returns>
        private async void StartHouseTradeClient()
        {
            // Each pass closes any old connection, connects, and reads until the link drops. It
            // repeats until CloseVTrade clears the flag.
            while (isServerStatusRun )
            {
                StopTradeClient();
                // Requests issued from here until the init reply arrives are held by GetMsg.
                isIniting = true;
                try
                {
                    tcpTrade = new TcpClient();
                    State = ConnectionState.Connecting;
                    Logger.Singleton.Info("开始连接期货分户交易服务器...");
                    // Blocking connect; on failure the loop waits 5 seconds and tries again.
                    tcpTrade.Connect(addressHouseTrade);
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Info("期货分户交易服务器连接失败...", ex);
                    Thread.Sleep(5000);
                    continue;
                }
                try
                {
                    // Disposing the reader on exit also disposes the network stream, so the next
                    // pass always builds a fresh TcpClient.
                    using (brTrade = new StreamReader(tcpTrade.GetStream()))
                    {
                        // If a token was obtained earlier, the session is re-initialised at once;
                        // otherwise init waits for LoginTradeEvent.
                        if (!string.IsNullOrEmpty(VTradeFuturesLogin.token))
                        {
                            InitSocketRequest(VTradeFuturesLogin.token);
                        }

                        while (isServerStatusRun)
                        {
                            try
                            {
                                // tcpTrade becomes null when StopTradeClient runs from another
                                // thread, for example in CloseVTrade.
                                if (tcpTrade == null && !IsTradeOnline)
                                {
                                    break;
                                }
                                if (!tcpTrade.Connected)
                                {
                                    break;
                                }
                                // Each line is one complete JSON message; ReadLine blocks until a
                                // newline arrives.
                                var result = brTrade.ReadLine();
                                if (result != null)
                                {
                                    try
                                    {
                                        // A malformed or unexpected message is logged and skipped,
                                        // and reading continues.
                                        DoResponseMessage(result);

                                    }
                                    catch (Exception e2)
                                    {
                                        Logger.Singleton.Error("解析交易数据异常：" + result.ToString() + e2.Message);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A read failure marks the link Broken, unless StopTradeClient
                                // already set Closed, and drops back to the outer loop to
                                // reconnect.
                                Logger.Singleton.Error("分户交易服务器接收异常", e);
                                IsTradeOnline = false;
                                if (State != ConnectionState.Closed)
                                    State = ConnectionState.Broken;
                                break;
                            }

                        }
                        Logger.Singleton.Info("分户交易服务器断开");
                        IsTradeOnline = false;
                        // On shutdown the outer loop ends here; otherwise isIniting is set again
                        // so requests wait for the next init reply.
                        if (!isServerStatusRun) break;
                        isIniting = true;
                    }

                }
                catch (Exception e)
                {
                    Logger.Singleton.Error("接收分户交易服务器消息失败...", e);
                }

            }
        }
        /// <summary>
        /// 关闭连接
        /// </summary>
        private void StopTradeClient()
        {
            // tcpTrade is cleared before closing so the read loop sees null and stops. The streams
            // are closed and State becomes Closed only if the old client still reports Connected.
            IsTradeOnline = false;
            var client = tcpTrade;
            tcpTrade = null;

            if (client != null && client.Connected)
            {
                if (brTrade != null)
                    brTrade.Close();
                if (bwTrade != null)
                    bwTrade.Close();
                if (client != null)
                    client.Close();
                State = ConnectionState.Closed;
            }
        }

        public static void CloseVTrade()
        {
            // A due time of -1 (Timeout.Infinite) disables the heartbeat timer.
            Instance.timer.Change(-1, 1);
            isServerStatusRun = false;
            Instance.StopTradeClient();
        }

        /// <summary>
        /// 处理交易信息
        /// </summary>
        /// <param name="ResponseData"></param>
        public void DoResponseMessage(string ResponseData)
        {
            bool isRight = true;
            bool isPhush = false;
            object result = null;
            object isSucceeded = true;
            MsgType type = default(MsgType);

            JObject obj = JObject.Parse(ResponseData);
            int RequestType = int.Parse(obj["RequestType"].ToString());
            int code = int.Parse(obj["ResponseCode"].ToString());
            int ResponseType = int.Parse(obj["ResponseType"].ToString());

            if (code == 0)
            {
                switch (RequestType)
                {

                    //类型0 交易服务端主动推送消息
                    case 0:
                        // RequestType 0 marks messages the server sends unprompted, told apart by
                        // ResponseType.
                        switch (ResponseType)
                        {
                            case 101:
                                type = MsgType.NotifyEntrust;
                                result = obj["Payload"].ToObject<EntrustPush>();
                                isPhush = true;
                                break;
                            case 102:
                                result = obj["Payload"].ToObject<DeliverPush>();
                                type = MsgType.Trade;
                                isPhush = true;
                                break;
                            // The server closed this session because of another login. isRight is
                            // cleared, so only TradeKickOffLine is raised and no callback runs.
                            case 201:
                                TradeKickOffLine("登陆被挤下线", null);
                                isRight = false;
                                break;

                            default:
                                break;
                        }
                        break;

                    //类型1 交易服务端回复通知消息
                    case 1:
                        // Reply to the init request. Clearing isIniting and setting IsTradeOnline
                        // releases requests waiting in GetMsg. result stays null, so SendMsg does
                        // nothing for this message.
                        ConnectedEvent?.Invoke(this, null);
                        State = ConnectionState.Open;
                        isIniting = false;
                        IsTradeOnline = true;

                        Logger.Singleton.Info("分户交易接口初始化成功");
                        break;
                    //账号资金
                    case 2:
                        var datacode2 = obj["Payload"];
                        // Derived totals: with FundsEnable 1000 and FundsFrozen 200, MarketValue
                        // is 1000, AssetBalance 1200 and CashOnHold 200. BuyingPower is taken from
                        // the payload as given.
                        result = new Funds()
                        {
                            EnableBalance = decimal.Parse(datacode2["FundsEnable"].ToString()),
                            FrozenBalance = decimal.Parse(datacode2["FundsFrozen"].ToString()),
                            OutOfBalance = decimal.Parse(datacode2["OutOfBalance"].ToString())
                        };

                        var funds = ((Funds)result);
                        funds.MarketValue = funds.EnableBalance;
                        funds.AssetBalance = funds.EnableBalance + funds.FrozenBalance;
                        funds.CashOnHold = funds.FrozenBalance;
                        funds.BuyingPower = decimal.Parse(datacode2["BuyingPower"].ToString());

                        type = MsgType.Funds;
                        break;
                    //持仓
                    case 3:
                        // The built list goes both to PositionPush subscribers and, through
                        // SendMsg, to the callback that requested it.
                        List<Position> positions = new List<Position>();
                        var datacode3 = obj["Payload"].ToObject<List<PositionJson>>();
                        Logger.Singleton.Info("持仓：" + obj["Payload"].ToString());
                        foreach (var res in datacode3)
                        {
                            Position position = new Position();

                            position.Side = res.Side;
                            position.CostPrice = res.CostPrice;
                            position.Name = res.StockName;
                            position.NewestPrice = res.LastPrice;
                            position.Symbol = res.Symbol;
                            position.Volume = res.Amount;
                            position.TurnOver = res.MortgageFunds;
                            positions.Add(position);



                        }
                        result = positions;
                        PositionPush?.Invoke(this, positions);
                        type = MsgType.Position;
                        break;
                    //挂单
                    case 4:
                        // Open-order list. Entries whose status is "已撤销" are left out. EntrustTime
                        // keeps the raw text, while DeliverTime is its time part, for example
                        // "09:31:05".
                        List<Entrust> entrustPushList = new List<Entrust>();
                        var datacode4 = obj["Payload"].ToObject<List<EntrustJson>>();
                        Logger.Singleton.Info("挂单：" + obj["Payload"].ToString());
                        foreach (var res in datacode4)
                        {
                            var entrust = new Entrust();
                            entrust.Symbol = res.Symbol;
                            entrust.Name = GetFuturesName(res.Symbol);

                            entrust.BuyOrSell = res.EntrustSide;
                            entrust.SideDesc = "无";
                            entrust.EntrustId = res.EntrustId;
                            entrust.EntrustPrice = res.EntrustPrice;
                            entrust.EntrustVolume = res.EntrustAmount;
                            entrust.EntrustState = res.Status;
                            entrust.EntrustTime = res.EntrustTime;
                            entrust.DeliverTime = DateTime.Parse(res.EntrustTime).ToString("HH:mm:ss");
                            entrust.EntrustType = res.EntrustType;

                            if (!entrust.EntrustState.Equals("已撤销"))
                            {
                                entrustPushList.Add(entrust);
                            }
                        }
                        result = entrustPushList;
                        type = MsgType.CancelList;
                        break;
                    //成交
                    case 5:
                        // Both EntrustTime and DeliverTime are the time part of the entrust time.
                        List<Entrust> entrustList = new List<Entrust>();
                        var datacode5 = obj["Payload"].ToObject<List<EntrustJson>>();
                        foreach (var res in datacode5)
                        {
                            var entrust = new Entrust();
                            entrust.Symbol = res.Symbol;
                            entrust.Name = GetFuturesName(res.Symbol);
                            entrust.BuyOrSell = res.EntrustSide;
                            entrust.SideDesc = "无";
                            entrust.EntrustId = res.EntrustId;
                            entrust.EntrustPrice = res.EntrustPrice;
                            entrust.DeliverPrice = res.DeliverPrice.ToString();
                            entrust.EntrustVolume = res.EntrustAmount;
                            entrust.DeliverVolume = res.DeliverAmount;
                            entrust.EntrustState = res.Status;
                            entrust.EntrustTime = DateTime.Parse(res.EntrustTime).ToString("HH:mm:ss");
                            entrust.DeliverTime = DateTime.Parse(res.EntrustTime).ToString("HH:mm:ss");
                            entrust.EntrustType = res.EntrustType;
                            entrustList.Add(entrust);
                        }
                        result = entrustList;
                        type = MsgType.RealEntrust;
                        break;
                    //成交日志查询
                    case 6:
                        // RealDeliver and HistoryDeliver share RequestType 6. RequestMsg uses the
                        // type name as the RequestId for both, so a RequestId of "HistoryDeliver"
                        // tells the two apart here.
                        List<Deliver> list = new List<Deliver>();
                        var datacode9 = obj["Payload"].ToObject<List<DeliverJson>>();

                        foreach (var res in datacode9)
                        {
                            Deliver deliver = new Deliver();
                            deliver.Symbol = res.Symbol;
                            deliver.Name = GetFuturesName(res.Symbol);
                            deliver.BuyOrSell = res.EntrustSide;
                            deliver.DeliverPrice = res.DeliverPrice;
                            deliver.DeliverVolume = res.DeliverAmount;
                            deliver.DeliverTime = res.DeliverTime;
                            deliver.DeliverBalance = res.DeliverBalance;
                            deliver.State = "已成";
                            deliver.Fee = res.Fee;
                            deliver.QueryParamStr = "";
                            deliver.EntrustId = res.EntrustId;
                            deliver.EntrustAmount = res.EntrustAmount;
                            list.Add(deliver);
                        }
                        result = list;
                        type = MsgType.RealDeliver;
                        if (obj["RequestId"].ToString() == MsgType.HistoryDeliver.ToString())
                        {
                            type = MsgType.HistoryDeliver;
                        }
                        break;
                    //下单成功
                    case 7:
                        // Payload is the new entrust id. RequestId is the
                        // "Order|symbol|side[|stopId]" or margin-call id that RequestMsg built, so
                        // SendMsg finds the waiting callback.
                        result = new OrderResponse() { EntrustId = obj["Payload"].ToString(), RequestId = obj["RequestId"].ToString() };
                        type = MsgType.Order;
                        break;
                    //撤单成功
                    case 8:
                        // Cancel and batch-cancel replies are passed on as the raw JSON text.
                        result = obj.ToString();
                        type = MsgType.UnOrder;
                        break;
                    //批量撤单成功
                    case 9:
                        result = obj.ToString();
                        type = MsgType.UnOrder;
                        break;
                    case 10001:
                        result = obj["Payload"].ToObject<StatisticDataC>();
                        type = MsgType.StatisticDataC;
                        break;

                    // Unknown request types are not dispatched.
                    default:
                        isRight = false;
                        break;
                }
            }
            else
            {
                // A failed init clears the stored login token.
                if (RequestType == 1)
                {
                    Logger.Singleton.Error("分户交易接口初始化失败");
                    VTradeFuturesLogin.Instance.LoginToken = null;
                }
                isSucceeded = false;
                // Order ids look like "Order|IF2406|1" or "Order|IF2406|1|abc", and cancel ids
                // like "UnOrder|IF2406|123". Index 1 is the symbol in both. Margin-call ids start
                // with "OrderMarginCall", so they are not recorded here.
                var requestIds = obj["RequestId"].ToString().Split('|');


                if (requestIds[0] == "Order" || requestIds[0] == "UnOrder")
                {
                    // Payload, if present, is preferred over ResponseMsg as the stored error text.
                    string msg = obj.ContainsKey("Payload") ? $"{obj["Payload"]}" : $"{obj["ResponseMsg"].ToString()}";
                    ErrorMsg model = new ErrorMsg();
                    model.Platform = string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Platform)?vTradeLogin.Platform: VTradeFuturesLogin.Instance.Platform;
                    model.Account = VTradeFuturesLogin.Instance.Account;
                    model.ErrorCode = code;
                    model.Msg = msg;
                    model.Symbol = requestIds[1];
                    if (requestIds[0] == "Order")
                    {
                        // Side "1" is recorded as a buy and anything else as a sell. For cancels
                        // index 2 is the entrust id, which is ignored.
                        model.OperateType = requestIds[2] == "1" ? "委买" : "委卖";
                    }
                    else if (requestIds[0] == "UnOrder")
                    {
                        model.OperateType = "撤单";
                    }
                    // Only orders sent with a stop-order id have a fourth segment; that id goes to
                    // ConditionErrorMsg handlers.
                    if (requestIds.Length >3) ConditionErrorMsg?.Invoke(this, requestIds[3]);

                    SqliteStorage.Instance.AddErrorMsg(model);//存储异常
                    AppEvent.OnRefreshErrorMsg(this, null);
                }


                // By default the callback gets the server message plus the code. For orders and
                // cancels it gets the whole JObject together with isSucceeded false.
                result = obj["ResponseMsg"]?.ToString() + "   错误码为：" + code;
                Logger.Singleton.Warn(obj.ToString());
                if (obj.ContainsKey("RequestType"))
                {
                    if (RequestType == 8)
                    {
                        type = MsgType.UnOrder;
                        result = obj;
                        //撤单
                    }
                    if (RequestType == 7)
                    {
                        type = MsgType.Order;
                        result = obj;
                        //下单
                    }
                }
            }

            // SendMsg matches on RequestId alone, so a failure reaches the same callback a success
            // would; the type only affects logging.
            if (isRight)
            {
                if (isPhush)
                {
                    SendNotify(result, isSucceeded, type);
                    return;
                }
                SendMsg(result, isSucceeded, obj["RequestId"].ToString(), type.ToString());
            }
        }

        /// <summary>
        /// Spaces are removed before matching, so "IF 2406" finds "IF2406". The first match's Alias
        /// is returned, or "" when nothing matches.
        /// </summary>
        private string GetFuturesName(string symbol)
        {
            var marketSymbol=symbol.Replace(" ","");
            var list=futureInfoList.Where(a=>a.Symbol==marketSymbol).ToList();
            if(list!=null&&list.Count > 0)
            {
                return list[0].Alias;
            }
            return "";
        }

        #endregion
        #region 事件

        /// <summary>
        /// 被挤下线
        /// </summary>
        public event EventHandler TradeKickOffLine;
        #endregion
        #region 分户交易通讯请求事件


        /// <summary>
        /// 向订阅的对象推送信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="obj2"></param>
        /// <param name="requestId"></param>
        /// <param name="msgType"></param>
        private void SendMsg(object obj, object obj2, string requestId, string msgType)
        {
            // Walks the keys by index from the end. Every callback waiting on this RequestId is
            // invoked and removed, so it fires once. If several callbacks share an id such as
            // "Funds", one reply answers all of them.
            if (obj != null)
            {
                //从后往前查找，提高后订阅先回调的概率
                for (int i = dicMsgs.Count - 1; i >= 0; i--)
                {
                    var key = dicMsgs.Keys.ElementAt(i);
                    if (dicMsgs[key].Equals(requestId))
                    {
                        if (msgType.Equals(MsgType.CancelList.ToString()))
                        {
                            Logger.Singleton.Info("挂单推给前端：" + obj.ToString());
                        }
                        key?.Invoke(obj, obj2);
                        dicMsgs.TryRemove(key, out requestId);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribers are matched on the MsgType name and stay registered after being called.
        /// </summary>
        private void SendNotify(object obj, object obj2, MsgType msgType)
        {
            if (obj != null)
            {
                string type = msgType.ToString();
                foreach (var item in dicSubs)
                {
                    if (item.Value.Equals(type))
                    {
                        item.Key?.Invoke(obj, obj2);
                    }
                }
            }
        }
        #endregion
        #region 分户交易

        /// <summary>
        /// No callback is registered, so the reply is handled only by the RequestType 1 branch of
        /// DoResponseMessage. The GUID suffix keeps it from matching any one-shot RequestId. If no
        /// socket exists, the write fails and is only logged.
        /// </summary>
        private void InitSocketRequest(string LoginToken)
        {
            var request = new { RequestId = "InitTrade" + Guid.NewGuid().ToString(), RequestType = 1, Payload = new object[] { LoginToken } };

            try
            {
                string JsonMsgStr = JsonConvert.SerializeObject(request, Newtonsoft.Json.Formatting.None);
                lock (sendLock)
                {
                    StreamWriter sw = new StreamWriter(tcpTrade.GetStream());
                    sw.WriteLine(JsonMsgStr);
                    sw.Flush();
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error("写入分户交易服务器数据失败：" + e.Message);
            }
        }
        /// <summary>
        /// 发送交易请求
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        /// <param name="type"></param>
        /// <param name="param"></param>
        public void GetMsg(Action<object, object> action, MarketType area, MsgType type, bool isNotify, params object[] param)
        {
            // When the session is not ready, a background task sleeps 50, 100, … 1000 ms, at most
            // about 10.5 s in total. If the session is still not ready after that, the request is
            // dropped and its callback never runs.
            try
            {
                if (IsTradeOnline && !isIniting)
                {
                    RequestMsg(action, area, type, isNotify, param);
                }
                else
                {
                    Task.Run(() =>
                    {
                        for (var times = 50; times <= 1000 && (!IsTradeOnline || isIniting); times += 50)
                        {
                            Thread.Sleep(times);
                        }
                        if (IsTradeOnline && !isIniting)
                        {
                            RequestMsg(action, area, type, isNotify, param);
                        }

                    });
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Warn("请求交易数据：" + e.Message);
            }
        }


        /// <summary>
        /// 发送交易请求核心逻辑
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        /// <param name="type"></param>
        /// <param name="param"></param>
        private void RequestMsg(Action<object, object> action, MarketType area, MsgType type, bool isNotify, params object[] param)
        {
            // Most requests use the type name as RequestId, so their replies match every callback
            // waiting on that name. Position and CancelList get a GUID so that each request has
            // its own callback.
            string requestId = type.ToString();
            object obj = null;

            switch (type)
            {
                case MsgType.Funds://主动发生连接心跳
                    obj = new { RequestId = requestId, RequestType = 2, Token = VTradeFuturesLogin.token };
                    break;
                case MsgType.Position:
                    requestId = Guid.NewGuid().ToString();
                    obj = new { RequestId = requestId, RequestType = 3, Token = VTradeFuturesLogin.token };
                    break;
                case MsgType.CancelList:
                    requestId = Guid.NewGuid().ToString();
                    obj = new { RequestId = requestId, RequestType = 4, Token = VTradeFuturesLogin.token };
                    break;
                case MsgType.RealEntrust:
                    // Needs two parameters, sent as strings in order.
                    obj = new { RequestId = requestId, RequestType = 5, Token = VTradeFuturesLogin.token, Payload = new object[] { param[0].ToString(), param[1].ToString() } };
                    break;
                case MsgType.RealDeliver:
                    obj = new { RequestId = requestId, RequestType = 6, Token = VTradeFuturesLogin.token };
                    break;
                case MsgType.HistoryDeliver:
                    obj = new { RequestId = requestId, RequestType = 6, Token = VTradeFuturesLogin.token, Payload = new object[] { param[0].ToString(), param[1].ToString() } };
                    break;
                //请求下单
                case MsgType.Order:
                 
                    // Parameter layout: 0 symbol, 1 price, 2 amount, 3 side (matchType), then an
                    // optional FOrderType at 4 and an optional stop-order id at 5.
                    string symbol = param[0].ToString();
                    int matchType = int.Parse(param[3].ToString());
                    if ( !isStopOrder)
                    {
                        decimal price= decimal.Parse(param[1].ToString());
                        int amount= int.Parse(param[2].ToString());
                        // A fifth parameter of any other type is ignored and the default order
                        // type is sent.
                        FOrderType orderType = param.Length > 4 && param[4] is FOrderType ? (FOrderType)param[4] : default(FOrderType);
                        string stopOrderId = param.Length > 5 ? param[5].ToString() : "";
                        // For example "Order|IF2406|1" or "Order|IF2406|1|abc". The error branch
                        // of DoResponseMessage splits this on '|' and reads index 1 as the symbol,
                        // 2 as the side and 3 as the stop-order id.
                        requestId = stopOrderId == "" ? $"{type}|{symbol}|{matchType}" : $"{type}|{symbol}|{matchType}|{stopOrderId}";
                        obj = new { RequestId = requestId, RequestType = 7, Token = VTradeFuturesLogin.token, Payload = new object[] {
                                symbol,
                                matchType,
                                price,
                                amount,
                                (int)orderType
                            } };
                    }
                    else
                    {
                        // With isStopOrder set, an error record is stored and the method returns
                        // before registering the callback, so the caller's action never runs.
                        ErrorMsg model = new ErrorMsg();
                        model.Platform = vTradeLogin.Platform;
                        model.Account = vTradeLogin.Account;
                        model.ErrorCode = 0;
                        model.OperateType = matchType == 1 ? "委买" : "委卖";
                        model.Msg = "行情不稳定，建议使用交易面板下单";
                        model.Symbol = symbol;
                        SqliteStorage.Instance.AddErrorMsg(model);//存储异常
                        AppEvent.OnRefreshErrorMsg(this, null);
                        return;
                    }
                    
                    break;
                //请求撤单
                case MsgType.UnOrder:
                    // Parameter layout: 0 entrust id, 1 price (decimal), 2 amount (int), 3 symbol.
                    // The RequestId carries the symbol and entrust id for the error branch.
                    string entrustId = param[0].ToString();
                    symbol = param[3].ToString();
                    requestId = $"{type}|{symbol}|{entrustId}";
                    obj = new { RequestId = requestId, RequestType = 8, Token = VTradeFuturesLogin.token, Payload = new object[] {
                                entrustId,
                                symbol,
                                decimal.Parse(param[1].ToString()),
                                int.Parse(param[2].ToString())
                               } };
                    break;
                //追保
                case MsgType.OrderMarginCall:
                    // Sent as a normal order (RequestType 7) with the Margin order type. The GUID
                    // gives each margin call its own RequestId, so its reply reaches only this
                    // callback.
                    symbol = param[0].ToString();
                    matchType = int.Parse(param[3].ToString());
                    requestId = $"{type}|{symbol}|{Guid.NewGuid().ToString()}";
                    obj = new { RequestId = requestId, RequestType = 7, Token = VTradeFuturesLogin.token, Payload = new object[] {
                                param[0].ToString(),
                                matchType,
                                decimal.Parse(param[1].ToString()),
                                int.Parse(param[2].ToString()),
                                (int)FOrderType.Margin
                            } };
                    break;

                case MsgType.StatisticDataC:
                    obj = new { RequestId = requestId, RequestType = 10001, Token = VTradeFuturesLogin.token };
                    break;
                case MsgType.NotifyEntrust:
                    obj = new { RequestId = requestId, RequestType = 101, Token = VTradeFuturesLogin.token };
                    break;
                // Unmapped types serialize to "null", which is not written. The callback is still
                // registered and waits in dicMsgs.
                default:
                    obj = null;
                    break;
            }
            string key = string.Empty;
            key = requestId.ToString();
            // The callback is registered before the write, so a fast reply read on the other
            // thread already finds it.
            if (isNotify)
            {
                dicSubs.AddOrUpdate(action, key, (k, v) => key);
            }
            else
            {
                dicMsgs.AddOrUpdate(action, key, (k, v) => key);
            }
            try
            {
                string JsonMsgStr = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
                JsonMsgStr = JsonMsgStr.ToString();
                lock (sendLock)
                {
                    // A new writer is created on the shared stream for each request, inside the
                    // lock so heartbeat and user writes cannot interleave.
                    bwTrade = new StreamWriter(tcpTrade.GetStream());

                    if (bwTrade != null && !string.IsNullOrEmpty(JsonMsgStr)&& JsonMsgStr!="null")
                    {
                        Logger.Singleton.Debug("发送给交易服务器的数据。"+ key);
                        bwTrade.WriteLine(JsonMsgStr);
                        bwTrade.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error("写入分户交易服务器数据失败...", e);
            }
        }


        #endregion
        #region 分户订阅推送
        /// <summary>
        /// 订阅
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        /// <param name="type"></param>
        public void SubscribeMsg(Action<object, object> action, MarketType area, MsgType type)
        {
        }
        /// <summary>
        /// 取消订阅
        /// </summary>
        public void RemovePushMsg(Action<object, object> key)
        {
            // Only persistent subscriptions are removed; one-shot callbacks leave dicMsgs only
            // when their reply arrives.
            string result = null;
            if (!dicSubs.TryRemove(key, out result))
            {
                Logger.Singleton.Error("取消交易订阅事件失败.");
            }
        }
        #endregion

        #region 自动回环止盈止损接口
        /// <summary>
        /// 自动回环止盈止损接口,改单
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        public void PlaceAutoSellOrder(Action<object, object> action, MarketType area, string stockCode,
            string entrustNo, decimal entrustPrice, AutoSellStatus autoSellStatus, OrderFrmType orderFrmType, TriggerStatus triggerStatus)
        {
        }

        #endregion

    }
}
