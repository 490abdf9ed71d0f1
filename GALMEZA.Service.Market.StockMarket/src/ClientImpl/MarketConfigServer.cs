/*
 * Picks the market data push node with the lowest measured latency and holds the settings for the
 * market socket connection. The constructor loads the connection option from the RenvaVan config
 * section. RefrashConnectNodeList then posts to the configured update URL, filters the returned
 * endpoints by the global trade source and pings each endpoint's push server. It keeps the
 * endpoint with the smallest average round trip, stores its server list in minDelayServers and
 * raises RefrashConnectNodeEvent. Callers reach it through the static Instance, so one chosen node
 * is shared by the whole process.
 */
using Newtonsoft.Json;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Storage.GlobolConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public class MarketConfigServer
    {
        /// <summary>
        /// Supplies tradeSource, which decides further down which endpoints are kept.
        /// </summary>
        GlobolConfigServer globolConfigServer = GlobolConfigServer.Instance;
        IEnumerable<System.Net.IPEndPoint> iPEndPoints = Enumerable.Empty<System.Net.IPEndPoint>();
        readonly Logger logger;
        System.Net.IPEndPoint iPEndPointDelayMin;

        //行情接口配置
        public TellezaTcpOption tellezaTcpOption { get; set; }

        //行情调度静态实例
        public static MarketConfigServer Instance { get; } = new MarketConfigServer();
        /// <summary>
        /// Holds the endpointId of the last chosen node, and stays -1 until a refresh succeeds.
        /// </summary>
        int preServersEndPointId = -1;

        public MarketConfigServer()
        {
            InitOption();
            logger = Logger.Singleton;

            // Starts empty, so the first RefrashConnectNodeList call keeps retrying until a server
            // list has been chosen.
            minDelayServers = null;
        }
        /// <summary>
        /// Convert.ToInt16 throws on a non-numeric or out-of-range AppType. Because this runs in
        /// the constructor, that failure surfaces when Instance is first initialized.
        /// </summary>
        void InitOption()
        {
            tellezaTcpOption = new TellezaTcpOption
            {
                AppType = Convert.ToInt16(Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_AppType")),
                SellChannel = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellChannel"),
                SellClient = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellClient"),
                Signkey = System.Text.Encoding.UTF8.GetBytes(Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentKey"))
            };
        }

        //更新配置
        public void RefrashConnectNodeList()
        {
        // The wait below jumps back here, and each pass rebuilds the request with a fresh
        // timestamp.
        retry:
            try
            {
                string url = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Update_URL");
                //一个网站延迟可能相差较大，需要采用网站代码
                string siteCode = "hk";
                string bokyParam = $"buzz={{\"siteCode\":\"{siteCode}\"}}";
                int appType = 1;
                string timestamp = Common.Extends.ExDateTime.GetTime(DateTime.Now).ToString();
                string sid = "";
                string imei = "4103687A-61B1-4489-A6FA-6984D5D04A50";
                string agentId = "AGENT_ID";
                string clientType = "15";
                string lang = "zh_CN";
                string version = "2.5.600.32";
                string headerParam = $"base={{\"appType\":{appType},\"timestamp\":\"{timestamp}\",\"sid\":\"{sid}\",\"imei\":\"{imei}\",\"agentId\":\"{agentId}\",\"clientType\":\"{clientType}\",\"lang\":\"{lang}\",\"version\":\"{version}\"}}";
                // The body is two form fields, buzz and base, and each carries a JSON object built
                // by hand.
                var param = bokyParam + "&" + headerParam;
                var strResult = HttpHelper.HttpPost(url, param);

                if (!string.IsNullOrEmpty(strResult))
                {
                    var server = JsonConvert.DeserializeObject<MarketAddress1>(strResult);
                    if (server != null)
                    {
                        // HK keeps endpoints with endpointId below 20, and CN keeps those at 20
                        // and above whose endpointCode does not start with XJP. Any other source
                        // keeps the full list. Example: ids 5 and 21 leave 5 for HK and 21 for CN.
                        switch (globolConfigServer.tradeSource)
                        {
                            case TradeModel.TradeSource.HK:
                                //只需要东财服务器
                                server.data.hqConfig.clientEndpointList = server.data.hqConfig.clientEndpointList.Where(a => a.endpointId < 20).ToList();
                                break;
                            case TradeModel.TradeSource.CN:
                                //只需要恒生服务器
                                server.data.hqConfig.clientEndpointList = server.data.hqConfig.clientEndpointList.Where(a => a.endpointId >= 20 && !a.endpointCode.StartsWith("XJP")).ToList();
                                break;
                        }
                    }
                    foreach (var item in server.data.hqConfig.clientEndpointList)
                    {
                        // Each endpoint gets its average ping, or 1000000 when it can't be
                        // measured, so unreachable endpoints sort last.
                        var newDelayMin = PingIp(item);
                        item.delayTime = newDelayMin;
                    }
                    var enableList = server.data.hqConfig.clientEndpointList.Where(a => a.delayTime > 0)?.ToList();
                    if (enableList == null)
                    {
                        minDelayMarketAddress = server.data.hqConfig.clientEndpointList[0];
                    }
                    else
                    {
                        // The lowest delayTime wins. On a tie OrderBy keeps list order, so the
                        // earlier endpoint is chosen.
                        minDelayMarketAddress = server.data.hqConfig.clientEndpointList.OrderBy(a => a.delayTime).FirstOrDefault();
                    }
                    if (minDelayMarketAddress == null)
                    {
                        // With an empty endpoint list, FirstOrDefault returns null and this index
                        // throws. The catch below logs it, and the method returns without retrying
                        // or raising the event.
                        minDelayMarketAddress = server.data.hqConfig.clientEndpointList[0];
                    }
                    logger.Info("选择最低延迟节点" + minDelayMarketAddress.endpointName);
                    minDelayServers = minDelayMarketAddress?.serverList;
                    preServersEndPointId = minDelayMarketAddress.endpointId;
                }

                // Retries every 5 seconds with no limit, blocking the calling thread and starting
                // over once per attempt, until a node list is obtained.
                if (minDelayServers == null)
                {
                    Task.Delay(5000).Wait();
                    goto retry;
                }
                // Raised with null event args, and only once a server list has been chosen.
                RefrashConnectNodeEvent?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                logger.Error($"推行情节点读取异常{ex}");
            }
        }
        public event EventHandler RefrashConnectNodeEvent;
        public List<Server> minDelayServers { get; set; }
        public ClientEndpoint minDelayMarketAddress { get; set; }
        /// <summary>
        /// Averages 20 pings, each with a 100 ms timeout, to the endpoint's first server coded
        /// pro-pc-hq-push-socket.
        /// </summary>
        long PingIp(ClientEndpoint clientEndpoint)
        {
            // 1000000 is returned when no such server exists, when any single ping fails, or when
            // an exception is thrown.
            long ret = 1000000;
            try
            {
                foreach (var server in clientEndpoint.serverList)
                {
                    if (server.serverCode.Equals("pro-pc-hq-push-socket"))
                    {
                        var iPEndPoint = MarketConfig.GetIPEndPoint(server);
                        var ping = new Ping();//ping对象

                        int cateLen = 20;//发送数据大小
                        long retTotal = 0;
                        for (int i = 0; i < cateLen; i++)
                        {
                            var reply = ping.Send(iPEndPoint.Address, 100);
                            if (reply?.Status == IPStatus.Success)
                            {
                                var delay = reply.RoundtripTime;
                                retTotal += delay;
                            }
                            else
                            {
                                return ret;
                            }
                        }
                        // This is an integer average: replies totalling 310 ms give 310 / 20 = 15.
                        ret = retTotal / cateLen;
                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"ping行情节点异常{ex}");
            }
            return ret;
        }
    }
}
