/*
 * Measures how late ten-level order-book pushes reach this client and periodically uploads the
 * worst ones. Producers enqueue PushMessgeTime items into pBNotifyQueue, and a background loop
 * drains it. For each OrderBookFullNotify, it computes delays from the source timestamps and the
 * local receive time, corrected by a measured network clock offset, and keeps those above
 * minDelayUpMillSecconds in a bag. A timer, first after 10 seconds and then every 30, posts up to
 * ten of the largest delays as a signed event and empties the bag. The single instance is created
 * lazily, and its constructor starts all of this.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Http;
using GALMEZA.Service.Market.Abstract;
using GALMEZA.Service.Market.StockMarket.Model;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;



namespace GALMEZA.Service.Market.StockMarket.PushMarketDelay
{
    public class PushMarketDelayServer : IPushMarketDelayServer
    {

        private static readonly object _lock = new object();

        private static PushMarketDelayServer _instance;

        public static PushMarketDelayServer Instance
        {
            get
            {
                return (GetInstance());
            }
        }


        /// <summary>
        /// 客户端IP
        /// </summary>
        private string clientIp;

        /// <summary>
        /// 行情代理KEY
        /// </summary>
        private static string agentKey = GALMEZA.Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentKey");



        private string agentId = GALMEZA.Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentId");

        /// <summary>
        /// APP类型
        /// </summary>
        private string appType = GALMEZA.Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AppType");

        /// <summary>
        /// 客户端类型
        /// </summary>
        private string clientType = GALMEZA.Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_ClientType");

        /// <summary>
        /// UTF-8 bytes of agentKey, used as the HMAC-SHA1 key for every upload.
        /// </summary>
        private static byte[] agentByteKey;
        /// <summary>
        /// Records collected since the last upload; replaced by a new bag after each upload rather
        /// than cleared.
        /// </summary>
        private ConcurrentBag<MarketDelay> marketDelays = new ConcurrentBag<MarketDelay>();

        /// <summary>
        /// Average number of milliseconds the local clock runs ahead of network time, subtracted
        /// from each receive time; stays 0 until InitNetTimeDiff finishes.
        /// </summary>
        long netTimeDiffMillSecconds;//毫秒
        string baseURL;

        public ConcurrentQueue<PushMessgeTime> pBNotifyQueue { get; }

        public bool isDaliy { get; set; }

        public string clientVersion { get; set; }




        /// <summary>
        /// 发送的收集时间
        /// </summary>
        private double collectGapTime = 200f;

        private System.Threading.Timer timer;

        /// <summary>
        /// Taken around each Add to marketDelays and around swapping in a new bag.
        /// </summary>
        private readonly Object marketDelaysLock = new object();

        /// <summary>
        /// 链接SubClient的IP
        /// </summary>
        public String subClientServerIp { get; set; }

        /// <summary>
        /// 延迟的最小值
        /// </summary>
        public long minDelayUpMillSecconds { get; set; }

        /// <summary>
        /// 是否上传行情延迟
        /// </summary>
        public bool isUploadDelayMarket { get; set; }


        private PushMarketDelayServer()
        {
            // Sets the threshold to 1800 ms, starts the timer (first tick after 10000 ms, then
            // every 30000 ms), starts the queue loop, resolves the local IPv4 address
            // synchronously and measures the clock offset on a pool thread.
            isUploadDelayMarket = true;
            minDelayUpMillSecconds = 1800;

            timer = new System.Threading.Timer(new TimerCallback(RefrushUploadMarketDelay), null, 10000, 30000);
            pBNotifyQueue = new ConcurrentQueue<PushMessgeTime>();
            agentByteKey = Encoding.UTF8.GetBytes(agentKey);
            baseURL = GALMEZA.Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_MarketDelayTimeUpload_URL");
            if (isDaliy)
            {
                baseURL = GALMEZA.Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_MarketDelayTimeUpload_URL_daliy");
            }
            // HandlePBNotifyQueue is async void, so the long-running task returns at its first
            // await and the loop then continues on pool threads.
            Task.Factory.StartNew(HandlePBNotifyQueue, TaskCreationOptions.LongRunning);

            InitIp();
            Task.Run(() => { InitNetTimeDiff(); });
        }

        /// <summary>
        /// Takes ten samples of local time minus network time, less each request's round-trip
        /// duration, and stores their integer average here and in NetworkTimeHttp; samples summing
        /// to 2500 give an offset of 250 ms.
        /// </summary>
        private async void InitNetTimeDiff()
        {
            long allDelay = 0;
            for (var i = 0; i < 10; i++)
            {
                DateTime startTime = DateTime.Now;
                var datetime = await NetworkTimeHttp.GetNetworkTimeAsync();
                double httpDelay = (DateTime.Now - startTime).TotalMilliseconds;
                allDelay += (long)((DateTime.Now - datetime).TotalMilliseconds - httpDelay);
            }
            netTimeDiffMillSecconds = allDelay / 10;
            NetworkTimeHttp.netTimeDiffMillSecconds = netTimeDiffMillSecconds;
        }

        /// <summary>
        /// 刷新上传行情延迟
        /// </summary>
        /// <param name="state"></param>
        private void RefrushUploadMarketDelay(object state)
        {
            try
            {
                if (!isUploadDelayMarket)
                {
                    return;
                }
                if (marketDelays != null && marketDelays.Count > 0)
                {
                    // With 15 records only the ten largest totledelaytime values are sent, largest
                    // first; with 7, all seven go in the bag's own order.
                    var packageDelays = marketDelays.Count > 10 ? marketDelays.OrderByDescending(a => long.Parse(a.totledelaytime)).ToList().Take(10) : marketDelays;
                    string eventValue = JsonConvert.SerializeObject(packageDelays, Newtonsoft.Json.Formatting.None);
                    ExcuteUpMarketDelay(eventValue);
                    lock (marketDelaysLock)
                    {
                        // ExcuteUpMarketDelay catches its own errors, so the records are dropped
                        // even when the upload failed.
                        marketDelays = new ConcurrentBag<MarketDelay>();
                    }
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error($"刷新延迟上传数据异常:{ex}");
            }

        }

        /// <summary>
        /// 执行上传行情延迟
        /// </summary>
        private void ExcuteUpMarketDelay(string eventValue)
        {
            // Posts to baseURL + "/event/log/add" a form body of base, buzz and format, signed
            // like the login request. The base JSON is written by hand, with values inserted as
            // they are; its version carries the whole OperatingSystem text, while osVersion in
            // buzz carries only the version number.
            try
            {
                var url = baseURL + "/event/log/add";
                OperatingSystem os = Environment.OSVersion;
                var marketDataDelay = new
                {
                    memberId = "",
                    appVersion = clientVersion,
                    appName = "Pro",
                    deviceId = "",
                    eventId = "HQ_NET_TIME",
                    eventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    eventValue = eventValue,
                    channel = "",
                    osVersion = os.Version.ToString(),
                    platform = "Pro"
                };
                StringBuilder builder = new StringBuilder();
                builder.Append("base=").Append($"{{\"sid\":\"{HsLogin.Instance.SID}\",\"agentId\":\"{agentId}\",\"version\":\"{os}\",\"appType\":\"{appType}\",\"clientType\":\"{clientType}\"}}");
                builder.Append("&buzz=").Append(JsonConvert.SerializeObject(marketDataDelay));
                builder.Append("&format=json");
                string queryString = builder.ToString();


                // The sign pair is appended after signing, so the signature covers base, buzz and
                // format exactly as sent.
                byte[] dataByteByAgent = HMACSHA1Util.Encrypt(queryString, agentByteKey);
                var shaAgent = Convert.ToBase64String(dataByteByAgent);
                queryString = queryString + "&sign=" + shaAgent;

                HttpHelper.HttpPost(url, queryString);
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error($"执行上传行情延迟异常:{ex}");
            }
        }

        /// <summary>
        /// 初始化IP
        /// </summary>
        private void InitIp()
        {
            // Keeps the last IPv4 address the host name resolves to, skipping IPv6; on a lookup
            // error clientIp stays null.
            try
            {
                IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                foreach (IPAddress ipa in addressList)
                {
                    if (ipa.AddressFamily == AddressFamily.InterNetwork)
                    {
                        clientIp = ipa.ToString();
                    }
                }
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// The outer check skips the lock once created; the inner one stops two threads that both
        /// saw null from building two instances, each with its own timer and queue loop.
        /// </summary>
        private static PushMarketDelayServer GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new PushMarketDelayServer();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Drains every queued item back to back, then waits 10 ms before checking again; it never
        /// ends.
        /// </summary>
        private async void HandlePBNotifyQueue()
        {
            while (true)
            {
                while (pBNotifyQueue.TryDequeue(out var result))
                {
                    HandlePushMarketPBNotify(result);
                }
                await Task.Delay(10);
            }
        }



        /// <summary>
        /// 处理推送的行情请求
        /// </summary>
        /// <param name="pushMessgeTime"></param>
        private void HandlePushMarketPBNotify(PushMessgeTime pushMessgeTime)
        {
            // Only OrderBookFullNotify yields a record, under topic 17; the other listed types are
            // matched and ignored. Exceptions, such as a non-numeric timestamp, are logged so the
            // queue loop keeps running.
            try
            {
                if (!isUploadDelayMarket)
                {
                    return;
                }

                IMessage t = pushMessgeTime.message;


                string symbol = string.Empty;

                if (t is CommonStringResponse)
                {

                }
                //五档
                else if (t is TradeTickerNotifyBatch tradeTickerNotifyBatch)
                {


                    foreach (var item in tradeTickerNotifyBatch.TradeTickerItemNotifyList)
                    {
                    }
                }
                //A股
                else if (t is TradeTickerNotifyAfBatch)
                {
                }
                //B股
                else if (t is TradeTickerNotifyBfBatch)
                {
                }
                //10档行情
                else if (t is OrderBookFullNotify orderBookFullNotify)
                {
                    symbol = orderBookFullNotify.StockCode;

                    int topicID = 17;
                    HandlePushMarketPBNotifyTime(topicID, pushMessgeTime.clientReciverTime, orderBookFullNotify.StockCode, orderBookFullNotify.SourcePushTime, orderBookFullNotify.SourceRecvTime, orderBookFullNotify.SourceTime);
                }
                //经纪商
                else if (t is BrokerQueueNotify)
                {
                }
            }
            catch (Exception ex)
            {
                GALMEZA.Common.Logs.Logger.Singleton.Error($"处理延迟上传数据异常:{ex}");
            }

        }

        /// <summary>
        /// 处理推送的行情时间数据
        /// </summary>
        private void HandlePushMarketPBNotifyTime(int topicID, long clientReciverTime, string stockCode, string sourcePushTime, string sourceRecvTime, string sourceTime)
        {

            // Moves the local receive time onto network time before any delay is computed;
            // long.Parse throws on empty or non-numeric timestamps.
            clientReciverTime = clientReciverTime - netTimeDiffMillSecconds;
            long pushTime = long.Parse(sourcePushTime);
            long publishTime = long.Parse(sourceRecvTime);
            long stockTime = long.Parse(sourceTime);


            // Example: stock time 1000, source receive 1100, source push 1150, corrected receive
            // 3000 gives a total of 2000 > 1800, stored as 100 + 50 + 1850; the three parts always
            // sum to the total.
            long totleDelay = clientReciverTime - stockTime;
            if (totleDelay > minDelayUpMillSecconds)
            {
                MarketDelay marketDelay = new MarketDelay();
                InitMarketDelay(marketDelay);
                marketDelay.topicId = topicID.ToString();//主推
                marketDelay.stockcode = stockCode;//股票代码
                marketDelay.deviceRecTime = clientReciverTime.ToString();//设备接收时间
                marketDelay.sourcePushTime = sourcePushTime;//服务器推送时间
                marketDelay.sourceRecvTime = sourceRecvTime;//到这里来的时间
                marketDelay.sourceTime = sourceTime;
                marketDelay.recvdelaytime = (publishTime - stockTime).ToString();
                marketDelay.processsdelaytime = (pushTime - publishTime).ToString();
                marketDelay.pushdelaytime = (clientReciverTime - pushTime).ToString();
                marketDelay.totledelaytime = totleDelay.ToString();
                lock (marketDelaysLock)
                {
                    marketDelays.Add(marketDelay);
                }

            }

        }

        /// <summary>
        /// 初始化行情延迟
        /// </summary>
        /// <param name="marketDelay"></param>
        private void InitMarketDelay(MarketDelay marketDelay)
        {
            // Fills the fields shared by every record: client version and server IP as currently
            // set, the IP from InitIp, and fixed values for the remaining fields.
            marketDelay.deviceVersion = clientVersion;
            marketDelay.hgconnIp = subClientServerIp;
            marketDelay.ip = clientIp;
            marketDelay.dataType = "10000";
            marketDelay.memberId = "10001";
            marketDelay.sellclient = "1";
            marketDelay.netType = "WIFI";


        }

    }
}
