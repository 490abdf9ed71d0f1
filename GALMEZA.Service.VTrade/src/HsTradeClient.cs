/*
 * Maintains the single TCP session between this client and the account trading server: it builds
 * length-prefixed JSON requests, reads length-prefixed JSON responses and routes each reply or
 * push to registered callbacks, caches and error storage. StartServer must run first; it picks the
 * server endpoint, creates the callback dictionaries and caches, starts the heartbeat timer and
 * the queue consumer. A background loop then connects, sends the init request and reads frames
 * until the socket drops, and reconnects afterwards. Received bodies pass through dataBytesQueue
 * to one consumer task that calls DoResponseMessage, so responses are handled in arrival order on
 * that task. Requests go through RequestMsg or PlaceAutoSellOrder into SendData, which registers
 * the caller's callback by request id (one reply) or by message type (subscription) and writes
 * only while IsTradeOnline is true and isIniting is false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.ChineseBrokerCompliance;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.GlobolConfig;
using GALMEZA.Service.VTrade.Map;
using GALMEZA.Service.VTrade.Map.HS.HK;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using GALMEZA.Service.VTrade.TradeMonit;
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static GALMEZA.Common.ConfigHelper;
using System.Data;
using System.Linq;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.TradeModel;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System.CodeDom;
using GALMEZA.Service.VTrade.Memory.Hs;
using System.Collections.Generic;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// 分户交易链接
    /// 向客户端提供服务
    /// </summary>
    public class HsTradeClient : ITradeMsg, ITradeServiceState, ILastError
    {
        /// <summary>
        /// Guards creation of the shared instance in GetInstance; being static, it is shared by
        /// every HsTradeClient.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Static run flag read by the reconnect loop, the read loop and the State setter.
        /// CloseVTrade clears it and nothing shown sets it back, so after closing, the connection
        /// loops end and state changes stop being raised.
        /// </summary>
        private static bool isServerStatusRun = true;
        /// <summary>
        /// True from the moment a connection or init request starts until the server answers
        /// requestType 1 successfully. While it is true, SendData, ApiSendDataToTcp and GetEntrust
        /// hold back outgoing requests, though heartbeats and init requests still go out.
        /// </summary>
        private bool isIniting = false;
        public GlobolConfigServer globolConfigServer = GlobolConfigServer.Instance;
        public string channelCodeStr;
        /// <summary>
        /// This mapping and the three cache services below are assigned only in InitServer, so
        /// DoResponseMessage and RequestMsg rely on StartServer having run.
        /// </summary>
        private ITradeModelMapping tradeModelMapping;
        private ITradeCacheService tradeCacheService;
        /// <summary>
        /// 条件触发缓存
        /// </summary>
        private IAutoSellCacheService autoSellCacheService;
        /// <summary>
        /// L2条件触发缓存
        /// </summary>
        private IL2AutoSellCacheService l2AutoSellCacheService;
        public bool isStopOrder { get; set; } //智能监控停止委托

        /// <summary>
        /// Set while an entrust-list response (requestType 5) is being merged into the cache, so
        /// the timer's CheckAndGetEntrustCount does not start a second full reload meanwhile.
        /// </summary>
        private bool isMappingEntrust;
        /// <summary>
        /// Last entrust-list response; its totalCount is compared with the cached entrust count to
        /// decide whether more pages must be fetched. It is null until the first such response,
        /// which InitAllEntrust treats as a signal to ask for page one first.
        /// </summary>
        public GetEntrustDataIncomingEvent getEntrustDataIncoming { get; set; }
        /// <summary>
        /// Latest position snapshot, replaced on every successful requestType 3 reply.
        /// </summary>
        public GetPositionDataIncomingEvent getPositionDataIncomingEvent { get; set; }
        public ISymbolDataService symbolDataService { get; set; }
        public event EventHandler<string> ConditionErrorMsg;
        public event EventHandler<List<Model.Position>> PositionPush;
        public event EventHandler ConnectedEvent;

        private static HsTradeClient _instance;
        /// <summary>
        /// 分户交易链接单例
        /// </summary>
        public static HsTradeClient Instance
        {
            get
            {
                return GetInstance();
            }
        }
        /// <summary>
        /// Set once ExcuteChinaIpCheck has run with an ipCheckServer present. TimerFunc keeps
        /// retrying the check until then, and CheckCanTrade refuses buys while it is false if IP
        /// checking is required.
        /// </summary>
        bool isIpCheck = false;
        ///合规终端检测
        public GALMEZA.ChineseBrokerCompliance.IIpCheckServer ipCheckServer { get; set; }
        MapClientMonitInfo mapClientMonitInfo = MapClientMonitInfo.Instance;
        /// <summary>
        /// Double-checked locking: the outer null test avoids taking _lock once the instance
        /// exists, and the inner test stops two threads that both passed the outer test from each
        /// creating an instance.
        /// </summary>
        private static HsTradeClient GetInstance()
        {
            if (_instance == null)
            { 
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new HsTradeClient(); 
                    }
                }
            }
            return _instance;
        } 

        VTrade.TradeMonit.TradeMonitServer tradeMonitServer = TradeMonitServer.Instance;
        /// <summary>
        /// 定时任务会话
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// 分户交易服务器地址
        /// </summary>
        public IPEndPoint addressHouseTrade { get; set; }

        /// <summary>
        ///  分户交易服务器心跳时间
        /// </summary>
        private DateTime receiveHeartbeats;

        /// <summary>
        /// 分户交易服务服务器时间(UTC)
        /// </summary>
        private DateTime netDateTime = new DateTime();


        /// <summary>
        /// 交易通道ip
        /// </summary>
        public static string tradeIP_HK = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradeIPAddress_HK");

        /// <summary>
        /// 交易通道ip
        /// </summary>
        public static string tradeIP = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradeIPAddress");

        /// <summary>
        /// 交易通道端口
        /// </summary>
        public static string tradePort = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort");

        /// <summary>
        /// 交易通道模拟ip
        /// </summary>
        public static string tradeIP_Sim = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradeIPAddress_Sim");

        /// <summary>
        /// 交易通道模拟端口
        /// </summary>
        public static string tradePort_Sim = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort_Sim");

        /// <summary>
        ///  交易每日通道IP
        /// </summary>
        public static string tradeIP_Daliy = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradeIPAddress_Daliy");

        /// <summary>
        ///  交易每日通道端口
        /// </summary>
        public static string tradePort_Daliy = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort_Daliy");


        /// <summary>
        ///  交易每日模拟通道IP
        /// </summary>
        public static string tradeIP_Sim_Daliy = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradeIPAddress_Sim_Daliy");

        /// <summary>
        ///  交易每日模拟通道端口
        /// </summary>
        public static string tradePort_Sim_Daliy = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort_Sim_Daliy");
        /// <summary>
        /// Hand-off between the socket read loop (producer) and HandleDateBytesQueue (single
        /// consumer); each item is one complete frame body without its 4-byte header.
        /// </summary>
        private ConcurrentQueue<byte[]> dataBytesQueue = new ConcurrentQueue<byte[]>();
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        /// <summary>
        /// Heartbeat period in seconds. TimerFunc switches it between 3 and 12, and the timeout in
        /// ExcuteTimerFunc is derived from it.
        /// </summary>
        private int heartBeatSecond = 3;
        /// <summary>
        /// Makes the first timer tick start the heartbeat clock, instead of judging a timeout
        /// against an unset receiveHeartbeats.
        /// </summary>
        private bool isFirstHeartbeat = true;
        public HsTradeClient()
        {
        }
        object ExcuteChinaIpCheckObj = new object();
        /// <summary>
        /// Chooses the endpoint from isDaliy and Platform. The daily settings are host names
        /// resolved through DNS, taking the first returned address; the other settings must be
        /// literal IP addresses for IPAddress.Parse. With a Platform other than "0" or "1" the
        /// endpoint is left unset. It then creates the caches and callback dictionaries, starts the
        /// timer, hooks the login event to resend the init request and starts the long-running
        /// queue consumer.
        /// </summary>
        private void InitServer()
        {
            if (vTradeLogin.isDaliy)
            {                 
                if (vTradeLogin.Platform == "0")
                {
                    var tradeServerAddr = Dns.GetHostEntry(tradeIP_Daliy).AddressList[0];
                    addressHouseTrade = new IPEndPoint(tradeServerAddr, Convert.ToInt32(tradePort_Daliy));
                }
                else if (vTradeLogin.Platform == "1")
                {
                    var tradeServerAddr = Dns.GetHostEntry(tradeIP_Sim_Daliy).AddressList[0];
                    addressHouseTrade = new IPEndPoint(tradeServerAddr, Convert.ToInt32(tradePort_Sim_Daliy));
                }
            }
            else
            {
                if (vTradeLogin.Platform == "0")
                {
                    // Every branch of this switch uses tradeIP_HK with tradePort, so the trade
                    // source does not change the live endpoint here.
                    switch (globolConfigServer.tradeSource)
                    {
                        case TradeSource.HK:
                            addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP_HK), Convert.ToInt32(tradePort));
                            break;
                        case TradeSource.CN:
                            addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP_HK), Convert.ToInt32(tradePort));
                            break;
                        default:
                            addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP_HK), Convert.ToInt32(tradePort));
                            break;
                    }
                }
                else if (vTradeLogin.Platform == "1")
                {
                    addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP_Sim), Convert.ToInt32(tradePort_Sim));
                }
            }

            tradeModelMapping = new TradeModelMapping();
            tradeCacheService = TradeCacheService.Instance;
            autoSellCacheService = AutoSellCacheService.Instance;
            l2AutoSellCacheService = L2AutoSellCacheService.Instance;
            // 定时任务
            dicSubs = new ConcurrentDictionary<Action<object, object>, String>();
            dicMsgs = new ConcurrentDictionary<Action<object, object>, String>();
            // First tick after 5000 ms, then every heartBeatSecond*1000 ms (3000 ms at start);
            // TimerFunc may later change the period.
            timer = new System.Threading.Timer(TimerFunc, this, 5000, heartBeatSecond * 1000);
            vTradeLogin.LoginTradeEvent += InitTradeEvent;
            // LongRunning asks the scheduler for a dedicated thread, because the consumer loops
            // for the life of the process.
            Task.Factory.StartNew(HandleDateBytesQueue, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// Drains the queue completely, then sleeps 10 ms before polling again, so a frame waits
        /// roughly 10 ms plus the time taken by the frames ahead of it. Frames are handled one at a
        /// time in the order the read loop enqueued them. HandleTradeDateBytes catches its own
        /// errors, so one bad frame does not end this loop.
        /// </summary>
        private async void HandleDateBytesQueue()
        {
            try
            {
                while (true)
                {
                    while (dataBytesQueue.TryDequeue(out var dataBytes))
                    {
                        HandleTradeDateBytes(dataBytes);
                    }
                    await Task.Delay(10);
                }
            }
            catch(Exception ex)
            {

            }
        }
        /// <summary>
        /// Raises the raw-bytes event, decodes the body as UTF-8 JSON and dispatches it. Any
        /// received frame, not only a heartbeat reply, refreshes receiveHeartbeats, so steady
        /// traffic alone keeps the connection from timing out. Parse or handler exceptions are
        /// logged and the frame is dropped.
        /// </summary>
        private void HandleTradeDateBytes(byte[] dataBytes)
        {
            try
            {                
                AppEvent.OnHsTradeDataEvent(dataBytes); 
                string ret = Encoding.UTF8.GetString(dataBytes);
                receiveHeartbeats = DateTime.Now;
                DoResponseMessage(ret);
            } 
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error(string.Format("处理交易字节异常:{0}", ex));
            }
        }
        /// <summary>
        /// Runs on each login event and resends the init request with the current LoginToken over
        /// the existing socket.
        /// </summary>
        private void InitTradeEvent(object sender, StringEventArgs e)
        {
            InitSocketLink();
        }
        /// <summary>
        /// 定时任务
        /// </summary>
        /// <param name="obj"></param>
        private void TimerFunc(object obj)
        {
            ExcuteTimerFunc();
            // Between 07:00 and 08:09 local time the period is stretched to 12 s; otherwise it is
            // 3 s. The heartBeatSecond test makes each switch happen once, and timer.Change
            // restarts the schedule with the next tick 1 s later. Example: at 07:00 the 3 s period
            // becomes 12 s, which raises the timeout in ExcuteTimerFunc from 7 s to 25 s.
            if (DateTime.Now.Hour == 7 || (DateTime.Now.Hour == 8 && DateTime.Now.Minute < 10))
            {
                if (heartBeatSecond == 3)
                {
                    heartBeatSecond = 12;
                    timer.Change(1000, heartBeatSecond * 1000);
                }
            }
            else
            {
                if (heartBeatSecond == 12)
                {
                    heartBeatSecond = 3;
                    timer.Change(1000, heartBeatSecond * 1000);
                }
            }

            // Retries the public-IP region check on every tick while checking is required and no
            // check has completed yet, for example when ipCheckServer was assigned after
            // connecting.
            if (vTradeLogin.strategyNoAccount.checkip && isIpCheck == false)
            {
                ExcuteChinaIpCheck();
            }
        }

        /// <summary>
        /// Does nothing until a password exists. The timeout is heartBeatSecond*2+1 seconds since
        /// the last received frame: 7 s at the 3 s period, 25 s at 12 s. On timeout it closes the
        /// socket, which ends the read loop so StartHouseTradeClient reconnects, and it resets the
        /// clock so the next tick does not time out again at once. Otherwise it sends a heartbeat
        /// and, if still offline with a LoginToken, resends the init request.
        /// </summary>
        void ExcuteTimerFunc()
        {
            if (string.IsNullOrEmpty(vTradeLogin.Password))
            {
                return;
            }

            // Asks the monitor server to check pending requests, passing 2. This runs on every
            // tick that has a password, before the heartbeat logic.
            tradeMonitServer.CheckResponseDelay(2);
            if (isFirstHeartbeat)
            {
                receiveHeartbeats = DateTime.Now;
                isFirstHeartbeat = false;
                SendHeartBeat();
            }
            else if ((DateTime.Now - receiveHeartbeats).TotalSeconds > heartBeatSecond * 2 + 1) 
            {
                IsTradeOnline = false;
                StopTradeClient();
                Logger.Singleton.Info("超过5s未收到心跳");
                receiveHeartbeats = DateTime.Now;
            }
            else
            {
                SendHeartBeat();
                if (IsTradeOnline == false && !string.IsNullOrEmpty(vTradeLogin.LoginToken))
                {
                    Logger.Singleton.Info("重新初始化");
                    InitSocketLink();
                }
               
            }
            // Runs on every tick that got past the password check, including the timeout path.
            CheckAndGetEntrustCount();
        }
        /// <summary>
        /// Marks the session as initialising before sending init, so ordinary requests are held
        /// back until the requestType 1 success reply clears isIniting.
        /// </summary>
        private void InitSocketLink()
        {
            isIniting = true;
            Logger.Singleton.Info("重新登录股票交易接口,初始化分户交易接口");
            InitSocketRequest(vTradeLogin.LoginToken);
        }
        /// <summary>
        /// Starts a full paged reload when the server reported more entrusts than the cache holds,
        /// e.g. totalCount 250 against 200 cached entries. It waits while a requestType 5 response
        /// is being merged. Errors are logged rather than thrown, because this runs on the timer
        /// thread.
        /// </summary>
        private void CheckAndGetEntrustCount()
        {
            try
            {
                if (getEntrustDataIncoming != null && isMappingEntrust == false && 
                    getEntrustDataIncoming.totalCount > tradeCacheService.entrusts.Count) 
                {
                    Logger.Singleton.Info(string.Format("发现客户端订单数:{0}与分户订单数不一致:{1}", tradeCacheService.entrusts.Count, getEntrustDataIncoming.totalCount));
                    InitAllEntrust();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info(string.Format("检测订单数量异常:{0}", ex));
            }
           
        }
        /// <summary>
        /// The heartbeat bypasses the IsTradeOnline/isIniting gate, so it is sent even during
        /// initialisation; when the socket is gone, SendDataToTcp only logs.
        /// </summary>
        private void SendHeartBeat()
        {
            Heart heart = new Heart(0);
            Instance.SendDataToTcp(heart);
        }
        /// <summary>
        /// Set true only by a successful init reply (requestType 1); cleared by StopTradeClient,
        /// read errors, disconnects and heartbeat timeouts.
        /// </summary>
        public bool IsTradeOnline { get; private set; }

        private string LastError { get; set; }


        public string GetLastError()
        {
            return LastError;
        }

        private DateTime lastStartTime;
        /// <summary>
        /// 启动连接交易服务 
        /// </summary>
        public void StartServer()
        {
            // InitServer must complete before the connection loop starts: the loop needs
            // addressHouseTrade, and response handling needs the caches and dictionaries it
            // creates. The loop then runs on a thread-pool task and does not report back to this
            // caller.
            InitServer();
            Task.Run(() =>
            {
                Instance.lastStartTime = DateTime.Now;
                Instance.StartHouseTradeClient();
            });
        }
        /// <summary>
        /// Subscriptions map a callback to a message-type name. SendNotify calls every callback
        /// whose value matches a push type and leaves it registered until RemovePushMsg.
        /// </summary>
        ConcurrentDictionary<Action<object, object>, String> dicSubs;
        /// <summary>
        /// One-shot requests map a callback to a request id. SendMsg calls and removes the callback
        /// when the response with that id arrives. Keys are delegates, so registering the same
        /// delegate again replaces its earlier request id.
        /// </summary>
        ConcurrentDictionary<Action<object, object>, String> dicMsgs;

        private TcpClient tcpTrade;
        private StreamReader brTrade;
        private StreamWriter bwTrade;
        /// <summary>
        /// 分户交易服务器连接线程
        /// </summary>
        private async void StartHouseTradeClient()
        {
            while (isServerStatusRun)
            {
                // Clears any previous socket first, so SendDataToTcp does not write to the old
                // connection while the new one is being opened.
                StopTradeClient();
                isIniting = true;
                try
                {
                    tcpTrade = new TcpClient();
                    Logger.Singleton.Info("开始连接股票分户交易服务器...");
                    AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.NetEvent, (int)ClientNetEventType.关键事件1, "交易服务器连接成功"));
                    State = ConnectionState.Connecting;
                    // Synchronous connect: it blocks this pool thread until it succeeds or throws,
                    // and a throw goes to the 5 s retry below.
                    tcpTrade.Connect(addressHouseTrade);
                    // When required, the compliance IP check runs right after connecting, so
                    // CheckCanTrade has a result before orders are placed.
                    if (tcpTrade.Client.LocalEndPoint is IPEndPoint ip)
                    {
                        if (vTradeLogin.strategyNoAccount.checkip)
                        {
                            ExcuteChinaIpCheck();
                        } 
                    }
                }
                catch (Exception ex)
                {
                    GALMEZA.Common.Logs.Logger.Singleton.Info("股票分户交易服务器连接失败...", ex);
                    await Task.Delay(5000);
                    continue;
                }
                try
                {
                    // Uses token here, whereas login events and heartbeat recovery send LoginToken
                    // through InitSocketLink.
                    if (!string.IsNullOrEmpty(vTradeLogin.token))
                    {
                        InitSocketRequest(vTradeLogin.token);
                    }

                    // Returns when the peer closes, the read fails or the client is stopped; the
                    // lines after it treat every such return as a disconnect.
                    await ReadDataByTradeClient();
                    Logger.Singleton.Info("分户交易服务器断开"); 
                    AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.NetEvent, (int)ClientNetEventType.关键事件2, "交易服务断开"));
                    IsTradeOnline = false;
                    // Exits only when CloseVTrade has cleared the run flag. Otherwise isIniting is
                    // set, so requests stay held back until the next init succeeds.
                    if (isServerStatusRun == false)
                    { 
                        break;
                    }
                    isIniting = true;
                    await Task.Delay(500);
                }
                catch (Exception ex)
                {
 
                    GALMEZA.Common.Logs.Logger.Singleton.Info("接收分户交易服务器消息失败...", ex); 
                }
            } 
        }
        /// <summary>
        /// Serialised by ExcuteChinaIpCheckObj, so the timer and the connect loop do not run it
        /// together. It blocks on the public-IP lookup and the region query, then marks the check
        /// done; CheckCanTrade afterwards reads ipCheckServer.isChinaIp. An exception from either
        /// call propagates, and inside the connect loop it counts as a failed connection with the 5
        /// s retry. Without an ipCheckServer nothing is marked and the timer retries.
        /// </summary>
        private void ExcuteChinaIpCheck()
        {
            lock (ExcuteChinaIpCheckObj)
            {
                if (ipCheckServer != null)
                {
                    var ip = IPAddressHelper.GetPublicIpAsync().Result;
                    var isChina = ipCheckServer.IsChinaMainlandIP(ip).Result;
                    isIpCheck = true;
                }
            }
        }
        /// <summary>
        /// 读取服务器数据流
        /// </summary>
        /// <returns></returns>
        private async Task ReadDataByTradeClient()
        {
            // Each frame is a 4-byte length header in BitConverter's host byte order followed by
            // that many body bytes, the same layout SendDataToTcp writes.
            var stream = tcpTrade.GetStream();
            while (isServerStatusRun)
            {
                try
                {
                    // StopTradeClient may set tcpTrade to null from another thread; the loop then
                    // stops at this check, at the Connected test, or through the exception handler
                    // below.
                    if (tcpTrade == null && !IsTradeOnline)
                    {
                        break;
                    }

                    if (!tcpTrade.Connected)
                    {
                        break;
                    }

                    byte[] headBytes = new byte[4];
                    int readHeadTotal = 0;
                    // ReadAsync may return fewer bytes than asked, so the header is accumulated
                    // until all 4 bytes are in. A 0-byte read means the peer closed and ends the
                    // read.
                    while (readHeadTotal < headBytes.Length)
                    {
                        int length = await stream.ReadAsync(headBytes, readHeadTotal, headBytes.Length - readHeadTotal);
                        if (length == 0)
                        {
                            Logger.Singleton.Warn("连接已关闭（读包头返回0）");
                            return; // 连接已关闭
                        }
                        readHeadTotal += length;
                    }

                    // 读取包体
                    int bodyLength = BitConverter.ToInt32(headBytes, 0);
                    string ret = null;
                    try
                    {
                        // A header of zero or a negative value enqueues nothing, and the loop goes
                        // on to the next header.
                        if (bodyLength > 0)
                        {
                            int total = 0;
                            // Reads in chunks of at most 81920 bytes into a growable MemoryStream,
                            // so a large body needs no single large read buffer. Example: with
                            // full reads, a 200000-byte body arrives as 81920 + 81920 + 36160
                            // bytes.
                            var chunkBytes = new byte[Math.Min(bodyLength, 81920)];
                            using (var bodyStream = new MemoryStream(chunkBytes.Length))
                            {
                                while (total < bodyLength)
                                {
                                    int length = await stream.ReadAsync(chunkBytes, 0, Math.Min(chunkBytes.Length, bodyLength - total));
                                    if (length == 0)
                                    {
                                        Logger.Singleton.Warn("连接已关闭（读包体返回0）");
                                        return; // 连接已关闭
                                    }
                                    bodyStream.Write(chunkBytes, 0, length);
                                    total += length;
                                }
                                // Only a complete body is queued. The consumer task decodes it, so
                                // this loop goes straight back to reading the next frame.
                                dataBytesQueue.Enqueue(bodyStream.ToArray()); 
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Error("解析交易数据异常：" + ret.ToString() + ex.Message);


                    }
                    ret = null;
                }
                catch (Exception ex)
                {
                    // A close already recorded by StopTradeClient keeps State Closed. Any other
                    // failure is reported as Broken before the loop ends and the reconnect loop
                    // takes over.
                    if (State != ConnectionState.Closed)
                    {
                        State = ConnectionState.Broken;
                    }

                    Logger.Singleton.Error("分户交易服务器接收异常", ex);
                    IsTradeOnline = false;
                    break;
                }
            }
        }

        /// <summary>
        /// 停止分户服务链接
        /// </summary>
        private void StopTradeClient()
        {
            try
            {
                // Marks the session offline and detaches tcpTrade before closing, so senders on
                // other threads see null and skip writing instead of using a socket that is being
                // closed. State becomes Closed only if the socket was still connected; a dead
                // socket keeps the previous state.
                IsTradeOnline = false;
                var temp = tcpTrade;
                tcpTrade = null;

                if (temp != null && temp.Connected)
                {
                    if (brTrade != null)
                    {
                        brTrade.Close();
                    }

                    if (bwTrade != null)
                    {
                        bwTrade.Close();
                    }

                    if (temp != null)
                    {
                        temp.Close();
                    }

                    State = ConnectionState.Closed;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("关闭交易服务异常:{0}", ex));
            }
        }
        /// <summary>
        /// Starts as Connecting. The setter raises StateChange on each assignment, even when the
        /// value is unchanged.
        /// </summary>
        private ConnectionState _state = ConnectionState.Connecting;
        /// <summary>
        /// 连接状态
        /// </summary>
        public ConnectionState State
        {
            get
            {
                return _state;
            }
            // Events are suppressed once the run flag is cleared, and exceptions from handlers are
            // logged so they cannot break the caller's connection logic.
            private set
            {
                _state = value;
                try
                {
                    if (isServerStatusRun)
                    {
                        StateChange?.Invoke(this, _state);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Info("股票交易服务重连触发异常:" + ex?.ToString());
                }
            }
        }
        public event EventHandler Reconnect;
        public event EventHandler<ConnectionState> StateChange; 
        public event EventHandler TradeKickOffLine;
        /// <summary>
        /// 关闭交易服务
        /// </summary>
        public static void CloseVTrade()
        {
            // A due time of -1 (Timeout.Infinite) stops further ticks, so no heartbeat or re-init
            // follows. The run flag is cleared before the socket is closed, so when
            // ReadDataByTradeClient returns, StartHouseTradeClient sees the flag and breaks
            // instead of reconnecting. The timer is created in StartServer, which therefore has to
            // have run.
            Instance.timer.Change(-1, 1);
            isServerStatusRun = false;
            Instance.StopTradeClient();
        }
        /// <summary>
        /// 处理交易返回的结果
        /// </summary>
        /// <param name="ResponseData"></param>
        public void DoResponseMessage(string ResponseData)
        {
            // Dispatches one JSON response by RequestType and, for successes with RequestType 0,
            // by ResponseType. Frames without ResponseCode are ignored. RequestType and
            // ResponseType must be present and numeric, or int.Parse throws and
            // HandleTradeDateBytes logs it. Code 0 is success, -2 a login taken over, and any
            // other code a failure. Past the ResponseCode check, a non-empty RequestId finally
            // passes the chosen data to the monitor server.
            object data = null;
            bool isSuccessed2 = true;
            MsgType msgType = 0;
            GALMEZA.Common.Logs.Logger.Singleton.Info(ResponseData);

            JObject js = JObject.Parse(ResponseData);
            if (!js.ContainsKey("ResponseCode")) return;
            int requestType = int.Parse(js["RequestType"].ToString());
            int responsecode = int.Parse(js["ResponseCode"].ToString());
            int responseType = int.Parse(js["ResponseType"].ToString());
            string requestId = "";
            if (js.ContainsKey("RequestId"))
            {
                requestId = js["RequestId"].ToString();
            }
            if (responsecode == 0)
            {
                switch (requestType)
                {
                    case 10://查询媒体文件
                        break;
                    case 11:
                        break;
                    case 12:
                        break;
                    case 0:
                        // RequestType 0 carries pushes not tied to a single request, so they go to
                        // subscribers through SendNotify rather than to one-shot callbacks.
                        // ResponseTypes 103 and 104 are accepted and ignored.
                        switch (responseType)
                        {
                            //HK-订单回报推送
                            case 103:
                                break;
                            case 104:
                                break;
                            // The mapper yields either an entrust update or a fill; in this case
                            // the raw HSC order goes to the monitor queue first. A failed entrust
                            // is recorded with its reject reason, falling back to the reject code.
                            // A failed fill prefers the reject code and falls back to the reason.
                            case 101:
                                {
                                    PushEntrustDataIncomingEvent push = tradeModelMapping.MapToPushEntrust(js);
                                    tradeMonitServer.AddHscOrderToQueue(push.hscEntrust);
                                    if (push.entrustPush != null)
                                    {
                                        msgType = MsgType.NotifyEntrust;
                                        data = push.entrustPush;
                                        if (!push.entrustPush.success)
                                        {
                                            string errMsg = string.IsNullOrEmpty( push.entrustPush.RejectReason) ? push.entrustPush.RejectCode : push.entrustPush.RejectReason;
                                                HandleError(push.entrustPush.Symbol, push.entrustPush.Side, errMsg); 
                                        }
                                    }
                                    else
                                    {
                                        msgType = MsgType.Trade;
                                        data = push.deliverPush;
                                        if (!push.deliverPush.success)
                                        {
                                            string errMsg = string.IsNullOrEmpty(push.deliverPush.RejectCode) ? push.deliverPush.RejectReason : push.deliverPush.RejectCode;
                                            HandleError(push.deliverPush.Symbol, push.deliverPush.Side, errMsg);
                                        }
                                         
                                    }
                                    SendNotify(data, isSuccessed2, msgType);
                                }
                                break;
                            //HK-成交推送
                            case 102:
                                // The raw JSON text is passed to Trade subscribers without
                                // mapping.
                                data = js.ToString();
                                msgType = MsgType.Trade;
                                SendNotify(data, isSuccessed2, msgType);
                                break;
                            case 105:
                                {
                                    // For a triggered condition order, the error is stored against
                                    // the first cached entrust whose id ends with the record's
                                    // fromSourceId; for example, "123" matches an EntrustId ending
                                    // in "123". With no match, no error is stored. Both condition
                                    // caches are updated before subscribers are notified.
                                    var autoSellOrder1 = js["Payload"].ToObject<AutoSellRecord>();
                                    if (autoSellOrder1.triggerStatus == (int)TriggerStatus.Triggered)
                                    {
                                        var entrust = tradeCacheService.entrusts.Where(a => a.EntrustId.EndsWith(autoSellOrder1.fromSourceId))?.FirstOrDefault();
                                        if (entrust != null)
                                        {
                                            HandleError(entrust.Symbol, autoSellOrder1.side, autoSellOrder1.errorMsg);
                                        }
                                    }
                                    data = autoSellOrder1;
                                    autoSellCacheService.AddORUpdataAutoSellRecordByPush(autoSellOrder1);
                                    l2AutoSellCacheService.AddORUpdataAutoSellRecordByPush(autoSellOrder1);
                                    msgType = MsgType.SubAutoSell;
                                    SendNotify(data, isSuccessed2, msgType);
                                }
                                break;
                            case 201:
                                {
                                    // The takeover event is raised with the message as its sender
                                    // and no event arguments.
                                    Logger.Singleton.Info("登陆被挤下线");
                                    TradeKickOffLine.Invoke("登陆被挤下线", null);
                                    break;
                                }
                        }
                        break;
                    // Init succeeded. The session opens for ordinary requests, ConnectedEvent and
                    // StateChange fire, and on the first success it also starts loading all
                    // entrusts.
                    case 1:
                        isIniting = false;
                        IsTradeOnline = true;
                        ConnectedEvent?.Invoke(this,null);
                        State = ConnectionState.Open;
                        if (isInitAllEntrust == false)
                        {
                            InitAllEntrust();
                        }
                        Logger.Singleton.Info("分户交易接口初始化成功");
                        break;
                    case 2:
                        //查询资金
                        data = tradeModelMapping.MapToFunds(js).funds;
                        // Funds, positions and the other request replies below are answered
                        // through SendMsg, which matches the waiting callback by RequestId.
                        msgType = MsgType.Funds;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString()); 
                        break;
                    case 3:
                        //查询持仓
                        GALMEZA.Common.Logs.Logger.Singleton.Info("持仓：" + js["Payload"].ToString());
                        // The position response is kept as the latest snapshot and pushed to
                        // PositionPush listeners before the waiting callback gets the same list.
                        GALMEZA.Service.VTrade.Map.HS.HK.GetPositionDataIncomingEvent position =  tradeModelMapping.MapToPositions(js);
                        List<Model.Position> positions = position.positionList;
                        data = positions;
                        getPositionDataIncomingEvent = position;
                        PositionPush?.Invoke(this, positions);
                        msgType = MsgType.Position;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString()); 
                        break;
                    case 4:
                        //当日回报
                        data = tradeModelMapping.MapToEntrusts(js).entrustList;
                        GALMEZA.Common.Logs.Logger.Singleton.Info("挂单：" + js["Payload"].ToString());
                        // The entrust list is merged into the cache, but no callback is answered
                        // here; only the final monitor update receives the list.
                        List<Model.Entrust> realtimeEntrusts = tradeModelMapping.MapToEntrusts(js).entrustList;
                        tradeCacheService.UpdataEntrusts(realtimeEntrusts);
                        data = realtimeEntrusts;
                        msgType = MsgType.CancelList;
                        break;
                    case 5:
                        //校验订单回报
                        isMappingEntrust = true;
                        GetEntrustDataIncomingEvent getEntrust = tradeModelMapping.MapToEntrusts(js);
                        var entrustList = getEntrust.entrustList;
                        if(entrustList!=null)
                        {
                            var entrustStateHash = entrustList.Select(a => new { a.EntrustIdInt, a.EntrustStateInt })?.ToList();
                            GALMEZA.Common.Logs.Logger.Singleton.Info("查询订单回报记录:"+JsonConvert.SerializeObject(entrustStateHash, Newtonsoft.Json.Formatting.None));
                        }
                        tradeCacheService.UpdataEntrusts(entrustList);
                        getEntrustDataIncoming = getEntrust;
                        if(requestId.Contains(MsgType.RealEntrust.ToString()))
                        { 
                            SendMsg(tradeCacheService.entrusts, isSuccessed2, requestId, MsgType.RealEntrust.ToString());
                        }
                        if (requestId.Contains(MsgType.CancelList.ToString()))
                        {
                            SendMsg(tradeCacheService.canCancelEntrusts, isSuccessed2, requestId, MsgType.CancelList.ToString());
                        }
                        if (requestId.Contains(MsgType.RealDeliver.ToString()))
                        {
                            SendMsg(tradeCacheService.delivers, isSuccessed2, requestId, MsgType.RealDeliver.ToString());
                        }
                        // On the first reply after startup, this either requests the remaining
                        // pages or, if the cache already holds totalCount entries, only marks
                        // loading as done.
                        if (isInitAllEntrust == false)
                        {
                            InitAllEntrust();
                        }
                        isMappingEntrust = false;
                        break;
                    case 6:
                        //查询成交
                        List<Deliver> delivers = new List<Deliver>();
                        // Each server fill record is copied into the client's Deliver model,
                        // marked as filled and given an empty query string.
                        foreach (var deliver in js["Payload"].ToObject<List<DeliverJson>>())//json
                        {
                            Deliver old = new Deliver();
                            old.Symbol = deliver.Symbol;
                            old.Name = deliver.StockName;
                            old.BuyOrSell = deliver.EntrustSide;
                            old.DeliverPrice = deliver.DeliverPrice;
                            old.DeliverVolume = deliver.DeliverAmount;
                            old.DeliverTime = deliver.DeliverTime;
                            old.DeliverBalance = deliver.DeliverBalance;
                            old.State = "已成";
                            old.Fee = deliver.Fee;
                            old.QueryParamStr = "";
                            old.EntrustId = deliver.EntrustId;
                            old.EntrustAmount = deliver.EntrustAmount;
                            delivers.Add(old);
                        }
                        data = delivers;
                        msgType = MsgType.RealDeliver;
                        // Only a RequestId equal to the bare name HistoryDeliver relabels the
                        // reply; the callback itself is still found by RequestId in SendMsg.
                        if (js["RequestId"].ToString() == MsgType.HistoryDeliver.ToString())
                        {
                            msgType = MsgType.HistoryDeliver;
                        }
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;
                    case 7:
                        //买入
                        OrderResponse orderResponse = new OrderResponse()
                        {
                            EntrustId = js["Payload"]["entrustNo"].ToString(),
                            RequestId = requestId,
                        };
                        data = orderResponse;
                        msgType = MsgType.Order;
                        // When the RequestId has at least 36 characters, its last 36 are used as
                        // the key that attaches the returned entrust number to the waiting
                        // condition-order entry. The monitor also links the request to the entrust
                        // number.
                        if (orderResponse.RequestId.Length >= 36)
                        {
                            var id = orderResponse.RequestId.Substring(orderResponse.RequestId.Length - 36, 36);
                            l2AutoSellCacheService.mapL2AutoSell.UpdateEntrustIdToAutoSellFistWaitCommitDic(id, orderResponse.EntrustId);
                        }
                        tradeMonitServer.UpdataPlaceOrderResponseToMonitDic(orderResponse.RequestId, orderResponse.EntrustId);
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;
                    case 8:
                        //撤单
                        data = js.ToString();
                        msgType = MsgType.UnOrder;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;
                    case 9:
                        //改单
                        data = js.ToString();
                        msgType = MsgType.ChangeOrder;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;
                    case 13:
                        //条件卖出响应
                        var autoSellOrder = js["Payload"].ToObject<AutoSellOrder>();
                        // The numeric status is also stored as an AutoSellStatus and the RequestId
                        // attached before both condition caches are updated from the reply.
                        autoSellOrder.autoSellStatus = (AutoSellStatus)autoSellOrder.status;
                        autoSellOrder.requestId = requestId;
                        autoSellCacheService.AddORUpdataAutoSellRecordByOrderResponse(autoSellOrder);
                        l2AutoSellCacheService.AddORUpdataAutoSellRecordByOrderResponse(autoSellOrder);
                        data = autoSellOrder;
                        msgType = MsgType.AutoSellOrder;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;
                    case 14:
                        //条件卖出查询
                        var autoSellOrders = js["Payload"].ToObject<List<AutoSellRecord>>();
                        data = autoSellOrders;
                        // A pulled list of condition records updates both caches before the
                        // callback receives it.
                        autoSellCacheService.AddORUpdataAutoSellRecordsByPull(autoSellOrders);
                        l2AutoSellCacheService.AddORUpdataAutoSellRecordsByPull(autoSellOrders);
                        msgType = MsgType.QueryAutoSellOrders;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;

                    case 10001:
                        data = js["Payload"].ToObject<StatisticDataC>();
                        msgType = MsgType.StatisticDataC;
                        SendMsg(data, isSuccessed2, requestId, msgType.ToString());
                        break;

                }
            }
            else if (responsecode == -2)
            {
                // Code -2 is treated as the login being taken over elsewhere; nothing is sent to
                // the waiting callback.
                Logger.Singleton.Info("交易登陆被挤下线");
                TradeKickOffLine.Invoke("交易登陆被挤下线", null);
            }
            else
            {
                //登陆失败
                if (requestType == 1)
                {
                    // A failed init only logs. IsTradeOnline stays false, so the heartbeat path
                    // resends init while a LoginToken exists.
                    Logger.Singleton.Info("分户交易接口初始化失败");
                }
                else if (requestType == 7 || requestType == 8 || requestType == 9 || requestType == 13)
                {
                    //添加一个错误处理
                    isSuccessed2 = false;
                    // The RequestId is split on '-' to recover what RequestMsg appended. Segment 1
                    // is the symbol; segment 2 is the side for orders, or the entrust number for
                    // PlaceAutoSellOrder ids; segment 3 is the optional strategy number. Example:
                    // "Order__A1_5-00700-1-S9" gives symbol "00700", side 1 and strategy "S9". The
                    // caller gets the server message plus the code as text, except for condition
                    // orders, which get the ErrorMsg object.
                    ErrorMsg errorMsg = GetErrorMsg(js, responsecode);
                    data = (js["ResponseMsg"])?.ToString() + "   错误码为：" + responsecode.ToString();
                    var errorLog = js["RequestId"].ToString().Split('-');
                    if (requestType == 7)
                    {
                        errorMsg.Symbol = SymbolConvert.ConvertToHKSymbol(errorLog[1]);
                        GALMEZA.Service.Model.EntrustSide side = (GALMEZA.Service.Model.EntrustSide)int.Parse(errorLog[2]);
                        errorMsg.OperateType = side.GetDescription();
                    }
                    else if (requestType == 8)
                    {
                        errorMsg.Symbol = SymbolConvert.ConvertToHKSymbol(errorLog[1]);
                        errorMsg.OperateType = "撤单";
                    }
                    else if (requestType == 13)
                    {

                        errorMsg.Symbol = SymbolConvert.ConvertToHKSymbol(errorLog[1]);
                        errorMsg.OperateType = "自动卖出";
                        errorMsg.RequestId = js["RequestId"].ToString();
                        data = errorMsg;
                        if (errorLog.Length > 2)
                        {
                            // A third segment names the pending condition entry to drop; a
                            // non-numeric value parses to 0.
                            int.TryParse(errorLog[2], out int reqNo);
                            l2AutoSellCacheService.mapL2AutoSell.RemoveAutoSellFistWaitCommitDic(reqNo);
                        }
                    }
                    else if (requestType == 9)
                    {
                        errorMsg.Symbol = SymbolConvert.ConvertToHKSymbol(errorLog[1]);
                        errorMsg.OperateType = "改单";
                    }
                    HandleAndSaveErrorMsg(errorLog, errorMsg, js);
                }
                else
                {
                    // Failures of other request types are only logged, then still answered as
                    // unsuccessful.
                    isSuccessed2 = false;
                    GALMEZA.Common.Logs.Logger.Singleton.Warn(js.ToString());
                }

                // Every failure branch ends here with isSuccessed false. When data is still null,
                // SendMsg skips the call, so a failed init or query leaves its callback
                // registered.
                SendMsg(data, isSuccessed2, requestId, msgType.ToString());

            }

            // The monitor server receives the reply data for every request id, including failures
            // and any push that carries an id.
            if(!string.IsNullOrEmpty(requestId))
            {
                GALMEZA.Service.VTrade.TradeMonit.TradeMonitServer.Instance.UpdataResponseToMonitDic(requestId, data);
            }
        }
        /// <summary>
        /// A fourth RequestId segment, the strategy number RequestMsg adds to orders, is raised
        /// through ConditionErrorMsg. The error is then stored in SQLite and the refresh event is
        /// raised.
        /// </summary>
        private void HandleAndSaveErrorMsg(string[] errorLog, ErrorMsg errorMsg, JObject js)
        {
            if (errorLog != null)
            {
                if (errorLog.Length > 3)
                {
                    ConditionErrorMsg?.Invoke(this, errorLog[3]);
                }
            }

            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(this, null);
            GALMEZA.Common.Logs.Logger.Singleton.Warn(js.ToString());
        }
        /// <summary>
        ///  错误处理
        /// </summary>
        /// <param name="js"></param>
        /// <param name="responseCode"></param>
        /// <returns></returns>
        private ErrorMsg GetErrorMsg(JObject js, int responseCode)
        {           
            // Takes the code and text from Payload.ErrCode and Payload.ErrMsg when a Payload
            // exists, otherwise from the response code and ResponseMsg. ErrCode is used only if
            // the pattern accepts it: "-1002" becomes -1002, while "E12" falls back to the
            // response code.
            ErrorMsg errorMsg = new ErrorMsg();
            if (js.ContainsKey("Payload"))
            {
                string errCodeStr = js["Payload"]["ErrCode"].ToString();
                Regex reg = new Regex(@"^(-?[0-9]*[.]*[0-9]{0,3})$");
                errorMsg.ErrorCode = reg.IsMatch(errCodeStr) ? int.Parse(errCodeStr) : responseCode;
                errorMsg.Msg = js["Payload"]["ErrMsg"].ToString();
            }
            else
            {
                errorMsg.ErrorCode = responseCode;
                errorMsg.Msg = js["ResponseMsg"].ToString();
            }
            string payload = js.ContainsKey("Payload") ? js["Payload"].ToString() : js["ResponseMsg"].ToString();
            // The futures login's platform wins when it is set; otherwise the stock login's
            // platform is recorded.
            errorMsg.Platform = string.IsNullOrEmpty(VTradeFuturesLogin.Instance.Platform) ? vTradeLogin.Platform : VTradeFuturesLogin.Instance.Platform;
            errorMsg.Account = vTradeLogin.Account;
            return errorMsg;
        }
        /// <summary>
        /// Records a rejection reported by a push rather than by a failed request, with the fixed
        /// code 400 and the side's enum description as the operation.
        /// </summary>
        private void HandleError(
            string symbol, 
            int side, 
            string rejectReason)
        {
            ErrorMsg errorMsg = new ErrorMsg();
            errorMsg.Platform = vTradeLogin.Platform;
            errorMsg.Account = vTradeLogin.Account;
            errorMsg.Symbol = symbol;
            errorMsg.Msg = rejectReason;
            errorMsg.ErrorCode = 400;
            GALMEZA.Service.Model.EntrustSide sideEnum = (GALMEZA.Service.Model.EntrustSide)side;
            errorMsg.OperateType = sideEnum.GetDescription();
            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(this, null);
        }

        /// <summary>
        /// 发送routid相同的数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isSuccessed"></param>
        /// <param name="requestId"></param>
        private void SendMsg(object obj, bool isSuccessed, string requestId, string msgType)
        {
            // Null data answers nothing. The walk runs backwards by index over the pending
            // callbacks. Each callback whose id equals requestId is called and then removed, so it
            // fires once. A callback that throws is logged and stays registered.
            if (obj != null)
            {
                for (int i = dicMsgs.Count - 1; i >= 0; i--)
                {
                    Action<object, object> key = dicMsgs.Keys.ElementAt(i);
                    if (dicMsgs[key].Equals(requestId))
                    {
                        try
                        {
                            key?.Invoke(obj, isSuccessed); 
                            dicMsgs.TryRemove(key, out requestId);
                        }
                        catch (Exception ex)
                        {
                            GALMEZA.Common.Logs.Logger.Singleton.Error(string.Format("事件响应拉交易信息异常:{0}", ex));
                        }
                    }
                } 
            }
        }

        /// <summary>
        /// 发送类型相同的数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isSuccessed"></param>
        /// <param name="msgType"></param>
        private void SendNotify(object obj, bool isSuccessed, MsgType msgType)
        {
            // Every subscription of the matching type is called and stays registered afterwards.
            // An exception from one subscriber is logged without stopping the others.
            if (obj != null)
            {
                string type = msgType.ToString();
                foreach (var item in dicSubs)
                {
                    if (item.Value.Equals(type))
                    {
                        try
                        {
                            item.Key?.Invoke(obj, isSuccessed);
                        }
                        catch (Exception ex)
                        {
                            GALMEZA.Common.Logs.Logger.Singleton.Error(string.Format("事件响应推交易信息异常:{0}", ex));
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// 初始化分户交易请求
        /// </summary>
        /// <param name="LoginToken"></param>
        private void InitSocketRequest( string LoginToken)
        {
            // The channel name is read fresh on each init. A new GUID-based RequestId is
            // generated, but no callback waits on it because the reply is handled as requestType
            // 1.
            channelCodeStr = vTradeLogin.channelInfo.channelName.Trim().ToString();
            InitTrade initTrade = new InitTrade("InitTrade" + Guid.NewGuid().ToString(), 1, LoginToken,new TradeInitPayload(channelCodeStr));
            SendDataToTcp(initTrade);
        }

        /// <summary>
        /// Public entry for queries and trade actions. It refreshes the channel name used in
        /// payloads. Exceptions, such as missing or unparsable params, are logged instead of
        /// thrown, and then nothing is sent.
        /// </summary>
        public void GetMsg(Action<object, object> action, MarketType area, MsgType type, bool isNotify, params object[] param)
        {
            try
            {
                channelCodeStr = vTradeLogin.channelInfo.channelName.Trim().ToString();

                RequestMsg(action, area, type, isNotify, param);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("请求交易数据：" + ex.Message);
            }

        }
        /// <summary>
        /// Sequence number shared by all request ids. RequestMsg resets it when the day of month
        /// changes; PlaceAutoSellOrder only increments it.
        /// </summary>
        private int requestNum = 0;
        private int requestDay = DateTime.Now.Day;


        /// <summary>
        /// 查
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        /// <param name="type"></param>
        private void RequestMsg(Action<object, object> action, MarketType area, MsgType type, bool isNotify, params object[] param)
        {
            // Comparing day-of-month numbers resets the counter at the first request of a new day.
            if (requestDay != DateTime.Now.Day)
            {
                requestNum = 0;
                requestDay = DateTime.Now.Day;
            }
            requestNum = requestNum + 1;
            string requestId = type.ToString();
            // The base id is the type, two underscores, the account and the sequence number, e.g.
            // "Order__A1_5". Order, cancel, change and condition requests append '-'-separated
            // fields that the error path splits again.
            requestId = string.Format("{0}__{1}_{2}", requestId, vTradeLogin.Account, requestNum);

            object requestParams = null;

            string currency = string.Empty;
            // HK maps to "K" and USA to "P"; any other market leaves the currency empty. Only "K"
            // affects the request below.
            switch (area)
            {
                case MarketType.HK://301
                    currency = "K";
                    break;
                case MarketType.USA://非金融
                    currency = "P";
                    break;
            } 
            int requestType = 0;
            switch (type)
            {
                case MsgType.Funds:
                    //查询资金
                    requestType = (int)RequestType.InitAccount;
                    requestParams = new HKAccount(requestId, requestType, vTradeLogin.token,new TradeInitPayload(channelCodeStr));
                    break;
                case MsgType.Position:
                    requestType = (int)RequestType.GetPosition;
                    requestParams = new GetPostion(requestId, requestType, vTradeLogin.token,new PositionPayLoad(1000,1,channelCodeStr));
                    break;
                case MsgType.RealEntrust:
                    //查询订单
                    requestType = (int)RequestType.GetEntrust;
                    // When omitted, param[0] (page size) defaults to 10 and param[1] (page number)
                    // to 1.
                    requestParams = new QueryOrder(requestId, requestType, vTradeLogin.token,new  EntrustPayload(param.Length < 1 ? 10 : param[0], param.Length < 2 ? 1 : param[1],channelCodeStr));
                    break;
                case MsgType.CancelList:
                    //可取消订单
                    requestType = (int)RequestType.GetEntrust;
                    requestParams = new QueryOrder(requestId, requestType, vTradeLogin.token,new  EntrustPayload(param.Length < 1 ? 10 : param[0], param.Length < 2 ? 1 : param[1],channelCodeStr));
                    break;
                case MsgType.RealDeliver:
                    // RealDeliver also queries the entrust list; the fills are answered from the
                    // cache when that reply arrives.
                    requestType = (int)RequestType.GetEntrust;
                    requestParams = new QueryOrder(requestId, requestType, vTradeLogin.token,new  EntrustPayload(10, 1, channelCodeStr));
                    break;
                case MsgType.HistoryDeliver:
                    requestType = (int)RequestType.GetDeliver;
                    // HistoryDeliver needs two parameters, passed as strings; with fewer, the call
                    // throws and GetMsg logs it.
                    requestParams = new QueryDeliver(requestId, requestType, vTradeLogin.token, param[0].ToString(), param[1].ToString());
                    break;
                case MsgType.Order:  //买入下单
                    requestType = (int)RequestType.Entrust;
                    // Order parameters: param[0] symbol, param[1] price, param[2] quantity,
                    // param[3] side, optional param[4] an OrderType (Limited when absent or of
                    // another type), and optional param[5] a strategy number.
                    string symbol = param[0].ToString();
                    int side = int.Parse(param[3].ToString());
                    decimal price = decimal.Parse(param[1].ToString());
                    int qty = int.Parse(param[2].ToString());
                    OrderType orderType = param.Length > 4 && param[4] is OrderType ? (OrderType)param[4] : OrderType.Limited;
                    // For HK, a symbol longer than five characters loses its last three, e.g.
                    // "00700.HK" becomes "00700".
                    if (currency == "K" && symbol.Length > 5)
                    {
                        symbol = symbol.Substring(0, symbol.Length - 3);
                    }
                    string strategyNo = param.Length > 5 ? param[5].ToString() : "";
                    // The symbol, side and optional strategy number go into the id, so a failure
                    // reply can be matched to them without other state.
                    requestId = strategyNo == "" ? string.Format("{0}-{1}-{2}", requestId, symbol, side) : string.Format("{0}-{1}-{2}-{3}", requestId, symbol, side, strategyNo);


                    // 检查是否满足中国券商规定

                    string msg; 
                    // A refused order returns before SendData, so the compliance error is stored
                    // but the caller's callback is never registered or called.
                    if (CheckCanTrade(side, out msg) == false)
                    {
                        GALMEZA.Common.Logs.Logger.Singleton.Info(msg);
                        GALMEZA.Service.Storage.TradeErrorSerice.AddChineseBrokerComplianceErrorMsg( symbol,
                         "开仓", msg, HsLogin.Instance.strategyNo);
                        return;
                    }


                    PlaceOrder placeOrder = new PlaceOrder();
                    placeOrder.securityId = symbol;
                    placeOrder.price = price;
                    placeOrder.qty = qty;
                    placeOrder.side = side;
                    placeOrder.securityId = symbol;
                    placeOrder.orderType = (int)orderType;
                    requestParams = new EntrustRequest(requestId, requestType, vTradeLogin.token, new  TradeEntrustPayload(placeOrder,channelCodeStr));
                    break;
                case MsgType.UnOrder:   //撤销订单
                    requestType = (int)RequestType.CancelEntrust;
                    // Cancel uses param[0] as the entrust id and appends param[3], the symbol, to
                    // the request id.
                    symbol = param[3].ToString();
                    requestId = requestId + "-" + symbol;//10-000001
                    requestParams = new CancelEntrustRequest(requestId, requestType, vTradeLogin.token, new TradeCancelEntrustPayload(new CancelEntrust(param[0].ToString()),channelCodeStr));
                    break;
                case MsgType.StatisticDataC:
                    requestType = (int)RequestType.GetUserAccountStrategyAnanyDatas;
                    requestParams = new UserAccountStrategyAnanyReqeust(requestId, requestType, vTradeLogin.token,new StatisticDataPayload(channelCodeStr));
                    break;
                case MsgType.AutoSellOrder:
                    requestType = (int)RequestType.HsGetAutoSellResponse;
                    var autoSellOrder = new AutoSellOrder();
                    // Parameters: param[0] entrust number, param[1] price, param[2] status,
                    // param[3] symbol, optional param[4] trigger status.
                    autoSellOrder.entrustNo = int.Parse(param[0].ToString());
                    autoSellOrder.entrustPrice = decimal.Parse(param[1].ToString());
                    autoSellOrder.status = int.Parse(param[2].ToString());
                    symbol = param[3].ToString();
                    requestId = requestId + "-" + symbol;
                    if (param.Length > 4)
                    {
                        autoSellOrder.triggerStatus = int.Parse(param[4].ToString());
                    }
                    requestParams = new AutoSellOrderRequest(requestId, requestType, vTradeLogin.token,new AutoSellOrderRequestPayload(autoSellOrder,channelCodeStr));
                    // The request is dropped when neither condition cache accepts it; the L2 cache
                    // is consulted only when the first cache returns false.
                    if (!autoSellCacheService.AddORUpdataAutoSellRecordByOrderRequset(autoSellOrder) &&
                    !l2AutoSellCacheService.AddORUpdataAutoSellRecordByOrderRequset(autoSellOrder))
                    {
                        return;
                    }
                    break;
                case MsgType.QueryAutoSellOrders:
                    requestType = (int)RequestType.HsGetAutoSellPull;
                    // param[0] is passed as a single symbols string.
                    string symbols = param[0].ToString();
                    requestParams = new AutoSellPullRequest(requestId, requestType, vTradeLogin.token,new PullPayload(symbols, channelCodeStr));
                    break;
                case MsgType.ChangeOrder:
                    // Order changes are not sent when Platform is "1", and nothing is registered
                    // for the callback.
                    if (vTradeLogin.Platform.Equals("1"))
                    {
                        return;
                    }
                    requestType = (int)RequestType.ChangeEntrust;
                    symbol = param[3].ToString();
                    requestId = requestId + "-" + symbol;
                    // param[0] entrust id, param[1] new price, param[2] new quantity, param[3]
                    // symbol.
                    requestParams = new ChangeEntrustRequest(requestId, (int)RequestType.ChangeEntrust, vTradeLogin.token,new HCSModeifyPayload(param[0].ToString(), decimal.Parse(param[1].ToString()),
                       int.Parse(param[2].ToString()),channelCodeStr));
                    break;
                default:
                    // Unhandled types leave requestType 0 and no payload. SendData still registers
                    // the callback, but SendDataToTcp writes nothing for a null object.
                    requestParams = null;
                    break;
            }

            SendData(isNotify, type, requestType, action, requestId, requestParams);
        }

        /// <summary>
        /// Only the buy and putBuy sides are checked; every other side passes. With IP checking
        /// required, a buy is refused until a check has completed, and again whenever
        /// ipCheckServer.isChinaIp is true. With VPN checking required, a detected local VPN also
        /// refuses it. errorInfo carries the refusal text and is empty on success.
        /// </summary>
        private bool CheckCanTrade(int isBuy, out string errorInfo)
        {
            errorInfo = string.Empty;
            if ((GALMEZA.Service.Model.EntrustSide)isBuy == GALMEZA.Service.Model.EntrustSide.buy || (GALMEZA.Service.Model.EntrustSide)isBuy == GALMEZA.Service.Model.EntrustSide.putBuy)
            {
                // 合规检查终端IP归属地
                if (vTradeLogin.strategyNoAccount.checkip)
                {
                    if (isIpCheck)
                    {
                        if (ipCheckServer.isChinaIp)
                        {
                            errorInfo = $"根据监管要求，当前地区暂不支持开仓";
                            return false;
                        }
                    }
                    else
                    {
                        errorInfo = $"合规检测未初始化";
                        return false;
                    }
                }
                // 合规检查终端vpn状态
                if (vTradeLogin.strategyNoAccount.checkvpn && ipCheckServer.CheckLocalVpn())
                {
                    errorInfo = $"检测到网络环境异常，请关闭代理后重试";
                    return false;
                }

                return true;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="requestType"></param>
        /// <param name="action"></param>
        /// <param name="reqID"></param>
        /// <param name="obj"></param>
        private void SendData(bool isNotify, MsgType type, int requestType, Action<object, object> action, string reqID, object obj)
        {
            try
            {
                // The callback is registered whether or not the request is sent; while offline or
                // initialising, only the registration happens. Notify mode keys the callback by
                // message type for repeated pushes; otherwise it is keyed by request id for a
                // single reply.
                string typeString = type.ToString();
                if (isNotify)
                {
                    dicSubs.AddOrUpdate(action, typeString, (k, v) => { return typeString; });
                }
                else
                {
                    dicMsgs.AddOrUpdate(action, reqID, (k, v) => { return reqID; });
                }
                if (IsTradeOnline && !isIniting)
                {
                    // The request is recorded with the monitor server first, then written.
                    tradeMonitServer.AddRequestToMonitDic(requestType, reqID, obj);
                    Instance.SendDataToTcp(obj);
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("写入分户交易服务器数据失败...", ex);
            }
        }
        /// <summary>
        /// 设置条件卖出
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="area"></param>
        /// <param name="entrustNo"></param>
        /// <param name="autoSellStatus"></param>
        /// <param name="triggerStatus">(默认未开启)</param>
        public void PlaceAutoSellOrder(Action<object, object> action, MarketType area, string stockCode, string entrustNo, decimal entrustPrice, AutoSellStatus autoSellStatus, OrderFrmType orderFrmType, TriggerStatus triggerStatus = TriggerStatus.NoTriggered)
        {
            // Builds a condition-sell request directly, without RequestMsg's day reset. The id is
            // "AutoSellOrder_{n}-{stockCode}-{entrustNo}", so a failure reply yields the entrust
            // number as segment 2 for removing the pending entry. entrustNo must be numeric, or
            // int.Parse throws to the caller. Because isNotify is false, the reply reaches the
            // callback once.
            var autoSellOrder = new AutoSellOrder();
            autoSellOrder.entrustNo = int.Parse(entrustNo);
            autoSellOrder.entrustPrice = entrustPrice;
            autoSellOrder.status = (int)autoSellStatus;
            autoSellOrder.orderFrmType = orderFrmType;
            autoSellOrder.triggerStatus = (int)triggerStatus;
            requestNum = requestNum + 1;
            string requestId = string.Format("{0}_{1}", MsgType.AutoSellOrder.ToString(), requestNum);
            requestId = requestId + "-" + stockCode + "-" + entrustNo;
            var requestType = (int)RequestType.HsGetAutoSellResponse;
            AutoSellOrderRequest requestParams = new AutoSellOrderRequest(requestId, requestType, vTradeLogin.token,new AutoSellOrderRequestPayload(autoSellOrder,channelCodeStr));
            if (!autoSellCacheService.AddORUpdataAutoSellRecordByOrderRequset(autoSellOrder) &&
                !l2AutoSellCacheService.AddORUpdataAutoSellRecordByOrderRequset(autoSellOrder))
            {
                return;
            }
            bool isNotify = false;

            SendData(isNotify, MsgType.AutoSellOrder, requestType, action, requestId, requestParams);
        }
        /// <summary>
        /// API发送数据请求
        /// </summary>
        /// <param name="obj"></param>
        public void ApiSendDataToTcp(object obj)
        {
            // Raw send for callers that build their own request object. It uses the same online
            // and init gate, but registers no callback and adds no monitor entry.
            if (IsTradeOnline && !isIniting)
            {
                Instance.SendDataToTcp(obj);
            }
        }
        /// <summary>
        /// 向pgvsc服务发送数据
        /// </summary>
        /// <param name="obj"></param>
        private void SendDataToTcp(object obj)
        {
            try
            {
                // Frames the JSON as ReadDataByTradeClient expects: a 4-byte BitConverter length
                // header, then the UTF-8 bytes. Example: a 50-byte JSON body becomes a 54-byte
                // message whose first four bytes encode 50.
                string json = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
                byte[] msgBodyBytes = System.Text.Encoding.UTF8.GetBytes(json);
                //包头
                byte[] headBytes = BitConverter.GetBytes(msgBodyBytes.Length);
                //包
                byte[] msgBytes = new byte[msgBodyBytes.Length + 4];
                Array.Copy(headBytes, 0, msgBytes, 0, 4);
                Array.Copy(msgBodyBytes, 0, msgBytes, 4, msgBodyBytes.Length);
                // Nothing is written when there is no socket or the object serialised to "null"; a
                // disconnected socket only logs.
                if (tcpTrade != null && !string.IsNullOrEmpty(json) && json != "null")
                {
                    if (tcpTrade.Connected)
                    {
                        // Both tokens are replaced by *** in the log copy only; the bytes sent
                        // still carry them.
                        string logJson = json;
                        if (!string.IsNullOrEmpty(vTradeLogin.token))
                        {
                            logJson = logJson.Replace(vTradeLogin.token, "***");
                        }
                        if (!string.IsNullOrEmpty(vTradeLogin.LoginToken))
                        {
                            logJson = logJson.Replace(vTradeLogin.LoginToken, "***");
                        }
                        GALMEZA.Common.Logs.Logger.Singleton.Info("发送给交易服务器的数据。" + logJson);
                        // Blocking write on the caller's thread; exceptions are caught and logged
                        // below.
                        tcpTrade.GetStream().Write(msgBytes, 0, msgBytes.Length); 
                    }
                    else
                    {
                        GALMEZA.Common.Logs.Logger.Singleton.Info("交易服务已断开连接");
                    }
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Info("发送给交易服务器的数据异常。" + ex);
            }
        }
        /// <summary>
        /// 交易订阅、可回调
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        /// <param name="type"></param>
        public void SubscribeMsg(Action<object, object> action, MarketType area, MsgType type)
        {
        }
        /// <summary>
        /// Removes a subscription registered with isNotify; a callback that was never subscribed is
        /// logged as an error.
        /// </summary>
        public void RemovePushMsg(Action<object, object> key )
        {
            string value;
            if (!dicSubs.TryRemove(key, out value))
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error("取消交易订阅事件失败.");
            }
        }
        /// <summary>
        /// Serialises InitAllEntrust between the timer thread and the response consumer.
        /// </summary>
        object InitAllEntrustObj = new object();
        /// <summary>
        /// 初始化委托
        /// </summary>
        private void InitAllEntrust()
        {
            // Two-phase load with pages of 200. Without any entrust-list reply, it asks for page 1
            // only; that reply (requestType 5) stores the total and calls back here. With a total
            // known, it marks loading as done and, if the cache holds fewer entrusts, requests
            // every page from 1 to ceil(total/200). Example: totalCount 450 requests pages 1, 2
            // and 3.
            lock (InitAllEntrustObj)
            {
                try
                {
                    int pageSize = 200;
                    if (getEntrustDataIncoming == null)
                    {
                        GetEntrust(pageSize, 1);
                        return;
                    }
                    else
                    {
                        isInitAllEntrust = true;
                    }
                    //总委托大于分户缓存，则继续查询
                    if (getEntrustDataIncoming.totalCount > tradeCacheService.entrusts.Count)
                    {
                        var pageCount = Math.Ceiling(Convert.ToDecimal(getEntrustDataIncoming.totalCount) / pageSize);
                        for (int i = 1; i <= pageCount; i++)
                        {
                            GetEntrust(pageSize, i);
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    GALMEZA.Common.Logs.Logger.Singleton.Info(string.Format("{0}", ex));
                }
            }
        }
        /// <summary>
        /// Set once a total has been seen, so the init and entrust replies stop calling
        /// InitAllEntrust; later gaps are caught by the timer's count check.
        /// </summary>
        private bool isInitAllEntrust;
        /// <summary>
        /// 获取委托信息
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        private void GetEntrust(int pageSize, int pageNo)
        {
            // Sent only with HK stock permission and while the session is online and not
            // initialising; otherwise this page request is skipped, with no retry here.
            if (vTradeLogin.HKStockPermission == true)
            {
                var entrustRequest = new GetEntrustDataRequest(MsgType.RealEntrust,
                     (int)RequestType.GetEntrust, vTradeLogin.token, new  EntrustPayload(pageSize, pageNo, channelCodeStr));
                //发送数据请求
                if (IsTradeOnline && !isIniting)
                {
                    Instance.SendDataToTcp(entrustRequest);
                }
            }
        }
    }
}
