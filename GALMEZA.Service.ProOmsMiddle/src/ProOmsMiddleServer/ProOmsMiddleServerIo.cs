/*
 * Connects the application to the middle-office service through the TCP client. Outbound requests
 * are wrapped into a six-field tuple (request id, request type, channel, token, payload, current
 * config) and sent. Each inbound body raised by the client is parsed as JSON and routed by
 * RequestType and ResponseType into the data caches, the price tick table, the config, or one-shot
 * callbacks. A 5 s timer drives heartbeats, login retries, a 20 s receive watchdog and the
 * resending of unanswered position and can-cancel requests. SendDataToOmsMiddleClient records the
 * callback and the pending request before sending, and a later response of the same type clears
 * the pending entry and runs the callbacks.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.Model.Strategy;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.Market.StockMarket.PushMarketDelay;
using GALMEZA.Service.SafeCertifi;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALMEZA.Service.ProOmsMiddle.Model.AnnualBill;


namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer
{
    /// <summary>
    /// 中台服务器
    /// </summary>
    public class ProOmsMiddleServerIo : IProOmsMiddleServerIo
    {

        /// <summary>
        /// Raised for position, can-cancel, quant-strategy and client-log pushes, with the numeric
        /// ResponseType as sender and null arguments, so subscribers tell pushes apart by the
        /// sender value.
        /// </summary>
        public event EventHandler omsMiddleResponseEvent;

        /// <summary>
        /// Set from HaveAnnualBill in a successful login response and left unchanged if that value
        /// does not parse as a bool.
        /// </summary>
        public bool haveAnnualBill { get; set; }

        public OmsMiddleConfig omsMiddleConfig { get; set; }

        public AnnualBillM annualBillM { get; set; }

        public bool haveGetQuantStrategys { get; set;  }

        /// <summary>
        /// Taken from a successful login response only when ClientDelaySeconds is present and
        /// parses as a double; otherwise the previous value, initially 0, stays.
        /// </summary>
        public double clientDelaySeconds { get; set; }

        /// <summary>
        /// Same rule as clientDelaySeconds, but read from the lower-case key recordDelaySecondMin.
        /// </summary>
        public double recordDelaySecondMin { get; set; }
        #region 构造函数

        /// <summary>
        /// Subscribing to responseEvent happens before StartServer so that no response arrives
        /// without a handler. The timer starts after 1 s and ticks every 5 s.
        /// </summary>
        public ProOmsMiddleServerIo(IProOmsMiddleClient proOmsMiddleClient, IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer
            , ISymbolDataService symbolDataService)
        {
            this.proOmsMiddleClient = proOmsMiddleClient;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;
            this.symbolDataService = symbolDataService;

            proOmsMiddleClient.responseEvent += HandleResponse;
            // A default config exists from the start, so requests sent before any login or config
            // push still carry a non-null sixth field.
            this.omsMiddleConfig = new OmsMiddleConfig();

            timer = new Timer(new TimerCallback(TimerFunc),null,1000,5000);
            proOmsMiddleClient.StartServer();

        }


        #endregion

        /// <summary>
        /// Each 5 s tick sends a heartbeat, then resends requests that are still pending. Both are
        /// async void, so they can overlap with the next tick.
        /// </summary>
        private void TimerFunc(object obj)
        {
            SendHeartBeat();

            HandleRequestNoResponse();
        }

        /// <summary>
        /// 处理无回报请求
        /// </summary>
        private async void HandleRequestNoResponse()
        {
            try
            {

                // Enumerating a ConcurrentDictionary tolerates HandleResponse removing entries
                // while this loop is suspended at an await.
                foreach (OmsMiddleRequstRecord omsMiddleRequstRecord in requestNoResponseDic.Values)
                {
                    // Only records first sent between 10 s and 1 min ago are resent, and older
                    // ones stay in the dictionary but are skipped. For example, a request first
                    // sent at 10:00:00 is resent on each tick from about 10:00:10 to 10:01:00,
                    // which is roughly ten resends before it leaves the window.
                    if (omsMiddleRequstRecord.firstRequstTime > DateTime.Now.AddMinutes(-1))
                    {
                        if (omsMiddleRequstRecord.firstRequstTime < DateTime.Now.AddSeconds(-10))
                        {
                            // A resend uses the record's own requestType and payload, and each
                            // resend takes a fresh requestId.
                            await SendDataToOmsMiddleClientByChannelInfo(omsMiddleRequstRecord.requestType, omsMiddleRequstRecord.payload);
                            omsMiddleRequstRecord.RequstCount += 1;
                            // The 500 ms pause spaces out successive resends within one tick.
                            await Task.Delay(500);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("处理无回报请求异常;{0}", ex));
            }

        }

        /// <summary>
        /// 发送心跳
        /// </summary>
        private async void SendHeartBeat()
        {
            // Until VTrade holds a password, no watchdog check, login retry, price-table request
            // or heartbeat happens.
            if (string.IsNullOrEmpty(vTradeLogin.Password))
            {
                return;
            }
            // No inbound data for more than 20 s forces the socket closed, and the reconnect loop
            // then reopens it. The timestamp is reset so this fires at most once per 20 s.
            if ((DateTime.Now - reciverTcpBack).TotalSeconds > 20)
            {
                reciverTcpBack = DateTime.Now;
                proOmsMiddleClient.StopTradeClient();
            }
            // Keeps re-sending login until a login response marks the client as inited.
            if (proOmsMiddleClient.isLogined && !proOmsMiddleClient.isInited)
            {
                await proOmsMiddleClient.LoginProOmsMiddle();
            }
            // Requests the price tick table on each tick until a non-null table has been received.
            if (!haveGetpriceUnitInfo && proOmsMiddleClient.isInited)
            {
                await SendDataToOmsMiddleClientByChannelInfo(OmsMiddleRequestType.priceUnitInfo);
            }
            // The request id restarts at 0 when the day of the month changes.
            if (sendHeartBeatDay != DateTime.Now.Day)
            {
                sendHeartBeatDay = DateTime.Now.Day;
                requestId = 0;
            }
            // The heartbeat is the one-field tuple (-1).
            Tuple<int> obj = new Tuple<int>(-1);
            await proOmsMiddleClient.SendDataToTcp(obj);
        }



        /// <summary>
        /// 处理中台回报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void HandleResponse(object sender, EventArgs e)
        {
            // The lock keeps cache updates and config swaps in arrival order when responses
            // overlap.
            lock (lockHandleResponse)
            {
                // The raw body arrives as the sender argument, as raised by the client's read
                // loop.
                byte[] responseBytes = sender as byte[];

                try
                {
                    // Any body, even one ignored below, refreshes the receive time that the
                    // heartbeat's 20 s watchdog checks.
                    this.reciverTcpBack = DateTime.Now;
                    // Bodies of 20 bytes or fewer are dropped without parsing.
                    if (responseBytes.Length > 20)
                    {
                        string resultStr = Encoding.UTF8.GetString(responseBytes);

                        // The substring check skips bodies that cannot be a routed response before
                        // JSON parsing. A body that has the text but lacks any of the three fields
                        // throws in int.Parse, and the catch below logs it together with the whole
                        // body.
                        if (!resultStr.Contains("RequestType"))
                        {
                            return;
                        }
                        JObject jobject = JObject.Parse(resultStr.ToString());
                        int requestType = int.Parse(jobject["RequestType"].ToString());
                        int responseCode = int.Parse(jobject["ResponseCode"].ToString());
                        int recvType = int.Parse(jobject["ResponseType"].ToString());
                        OmsMiddleRequestType omsMiddleRequestType1 = (OmsMiddleRequestType)requestType;
                        // The pending entry for this type is cleared on any response of that type,
                        // whatever its ResponseCode, so an error response also stops resends.
                        if (requestNoResponseDic.ContainsKey(omsMiddleRequestType1))
                        {
                            OmsMiddleRequstRecord outO;
                            requestNoResponseDic.TryRemove(omsMiddleRequestType1, out outO);
                        }
                        // Only ResponseCode 0 is routed into the caches and callbacks; any other
                        // code goes to the error branch.
                        if (responseCode == 0)
                        {
                            switch (omsMiddleRequestType1)
                            {
                                // Server pushes arrive under the heartbeat request type;
                                // ResponseType selects the payload kind.
                                case OmsMiddleRequestType.headBeat:
                              
                                    OmsMiddleResponseType omsMiddleResponseType = (OmsMiddleResponseType)recvType;
                                    switch (omsMiddleResponseType)
                                    {
                                        case OmsMiddleResponseType.position:
                                            List<BossPositionStock> bossPositionStocks = jobject["Payload"].ToObject<List<BossPositionStock>>();
                                            this.proOmsMiddleDataCacheServer.bossPositionStockCache.AddOrUpdateBossPositionStocksDic(bossPositionStocks);

                                            GALMEZA.Common.Logs.Logger.Singleton.Info("boss持仓股票推送:" + resultStr);

                                            if (omsMiddleResponseEvent != null)
                                            {

                                                omsMiddleResponseEvent.Invoke(recvType, null);
                                            }
                                            break;
                                        case OmsMiddleResponseType.canCancelEntrusts:
                                            List<BossCanCancelStock> bossCanCancelStocks = jobject["Payload"].ToObject<List<BossCanCancelStock>>();
                                            this.proOmsMiddleDataCacheServer.bossCanCancelStockCache.AddOrUpdateBossCanCancelStocksDic(bossCanCancelStocks);

                                            GALMEZA.Common.Logs.Logger.Singleton.Info("boss挂单股票推送:" + resultStr);

                                            if (omsMiddleResponseEvent != null)
                                            {

                                                omsMiddleResponseEvent.Invoke(recvType, null);
                                            }
                                            break;
                                        case OmsMiddleResponseType.configChange:
                                            // The pushed config replaces the whole object, so it
                                            // also becomes the sixth field of every later request.
                                            // Unlike the other pushes, no omsMiddleResponseEvent
                                            // is raised.
                                            omsMiddleConfig = jobject["Payload"].ToObject<OmsMiddleConfig>();
                                            // A config push updates the market-delay upload
                                            // settings and is then passed to certificate checking.
                                            this.pushMarketDelayServer.isUploadDelayMarket = omsMiddleConfig.isUploadDelayMarket;
                                            this.pushMarketDelayServer.minDelayUpMillSecconds = omsMiddleConfig.minDelayUpMillSecconds;
                                            NetCertifi.instance.CheckConfigData(omsMiddleConfig);
                                            break;
                                        case OmsMiddleResponseType.quantStrategy:
                                            StrategyResoult strategyResoult = jobject["Payload"].ToObject<StrategyResoult>();
                                            this.proOmsMiddleDataCacheServer.quantStrategyDataCache.AddOrUpdateData(strategyResoult);

                                            if (omsMiddleResponseEvent != null)
                                            {

                                                omsMiddleResponseEvent.Invoke(recvType, null);
                                            }
                                            break;
                                        case OmsMiddleResponseType.uploadProClientLog:
                                            string omsMiddleResponseStr = jobject["Payload"].ToString();
                                            GALMEZA.Common.Logs.Logger.Singleton.Info("中台日志:" + omsMiddleResponseStr);

                                            if (omsMiddleResponseEvent != null)
                                            {

                                                omsMiddleResponseEvent.Invoke(recvType, null);
                                            }

                                            break;
                                        case OmsMiddleResponseType.heartBeat:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case OmsMiddleRequestType.login:
                                    // isInited is set even when Resoult is false, so a rejected
                                    // login is not retried by the heartbeat.
                                    this.proOmsMiddleClient.isInited = true;
                                    // When Resoult is false, the token and settings stay as they
                                    // were and only the log below runs.
                                    if (bool.Parse(jobject["Resoult"].ToString()))
                                    {
                                        this.token = jobject["Token"].ToString();
                                        bool _haveAnnualBill;
                                        if ( bool.TryParse(jobject["HaveAnnualBill"].ToString(),out _haveAnnualBill))
                                        {
                                            this.haveAnnualBill = _haveAnnualBill;
                                        }

                                        double _clientDelaySeconds;
                                        if (jobject.ContainsKey("ClientDelaySeconds") && double.TryParse(jobject["ClientDelaySeconds"].ToString(), out _clientDelaySeconds))
                                        {
                                            this.clientDelaySeconds = _clientDelaySeconds;
                                        }

                                        double _recordDelaySecondMin;
                                        if (jobject.ContainsKey("recordDelaySecondMin") && double.TryParse(jobject["recordDelaySecondMin"].ToString(), out _recordDelaySecondMin))
                                        {
                                            this.recordDelaySecondMin = _recordDelaySecondMin;
                                        }
                                        // A login response may carry a config; when present, it
                                        // replaces the current one and updates the two
                                        // delay-upload settings.
                                        if (jobject.ContainsKey("OmsMiddleConfig") )
                                        {
                                            omsMiddleConfig = jobject["OmsMiddleConfig"].ToObject<OmsMiddleConfig>();
                                            this.pushMarketDelayServer.isUploadDelayMarket = omsMiddleConfig.isUploadDelayMarket;
                                            this.pushMarketDelayServer.minDelayUpMillSecconds = omsMiddleConfig.minDelayUpMillSecconds;
                                        }
                                       
                                    }
                                    // The token is removed from a copy before logging the login
                                    // response.
                                    JObject loginLogObject = (JObject)jobject.DeepClone();
                                    loginLogObject.Remove("Token");
                                    GALMEZA.Common.Logs.Logger.Singleton.Warn("登陆中台回报" + loginLogObject.ToString());
                                    break;
                                case OmsMiddleRequestType.position:
                                    // Responses to position and can-cancel requests go to the
                                    // dealer caches, while pushes under the heartbeat type go to
                                    // the boss caches.
                                    List<HscPositin> hscPositins = jobject["Payload"].ToObject<List<HscPositin>>();
                                    this.proOmsMiddleDataCacheServer.dealerMiddelPositionCache.AddOrUpdateCacheData(hscPositins);

                                    break;
                                case OmsMiddleRequestType.canCancelEntrusts:

                                    List<HscEntrust> hscEntrusts = jobject["Payload"].ToObject<List<HscEntrust>>();
                                    this.proOmsMiddleDataCacheServer.dealerMiddelCanCancelCache.AddOrUpdateCacheData(hscEntrusts);

                                    break;
                                case OmsMiddleRequestType.priceUnitInfo:
                                    List<PriceUnitInfo> priceUnitInfos = jobject["Payload"].ToObject<List<PriceUnitInfo>>();
                                    // A null table leaves haveGetpriceUnitInfo false, so the
                                    // heartbeat keeps requesting it. The table is also saved to
                                    // priceUnitInfos.txt.
                                    if (priceUnitInfos != null)
                                    {
                                        this.haveGetpriceUnitInfo = true;
                                        this.symbolDataService.PriceUnitInfos = priceUnitInfos;
                                        TxtFileHelp.SaveFile(priceUnitInfos, "priceUnitInfos.txt");
                                    }

                                    break;
                                case OmsMiddleRequestType.queryQuantStrategy:
                                    List<StrategyResoult> strategyResoults = jobject["Payload"].ToObject<List<StrategyResoult>>();
                                    // The flag is set even when the payload deserialises to null.
                                    this.haveGetQuantStrategys = true;
                                    this.proOmsMiddleDataCacheServer.quantStrategyDataCache.AddOrUpdateDatas(strategyResoults);
                                    // In this routing, only quant-strategy and annual-bill query
                                    // responses run registered callbacks.
                                    DoReponseAction(omsMiddleRequestType1, strategyResoults);
                                    break;
                                case OmsMiddleRequestType.queryAnnualBill:
                                    // The annual bill is kept in annualBillM and also handed to
                                    // the callbacks.
                                    annualBillM = jobject["Payload"].ToObject<AnnualBillM>();
                                    DoReponseAction(omsMiddleRequestType1, annualBillM);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // Authentication-failure text triggers a fresh login. The Task.Delay
                            // result is not awaited, so it does not pause anything.
                            if (resultStr.Contains("token认证失败")|| resultStr.Contains("登录已失效") || resultStr.Contains("未登录"))
                            {
                                Task.Delay(1000);
                                this.proOmsMiddleClient.LoginProOmsMiddle();
                            }
                            GALMEZA.Common.Logs.Logger.Singleton.Warn("中台错误消息" + jobject.ToString());
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("中台处理回报异常:中台数据:{0},异常:{1}", Encoding.UTF8.GetString(responseBytes), ex));
                }
            }

        }

        /// <summary>
        /// 处理响应回调
        /// </summary>
        /// <param name="omsMiddleRequestType"></param>
        /// <param name="data"></param>
        private void DoReponseAction(OmsMiddleRequestType omsMiddleRequestType, object data)
        {
            try
            {
                List<Action<object, object>> actions;
                // Callbacks run in registration order on the response thread, inside the response
                // lock, with the request type and the parsed payload as arguments.
                if (responseActionDic.TryGetValue(omsMiddleRequestType, out actions) && actions != null)
                {
                    foreach (Action<object, object> func in actions)
                    {
                        func(omsMiddleRequestType, data);
                    }
                    List<Action<object, object>> temp;
                    // Removing the list after running makes each callback one-shot, so a later
                    // response of the same type runs only callbacks registered after this one.
                    responseActionDic.TryRemove(omsMiddleRequestType, out temp);

                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("通知数据到前端异常:{0}", ex));
            }


        }
        #region 外部请求方法
        #region 连接中台接口

        /// <summary>
        /// 发送数据到中台
        /// </summary>
        /// <param name="requestType">请求类型</param>
        /// <param name="payload">附加内容</param>
        /// <param name="omsMiddleRequstRecord">请求记录</param>
        public async Task SendDataToOmsMiddleClient(OmsMiddleRequestType requestType, object payload,OmsMiddleRequstRecord omsMiddleRequstRecord)
        {
            // The callback is registered before the send, so a fast response still finds it. A
            // null record registers no callback.
            AddOrUpdateResponseActionDic(requestType, omsMiddleRequstRecord?.action);
            // Only position and can-cancel requests are tracked for resending; other types are
            // sent once.
            AddOrUpdateRequestNoResponseDic(requestType, payload, omsMiddleRequstRecord);
            await SendDataToOmsMiddleClientByChannelInfo(requestType, payload);

        }

        /// <summary>
        /// 发送数据到中台
        /// </summary>
        /// <param name="requestType">请求类型</param>
        /// <param name="payload">附加内容</param>
        private async Task SendDataToOmsMiddleClientByChannelInfo(OmsMiddleRequestType requestType, object payload = null)
        {

            // The channel is read from VTradeLogin on every send, so it follows the current VTrade
            // session.
            string channelCode = vTradeLogin.channelInfo.channelName.Trim().ToString();
            // Every send, including resends, takes the next id, and the heartbeat resets the
            // counter to 0 when the day changes.
            requestId += 1;
            // Newtonsoft serialises the tuple as Item1 to Item6. The token is null until a
            // successful login response sets it.
            Tuple<int, int, string, string, object, OmsMiddleConfig> obj = new Tuple<int, int, string, string, object, OmsMiddleConfig>
                (this.requestId, (int)requestType, channelCode, this.token, payload, this.omsMiddleConfig);
            await this.proOmsMiddleClient.SendDataToTcp(obj);

        }




        #endregion

        #region 处理无回报请求字典

        /// <summary>
        /// 添加到无回报的请求字典
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="payload"></param>
        /// <param name="omsMiddleRequstRecord"></param>
        private void AddOrUpdateRequestNoResponseDic(OmsMiddleRequestType requestType, object payload, OmsMiddleRequstRecord omsMiddleRequstRecord)
        {
            try
            {
                // For other types nothing is stored, so their responses find no pending entry to
                // clear.
                if (requestType == OmsMiddleRequestType.position || requestType == OmsMiddleRequestType.canCancelEntrusts)
                {

                    OmsMiddleRequstRecord outrequestRecord;
                    if (requestNoResponseDic.TryGetValue(requestType, out outrequestRecord))
                    {
                        // TryUpdate swaps in the new record only if the stored one is still the
                        // record just read. A newer request of the same type thus replaces the
                        // older one.
                        requestNoResponseDic.TryUpdate(requestType, omsMiddleRequstRecord, outrequestRecord);
                    }
                    else
                    {
                        requestNoResponseDic.TryAdd(requestType, omsMiddleRequstRecord);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("添加到无回字典异常;{0}", ex));
            }
        }

        #endregion

        #region 处理回报ACTION字典

        /// <summary>
        /// 添加到响应信息字典
        /// </summary>
        /// <param name="requestType">请求类型</param>
        /// <param name="action">action</param>
        private void AddOrUpdateResponseActionDic(OmsMiddleRequestType requestType, Action<object, object> action)
        {
            try
            {
                // Without a callback there is nothing to register, and the request is still sent.
                if (action == null)
                    return;

                List<Action<object, object>> parameter;
                if (responseActionDic.TryGetValue(requestType, out parameter))
                {
                    // A null list stored under the key is replaced with a new list before the
                    // callback is added.
                    if (parameter == null)
                    {
                        parameter = new List<Action<object, object>>();
                        responseActionDic[requestType] = parameter;
                    }
                    // Several callers waiting on the same type share one list, and a single
                    // response runs all of them.
                    parameter.Add(action);

                }
                else
                {

                    parameter = new List<Action<object, object>>();
                    parameter.Add(action);
                    responseActionDic.TryAdd(requestType, parameter);

                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("添加到Action字典异常;{0}", ex));
            }

        }

        #endregion


        #endregion

        #region Field

        GALMEZA.Service.ProOmsMiddle.ServerImp.IProOmsMiddleClient proOmsMiddleClient;
        GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;

        /// <summary>
        /// This is a shared singleton whose delay-upload flag and minimum delay are overwritten by
        /// login responses and config pushes.
        /// </summary>
        GALMEZA.Service.Market.StockMarket.PushMarketDelay.IPushMarketDelayServer pushMarketDelayServer = PushMarketDelayServer.Instance;

        GALMEZA.Service.Storage.ISymbolDataService symbolDataService;

        /// <summary>
        /// Keyed by request type, so at most one unanswered request per type is tracked.
        /// </summary>
        private ConcurrentDictionary<OmsMiddleRequestType, OmsMiddleRequstRecord> requestNoResponseDic = new ConcurrentDictionary<OmsMiddleRequestType, OmsMiddleRequstRecord>();
        /// <summary>
        /// Holds callbacks waiting for a response, keyed by request type and cleared after they
        /// run.
        /// </summary>
        private ConcurrentDictionary<OmsMiddleRequestType, List<Action<object, object>>> responseActionDic = new ConcurrentDictionary<OmsMiddleRequestType, List<Action<object, object>>>();

        VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

   
        /// <summary>
        /// Guards HandleResponse only; timer work and outbound sends do not take this lock.
        /// </summary>
        object lockHandleResponse = new object();

        /// <summary>
        /// Holds the heartbeat timer for the lifetime of this object.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Set from a successful login response and sent as the fourth field of each request.
        /// </summary>
        string token;
        int requestId;
        /// <summary>
        /// Starts at today's day of the month, so the first heartbeat does not reset requestId.
        /// </summary>
        int sendHeartBeatDay = DateTime.Now.Day;
        /// <summary>
        /// Becomes true once a non-null price tick table arrives, and nothing in this class sets it
        /// back to false.
        /// </summary>
        bool haveGetpriceUnitInfo;

        /// <summary>
        /// Starts at construction time, which gives the watchdog 20 s of grace before the first
        /// data arrives.
        /// </summary>
        DateTime reciverTcpBack = DateTime.Now;

        #endregion

    }

    /// <summary>
    /// 请求记录
    /// </summary>
    public class OmsMiddleRequstRecord
    {
        /// <summary>
        /// Used when the record is resent, independent of the dictionary key it is stored under.
        /// </summary>
        public OmsMiddleRequestType requestType { get; set; }

        public object payload { get; set; }

        /// <summary>
        /// Incremented on each resend by HandleRequestNoResponse.
        /// </summary>
        public int RequstCount{ get; set;  }

        /// <summary>
        /// The caller must set this, because it fixes the 10 s to 1 min resend window. A default
        /// DateTime lies outside that window, so such a record is never resent.
        /// </summary>
        public DateTime firstRequstTime { get; set; }

        public DateTime lastRequstTime { get; set; }

        /// <summary>
        /// Registered by SendDataToOmsMiddleClient and run once with the request type and the
        /// parsed payload when a matching response arrives.
        /// </summary>
        public Action<object, object> action { get; set; }
    }
}
