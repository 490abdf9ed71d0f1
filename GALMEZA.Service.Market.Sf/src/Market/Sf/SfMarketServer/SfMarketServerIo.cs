/*
 * Turns market requests and subscriptions into JSON messages sent through ISfMarketClient, and
 * turns its responses into L2 order-book rows for callers. The constructor hooks HandleResponse to
 * the client's responseEvent, starts a 5-second timer and starts the client's connection loop.
 * Each timer tick sends a heartbeat, restarts the socket when nothing arrived for 5 s, retries the
 * login while the client is not initialized, and resends unanswered pull requests. Binary frames
 * are L2 pushes, passed to subscribers held in SfMarketSubManageServer. JSON replies go to
 * DoResponse, which stores the login token, resubscribes every symbol and completes pull requests
 * through callbacks stored by request id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.Sf.Model;
using GALMEZA.Service.Market.Sf.ServerImp;
using GALMEZA.Service.Model;
using GALMEZA.Service.SfMarket.Model;
using GALMEZA.Service.SfMarket.SfMarketSubManage;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade;

namespace GALMEZA.Service.Market.Sf.SfMarketServer
{
    /// <summary>
    /// A sent request waiting for its reply. Only pullMarketL2 requests are stored, and a record is
    /// removed when a reply with its id arrives; action then receives the parsed payload and
    /// symbol.
    /// </summary>
    public class SfMarketRequstRecord
    {
        /// <summary>
        /// 请求类型
        /// </summary>
        public SfMarketRequestType requestType { get; set; }
        /// <summary>
        /// 请求id
        /// </summary>
        public string requestId { get; set; }
        /// <summary>
        /// 请求内容
        /// </summary>
        public object payload { get; set; }
        /// <summary>
        /// 请求次数
        /// </summary>
        public int RequstCount { get; set; }
        /// <summary>
        /// 第一次请求时间
        /// </summary>
        public DateTime firstRequstTime { get; set; }
        /// <summary>
        /// 最后一次请求时间
        /// </summary>
        public DateTime lastRequstTime { get; set; }
        /// <summary>
        /// 委托
        /// </summary>
        public Action<object, object> action { get; set; }
    }

    public class SfMarketServerIo : ISfMarketServerIo
    {
        //记录第几天发送心跳包
        private int sendHeartBeatDay = DateTime.Now.Day;
        bool haveGetpriceUnitInfo = false;

        private readonly ISfMarketClient sfMarketClient;
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        private readonly ISymbolDataService symbolDataService;
        /// <summary>
        /// Pending pull requests keyed by request id. Only a matching reply removes an entry; the
        /// resend pass skips entries older than a minute but leaves them here.
        /// </summary>
        private ConcurrentDictionary<string, SfMarketRequstRecord> marketRequestRecordDic = new ConcurrentDictionary<string, SfMarketRequstRecord>();
        private ConcurrentDictionary<int, List<Action<object, object>>> responseActionDic = new ConcurrentDictionary<int, List<Action<object, object>>>();

        private Timer timer;

        /// <summary>
        /// Taken from a successful login reply and sent with every request envelope; it stays null
        /// until then.
        /// </summary>
        private string token;
        /// <summary>
        /// GetMarket and SubscribeMarket increment it. SendHeartBeat resets it to 0 when the day of
        /// month changes, so ids repeat across days.
        /// </summary>
        private int requestId;

        public bool haveAnnualBill { get; set; }

        public bool haveGetQuantStrategys { get; set; }

        public double clientDelaySeconds { get; set; }


        public double recordDelaySecondMin { get; set; }

        /// <summary>
        /// 最近一次接收中台数据时间
        /// </summary>
        DateTime reciverTcpBack = DateTime.Now;

        /// <summary>
        /// Subscriptions per symbol, used to dispatch pushes and to resubscribe after each login.
        /// </summary>
        SfMarketSubManageServer sfMarketSubManageServer = new SfMarketSubManageServer();
        /// <summary>
        /// Bytes per binary L2 level: price, quantity and count, 4 bytes each.
        /// </summary>
        private int l2Length = 12;
        /// <summary>
        /// Pull replies are padded to this many rows.
        /// </summary>
        private int l2CountLimit = 20;
        private readonly object lockHandleResponse = new object();
        /// <summary>
        /// HandleResponse is hooked before StartServer so no frame is raised without a handler. The
        /// timer first fires after 1 s, then every 5 s.
        /// </summary>
        public SfMarketServerIo(ISfMarketClient sfMarketClient, ISymbolDataService symbolDataService)
        {
            this.sfMarketClient = sfMarketClient;
            this.symbolDataService = symbolDataService;
            sfMarketClient.responseEvent += HandleResponse;

            timer = new Timer(new TimerCallback(TimerFunc), null, 1000, 5000);
            sfMarketClient.StartServer();
        }

        /// <summary>
        /// Both calls are async void and not awaited, so a tick does not wait for the previous
        /// resend pass to finish.
        /// </summary>
        private async void TimerFunc(object obj)
        {
            SendHeartBeat();

            HandleRequestNoResponse();
        }

        /// <summary>
        /// Resends each pending request first sent between 10 s and 1 min ago, counting the resends
        /// and pausing 500 ms between them. Errors are logged, and the rest of that pass is
        /// skipped.
        /// </summary>
        private async void HandleRequestNoResponse()
        {
            try
            {
                //无回报请求处理
                foreach (var items in marketRequestRecordDic.Values)
                {
                    //没过期的请求
                    if (items.firstRequstTime > DateTime.Now.AddMinutes(-1))
                    {
                        // Example: first sent 15 s ago is resent; 5 s ago is not yet due; 70 s ago
                        // was already skipped by the check above.
                        if (items.firstRequstTime < DateTime.Now.AddSeconds(-10))
                        {
                            await SendDataToOmsMiddleClientByChannelInfo(items.requestType, items.requestId, items.payload);
                            items.RequstCount++;
                            await Task.Delay(500);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"处理无回报请求异常;{ex}");
            }
        }

        //发心跳包
        private async void SendHeartBeat()
        {
            // Nothing happens until the login singleton holds a password.
            if (!string.IsNullOrEmpty(vTradeLogin.Password))
            {
                //5s没有收到中台回报，重连tcp,中台5s发送一次心跳回包
                if ((DateTime.Now - reciverTcpBack).TotalSeconds > 5)
                {
                    // Resetting the timestamp means the next forced restart comes at least 5 s
                    // later, which gives the new connection time to deliver data.
                    reciverTcpBack = DateTime.Now;
                    // Closing the socket ends the client's read loop, and its connect loop then
                    // reconnects.
                    sfMarketClient.StopTradeClient();
                }

                // While no login reply has set isInited, the login is resent on every tick.
                if (sfMarketClient.isLogined && !sfMarketClient.isInited)
                {
                    await sfMarketClient.LoginProOmsMiddle();
                }

                //requestId清零
                if (sendHeartBeatDay != DateTime.Now.Day)
                {
                    requestId = 0;
                    sendHeartBeatDay = DateTime.Now.Day;
                }

                // requestType 0 is sent with no token or id. Any frame received, including
                // heartbeat replies, refreshes reciverTcpBack in HandleResponse.
                var obj = new { requestType = 0 };
                await sfMarketClient.SendDataToTcp(obj);
            }

        }


        /// <summary>
        /// Runs under a lock, so frames are handled one at a time, and frames of 20 bytes or fewer
        /// are ignored. A frame starting with ushort 1 is a binary push: bytes 2–5 hold the request
        /// id, 6–7 the response type, 8–11 the stock code, 12–13 the side, and L2 levels start at
        /// byte 14. Any other frame is decoded as UTF-8 JSON for DoResponse. Exceptions are logged
        /// together with the frame text.
        /// </summary>
        private async void HandleResponse(object sender, EventArgs e)
        {
            lock (lockHandleResponse)
            {
                byte[] responseResult = sender as byte[];
                try
                {
                  
                    // Every frame counts as activity for the heartbeat watchdog, including ignored
                    // short ones.
                    reciverTcpBack = DateTime.Now;
                    if (responseResult.Length > 20)
                    {
                        if (BitConverter.ToUInt16(responseResult, 0) == 1)
                        {
                            var requestId = BitConverter.ToInt32(responseResult, 2);
                            var stockRequestType = BitConverter.ToUInt16(responseResult, 6);
                            var stockCode = BitConverter.ToUInt32(responseResult, 8);
                            var side = BitConverter.ToUInt16(responseResult, 12);

                            var stockNameL2 = SymbolConvert.ConvertToHKSymbol(stockCode.ToString());
                            var sfMarketResponseType = (SfMarketResponseType)stockRequestType;
                            if (sfMarketResponseType == SfMarketResponseType.l2)
                            {
                                // Example: 14 header bytes plus 5 levels of 12 bytes make 74
                                // bytes, so newBytes is 60 bytes and yields 5 rows.
                                var newBytes = new byte[responseResult.Length - 14];
                                Buffer.BlockCopy(responseResult, 14, newBytes, 0, newBytes.Length);
                                var l2s = ConvertFromBytes(side, newBytes);
                                SendPushL2DataToUi(sfMarketResponseType, stockNameL2, l2s);
                            }
                            // Binary frames never reach DoResponse, and push types other than l2
                            // are dropped.
                            return;
                        }

                        var str = Encoding.UTF8.GetString(responseResult);
                        DoResponse(str);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"中台处理回报异常:中台数据:{Encoding.UTF8.GetString(responseResult)},异常:{ex}");
                }
            }
        }

        #region push
        /// <summary>
        /// Calls each subMarketL2 subscriber of the symbol with (rows, symbol); a null list means
        /// there are no subscribers.
        /// </summary>
        private void SendPushL2DataToUi(SfMarketResponseType sfMarketResponseType, string stockCode, List<L2> l2s)
        {
            var subscribes = sfMarketSubManageServer.GetListCopy(stockCode);
            if (subscribes != null)
            {
                foreach (var item in subscribes)
                {
                    if (item.sfMarketRequestType == SfMarketRequestType.subMarketL2)
                    {
                        item.action(l2s, stockCode);
                    }
                }
            }
        }
        #endregion
        //处理回报请求
        private void DoResponse(string data)
        {
            // JSON without RequestType is dropped before parsing.
            if (!data.Contains("RequestType"))
            {

                return;
            }

            object payoload = null;
            object symbol = true;

            // A missing RequestType, ResponseCode or ResponseType field throws here;
            // HandleResponse catches and logs it.
            JObject jo = JObject.Parse(data.ToString());
            //请求类型
            int requestType = int.Parse(jo["RequestType"].ToString());
            //成功返回0，部分失败-1，全部失败-2
            int responseCode = int.Parse(jo["ResponseCode"].ToString());
            //-1:中断；0:成功；1:等待开市；2:等待系统就绪；
            int responseType = int.Parse(jo["ResponseType"].ToString());
            SfMarketRequestType requestTypeCode = (SfMarketRequestType)requestType;

            // Only responseCode 0 is handled by type; any other code goes to the error branch
            // below.
            if (responseCode == 0)
            {
                switch (requestTypeCode)
                {

                    case SfMarketRequestType.subMarketL2:
                    case SfMarketRequestType.unSubMarketL2:
                        break;
                    case SfMarketRequestType.heartBeat://心跳返回
                        break;
                    case SfMarketRequestType.login://登陆返回
                        // Set on every login reply with code 0, even if Resoult is false, which
                        // stops the timer's login retries.
                        sfMarketClient.isInited = true;

                        //登录成功
                        if (bool.Parse(jo["Resoult"].ToString()))
                        {
                            token = jo["Token"].ToString();
                        }

                        //订阅中台
                        ReSubscribeAll();

                        Logger.Singleton.Warn("登陆中台回报" + jo.ToString());
                        break;
                    case SfMarketRequestType.pullMarketL2:
                        // Takes and removes the pending record for RequestId. Replies with unknown
                        // or already-answered ids are dropped and their callback is never called.
                        if (!HandleResponse(jo, out var action))
                        {
                            break;
                        }

                        // Without Payload the callback receives (null, true).
                        if (jo["Payload"] != null)
                        {
                            var contract = jo["Payload"]["stockCode"].ToString();
                            contract = SymbolConvert.ConvertToHKSymbol(contract);
                            // Prices arrive in thousandths: 12345 becomes "12.345". Above 100 they
                            // are rounded to two decimals, so 123456 becomes "123.46". Every real
                            // bid row gets Level 1.
                            var l2s = jo["Payload"]["buyOrderBooks"].ToObject<List<OrderBook>>().Select(p => new L2
                            {
                                Level = 1,
                                BidPrice = (p.price / (decimal)1000) > (decimal)100 ? (p.price / (decimal)1000).ToString("#0.00") : (p.price / (decimal)1000).ToString(),
                                BidSize = LongToEngShortHand((uint)p.quantity).ToString(),
                                BidBroker = p.orderCount.ToString(),
                            }).ToList();

                            // Pads to 20 rows with zero bids. Padded rows take Level i, counting
                            // from the number of real rows.
                            if (l2s.Count < l2CountLimit)
                            {
                                for (int i = l2s.Count; i < l2CountLimit; i++)
                                {
                                    var l2 = new L2();
                                    l2.Level = i;
                                    l2.BidBroker = "0";
                                    l2.BidSize = "0";
                                    l2.BidPrice = "0.000";
                                    l2s.Add(l2);
                                }

                            }

                            var sellOrderBooks = jo["Payload"]["sellOrderBooks"]
                                .ToObject<List<OrderBook>>();

                            // Indexing up to 19 relies on the bid padding above, which leaves at
                            // least 20 rows. Rows with no matching ask get zero ask fields.
                            if (sellOrderBooks.Count < l2CountLimit)
                            {
                                for (int i = sellOrderBooks.Count; i < l2CountLimit; i++)
                                {
                                    l2s[i].AskPrice = "0.000";
                                    l2s[i].AskSize = "0";
                                    l2s[i].AskBroker = "0";
                                }
                            }

                            // Asks fill rows by position, and asks beyond the row count are
                            // ignored. Example: 3 bids and 5 asks give 20 rows, of which the first
                            // 5 carry asks.
                            int index = 0;
                            foreach (var sellBook in sellOrderBooks)
                            {
                                if (index < l2s.Count)
                                {
                                    l2s[index].AskPrice = (sellBook.price / (decimal)1000) > (decimal)100 ? (sellBook.price / (decimal)1000).ToString("#0.00") : (sellBook.price / (decimal)1000).ToString();
                                    l2s[index].AskSize = LongToEngShortHand((uint)sellBook.quantity).ToString();
                                    l2s[index].AskBroker = sellBook.orderCount.ToString();
                                }
                                index++;
                            }

                            payoload = l2s;
                            symbol = contract;
                        }

                        action(payoload, symbol);
                        break;

                }

            }
            else
            {
                // The raw JSON text is matched against these login-error messages, and any match
                // triggers a new login.
                if (data.Contains("token认证失败") || data.Contains("登录已失效") || data.Contains("未登录"))
                {
                    Task.Delay(1000);
                    sfMarketClient.LoginProOmsMiddle();
                }
                Logger.Singleton.Warn("中台错误消息" + jo.ToString());
            }
        }

        /// <summary>
        /// Example: 1500 becomes "1.5K", 2,500,000 becomes "2.5M", and 1,234,567 becomes "1.235M".
        /// Exactly 1000 stays "1000" because the comparisons are strict.
        /// </summary>
        private string LongToEngShortHand(uint val)
        {

            var result = val.ToString();
            if (val > 1000000)
            {

                result = string.Format("{0:0.###}M", (float)val / 1000000f);
            }
            else if (val > 1000)
            {

                result = string.Format("{0:0.###}K", (float)val / 1000f);
            }

            return result;
        }

        /// <summary>
        /// Collects every symbol that has a subMarketL2 subscription and sends one subscribe
        /// request for all of them. It reuses the current requestId without incrementing it. A
        /// symbol with several such subscriptions is listed once per subscription. The record is
        /// not stored as pending, because only pull requests are tracked, and nothing is sent when
        /// there are no subscriptions.
        /// </summary>
        public async void ReSubscribeAll()
        {

            var symbols=sfMarketSubManageServer._marketRequestRecordDic.Keys;
            var subStocks = new List<string>();
            foreach (var symbol in symbols)
            {
                var subscribeList = sfMarketSubManageServer.GetListCopy(symbol);
                foreach (var item in subscribeList)
                {
                    if (item.sfMarketRequestType == SfMarketRequestType.subMarketL2)
                    {
                        subStocks.Add(symbol);
                    }
                }
            }

            if (subStocks.Count > 0)
            {
                SfMarketRequestType subType = SfMarketRequestType.subMarketL2;

                var omsRequest = new SfMarketRequstRecord
                {
                    requestId = requestId.ToString(),
                    requestType = subType,
                    action = null,
                    firstRequstTime = DateTime.Now,
                };

                var payload = new StockSubPayload()
                {
                    requestType = subType,
                    subStocks = subStocks
                };
                await SendDataToSfMarketClient(subType, payload, omsRequest);

            }

        }

        /// <summary>
        /// Each 12-byte level holds a price in thousandths (int), a quantity (uint) and a count
        /// (int), read in host byte order. Side 1 fills ask fields, any other side fills bid
        /// fields, and Level counts from 1. Example: price 12500 and quantity 2000 give "12.5" and
        /// "2K". Null, empty or a length not divisible by 12 returns an empty list.
        /// </summary>
        public List<L2> ConvertFromBytes(ushort side, byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return new List<L2>();
            }

            if (bytes.Length % l2Length != 0)
            {
                Logger.Singleton.Warn($"ConvertFromBytes异常: 字节数组长度不是8的整数倍，无法解析");
                return new List<L2>();
            }

            var l2s = new List<L2>();
            // 计算数据项的数量
            int itemCount = bytes.Length / l2Length;
            try
            {
                Span<byte> span = bytes.AsSpan();
                for (int i = 0; i < itemCount; i++)
                {
                    // 计算当前数据项的起始位置
                    var index = i * l2Length;

                    // 读取 item1 (int)
                    var item1 = MemoryMarshal.Read<Int32>(span.Slice(index, 4));

                    // 读取 item2 (uint)
                    uint item2 = MemoryMarshal.Read<uint>(span.Slice(index + 4, 4));

                    // 读取 item3 (int)
                    int item3 = MemoryMarshal.Read<Int32>(span.Slice(index + 8, 4));
                    float px1 = (float)item1 / 1000;

                    if (side == 1)
                    {

                        l2s.Add(new L2
                        {
                            Level = i + 1,
                            AskPrice = px1.ToString(),
                            AskSize = LongToEngShortHand(item2).ToString(),
                            AskBroker = item3.ToString()
                        });
                    }
                    else
                    {
                        l2s.Add(new L2
                        {
                            Level = i + 1,
                            BidPrice = px1.ToString(),
                            BidSize = LongToEngShortHand(item2).ToString(),
                            BidBroker = item3.ToString()
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Warn($"ConvertFromBytes异常: " + ex.Message);
                return new List<L2>();
            }

            return l2s;

        }
        //处理行情请求
        private bool HandleResponse(JObject js, out Action<object, object> action)
        {
            action = null;
            // A reply without RequestId returns false with a null action.
            if (js.ContainsKey("RequestId"))
            {
                var requestId = js["RequestId"].ToString();
                if (marketRequestRecordDic.TryGetValue(requestId, out var record))
                {
                    action = record.action;
                    // Removing the record on the first reply also stops the timer from resending
                    // it.
                    marketRequestRecordDic.TryRemove(requestId, out _);
                    return true;
                }
            }

            return false;
        }

        #region 行情接口
        /// <summary>
        /// Sends a one-time request with a new id and the symbol string as payload. For
        /// pullMarketL2 the record is stored, so DoResponse later calls action with the parsed
        /// rows. It is async void, so callers cannot await it or see its errors.
        /// </summary>
        public async void GetMarket(Action<object, object> action, string symbol, SfMarketRequestType sfMarketRequestType)
        {
            requestId++;
            var omsRequest = new SfMarketRequstRecord
            {
                requestId = requestId.ToString(),
                requestType = sfMarketRequestType,
                action = action,
                firstRequstTime = DateTime.Now,
            };

            await SendDataToSfMarketClient(sfMarketRequestType, symbol, omsRequest);
        }

        /// <summary>
        /// Registers the subscription under a new GUID and request id. Only when AddItem returns
        /// true is a subscribe request sent for that single symbol. The subscription is returned
        /// either way.
        /// </summary>
        public SfSubscribe SubscribeMarket(Action<object, object> action, string symbol, SfMarketRequestType sfMarketRequestType)
        {
            requestId++;

            var subscribe = new SfSubscribe($"{Guid.NewGuid().ToString()}", requestId.ToString(), symbol, sfMarketRequestType, action);

            //订阅成功
            if (sfMarketSubManageServer.AddItem(symbol, subscribe))
            {
                var subStocks = new List<string>();
                subStocks.Add(symbol);

                var omsRequest = new SfMarketRequstRecord
                {
                    requestId = requestId.ToString(),
                    requestType = sfMarketRequestType,
                    action = action,
                    firstRequstTime = DateTime.Now,
                };

                var payload = new StockSubPayload()
                {
                    requestType = sfMarketRequestType,
                    subStocks = subStocks
                };
                // Not awaited; the subscription is returned without waiting for the send.
                SendDataToSfMarketClient(sfMarketRequestType, payload, omsRequest);

            }
            return subscribe;
        }

     
        #endregion


        /// <summary>
        /// The record is stored before sending, so a fast reply can find it.
        /// </summary>
        public async Task SendDataToSfMarketClient(SfMarketRequestType requestType, object payload, SfMarketRequstRecord omsMiddleRequstRecord)
        {
            AddOrUpdateRequestNoResponseDic(requestType, payload, omsMiddleRequstRecord);
            await SendDataToOmsMiddleClientByChannelInfo(requestType, omsMiddleRequstRecord.requestId, payload);
        }

        /// <summary>
        /// The envelope holds the request id, the numeric request type, the trimmed channel name,
        /// the login token and the payload.
        /// </summary>
        private async Task SendDataToOmsMiddleClientByChannelInfo(SfMarketRequestType requestType, string sendRequestId, object payload = null)
        {
            var channelCode = vTradeLogin.channelInfo.channelName.Trim().ToString();
            var omsRequestParam = new
            {
                requestId = sendRequestId,
                requestType = (int)requestType,
                channel = channelCode,
                token = token,
                payload
            };

            await sfMarketClient.SendDataToTcp(omsRequestParam);
        }

        /// <summary>
        /// Only pullMarketL2 is tracked. The key is the current requestId field, not the record's
        /// own id; the two match when GetMarket calls this right after incrementing. A repeated key
        /// replaces the older record.
        /// </summary>
        private void AddOrUpdateRequestNoResponseDic(SfMarketRequestType requestType, object payload, SfMarketRequstRecord omsMiddleRequstRecord)
        {
            try
            {
                if (requestType == SfMarketRequestType.pullMarketL2)
                {
                    omsMiddleRequstRecord.payload = payload;
                    string strRequestId = requestId.ToString();
                    if (marketRequestRecordDic.TryGetValue(strRequestId, out var record))
                    {
                        marketRequestRecordDic.TryUpdate(strRequestId, omsMiddleRequstRecord, record);
                    }
                    else
                    {
                        marketRequestRecordDic.TryAdd(strRequestId, omsMiddleRequstRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"添加到无回字典异常;{ex}");
            }

        }
    }
}
