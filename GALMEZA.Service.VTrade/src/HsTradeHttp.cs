/*
 * Builds and sends HTTP requests to a configured trade back end and turns the JSON replies into
 * typed models, raw JObjects or JSON strings. GetMsg runs under a single static lock. It picks the
 * live or simulated host from Platform and assembles a path and query string for the chosen trade
 * type from positional arguments plus the current login token. It then calls GetBossData for GETs
 * or PostBossData for the one POST case. Both senders read the builders GetMsg has just filled,
 * and on a 401 or socket failure they clear the login token held by VTradeLogin and return an
 * empty object, which GetMsg turns into null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// Shared client: the static constructor loads the host settings and creates Instance, and
    /// every request path goes through the lock in GetMsg.
    /// </summary>
    public class HsTradeHttp
    {
        private string initurl;
        private readonly StringBuilder Initbuilder;// 初始化参数

        /// <summary>
        /// Full request URL for the current call; replaced at the start of each GetMsg and read
        /// afterwards by GetBossData and PostBossData.
        /// </summary>
        private StringBuilder RequestBuilder;

        /// <summary>
        /// Form body for POST requests; it stays empty for GET trade types and holds only the token
        /// for ClosePosition.
        /// </summary>
        private StringBuilder ReqPostBuilder;
        /// <summary>
        /// Live host and port, read once from the VTrade config section in the static constructor
        /// and used only when Platform is exactly "0".
        /// </summary>
        public static string LoginIP;
        public static string LoginPort;

        static HsTradeHttp()
        {
            LoginIP = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginIPAddress");
            LoginPort = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginPort");
            LoginIP_Sim = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginIPAddress_Sim");
            LoginPort_Sim = GALMEZA.Common.ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginPort_Sim");
            // Instance is created last, after all four address fields are loaded; the static
            // lockObj initializer has already run before this body.
            Instance = new HsTradeHttp();
        }
        public static HsTradeHttp Instance { get; set; }
        /// <summary>
        /// Each HsTradeHttp reads the token from, and clears the token on, this VTradeLogin
        /// instance.
        /// </summary>
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        private static readonly string LoginIP_Sim;
        private static readonly string LoginPort_Sim;
        /// <summary>
        /// Static, so the lock in GetMsg serializes requests across every HsTradeHttp object, not
        /// only within one.
        /// </summary>
        private static readonly Object lockObj = new object();
        public HsTradeHttp()
        {
            Initbuilder = new StringBuilder(300);
        }
        public static event OnKickedOff KickedOff;
        /// <summary>
        /// Selects the back end: exactly "0" uses LoginIP and LoginPort, while any other value,
        /// null included, uses the _Sim address.
        /// </summary>
        public string Platform { get; set; }

        /// <summary>
        /// Chooses which sender GetMsg calls; in the switch below only ClosePosition sets it to
        /// Post.
        /// </summary>
        public enum ReqType
        {
            Get = 0,
            Post
        }

        /// <summary>
        /// Returns null when the reply is empty or the request failed; otherwise the result type
        /// depends on tradeType, so callers must cast to match. Arguments in param are positional
        /// per trade type, and optional ones are appended only while the array is long enough, so a
        /// later one cannot be sent without the earlier ones. Trade types not handled below still
        /// send a GET to the bare base URL and yield null.
        /// </summary>
        public object GetMsg(MarketType area, BossModel.MsgTradeType tradeType, params object[] param)
        {
            // The lock covers both building the URL and sending it, since the builders are
            // instance fields shared with GetBossData and PostBossData; an exception thrown inside
            // still releases it.
            lock (lockObj)
            {
                // Fresh builders on each call, so no query text from the previous request carries
                // over.
                RequestBuilder = new StringBuilder(1000);
                ReqPostBuilder = new StringBuilder(1000);
                if (Platform == "0")
                {
                    initurl = "http://" + LoginIP + ":" + LoginPort + "/";
                }
                else
                {
                    initurl = "http://" + LoginIP_Sim + ":" + LoginPort_Sim + "/";
                }
                RequestBuilder.Append(initurl);
                object obj = null;
                ReqType reqType = ReqType.Get;
                switch (tradeType)
                {
                    case BossModel.MsgTradeType.AccountBusiness:
                        RequestBuilder.Append("api/AccountBusiness?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);
                        break;
                    case BossModel.MsgTradeType.AccountDealer:
                        RequestBuilder.Append("api/AccountDealer/search/getbybusinessid?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);
                        break;
                    case BossModel.MsgTradeType.RealentrustB:
                        RequestBuilder.Append("api/realentrust?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        // Optional filters in order: status, dealerid, page, size, sort.
                        if (param.Length > 0)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "status", param[0]);
                        }
                        if (param.Length > 1)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "dealerid", param[1]);
                        }
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[4]);
                        }
                        break;
                    case BossModel.MsgTradeType.TradePositionB:
                        RequestBuilder.Append("api/TradePosition/search/groupByBusinessId?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);
                        break;
                    case BossModel.MsgTradeType.TradePositionC:
                        RequestBuilder.Append("api/TradePosition?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        // Fixed first page of 1000 rows; caller paging arguments are appended
                        // after these by the block below the switch.
                        RequestBuilder.AppendFormat("&{0}={1}", "page", 0);
                        RequestBuilder.AppendFormat("&{0}={1}", "size", 1000);
                        break;
                    case BossModel.MsgTradeType.RealdeliverB:
                        RequestBuilder.Append("api/realdeliver?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        if (param.Length > 0)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "dealerid", param[0]);
                        }
                        if (param.Length > 1)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[1]);
                        }
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[3]);
                        }
                        break;
                    case BossModel.MsgTradeType.HistoryDeliverC:
                        RequestBuilder.Append("api/historydeliver?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        if (param.Length > 0)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "start", param[0]);
                        }
                        if (param.Length > 1)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "end", param[1]);
                        }
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[4]);
                        }
                        break;
                    case BossModel.MsgTradeType.HistoryDeliverByDealeridC:
                        RequestBuilder.Append("api/historydeliver?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);
                        if (param.Length > 0)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "dealerId", param[0]);
                        }
                        if (param.Length > 1)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "start", param[1]);
                        }
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "end", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[4]);
                        }
                        if (param.Length > 5)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[5]);
                        }
                        break;
                    case BossModel.MsgTradeType.StatisticsTradeB:
                        RequestBuilder.Append("api/statisticstrade?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        // The statistics cases index their leading arguments directly, so passing
                        // fewer than required throws IndexOutOfRangeException before any request
                        // is sent.
                        RequestBuilder.AppendFormat("&{0}={1}", "date", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Type", param[1]);
                        break;
                    case BossModel.MsgTradeType.StatisticsTradeC:
                        RequestBuilder.Append("api/statisticstrade/search/getbydealerId?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        RequestBuilder.AppendFormat("&{0}={1}", "date", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "DealerId", param[1]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Type", param[2]);
                        break;
                    case BossModel.MsgTradeType.StatisticsTradeD:
                        RequestBuilder.Append("api/statisticstrade/search/getbybusinessid?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        // All four arguments are required here, with size in fourth place.
                        RequestBuilder.AppendFormat("&{0}={1}", "Start", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "End", param[1]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Type", param[2]);
                        RequestBuilder.AppendFormat("&{0}={1}", "size", param[3]);
                        break;
                    case BossModel.MsgTradeType.StatisticsTradeBDealer:
                        RequestBuilder.Append("api/statisticstrade/search/getDealerbybusinessid?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        RequestBuilder.AppendFormat("&{0}={1}", "date", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Type", param[1]);
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[4]);
                        }
                        break;
                    case BossModel.MsgTradeType.StatisticsTradeBSymbol:
                        RequestBuilder.Append("api/statisticstrade/search/getSymbolbybusinessid?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        RequestBuilder.AppendFormat("&{0}={1}", "date", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Type", param[1]);
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[4]);
                        }
                        break;
                    case BossModel.MsgTradeType.ClosePosition:
                        // The position id from param[0] goes into the path, and the token travels
                        // in the POST body instead of the query string.
                        RequestBuilder.AppendFormat("api/tradeposition/{0}/close?", param[0]);
                        ReqPostBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);
                        reqType = ReqType.Post;
                        break;
                    case BossModel.MsgTradeType.StatisticsRoleB:
                        RequestBuilder.AppendFormat("api/statisticstrade/search/getbyRoleId?");
                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        RequestBuilder.AppendFormat("&{0}={1}", "Date", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Days", param[1]);
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Type", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Role", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Roleid", param[4]);
                        }
                        if (param.Length > 5)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Symbol", param[5]);
                        }
                        if (param.Length > 6)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[6]);
                        }
                        if (param.Length > 7)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[7]);
                        }
                        break;
                    case BossModel.MsgTradeType.StatisticsDateB:
                        RequestBuilder.AppendFormat("api/statisticstrade/search/groupbydate?");

                        RequestBuilder.AppendFormat("{0}={1}", "token", vTradeLogin.token);

                        RequestBuilder.AppendFormat("&{0}={1}", "Date", param[0]);
                        RequestBuilder.AppendFormat("&{0}={1}", "Days", param[1]);
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Type", param[2]);
                        }
                        if (param.Length > 3)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Role", param[3]);
                        }
                        if (param.Length > 4)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Roleid", param[4]);
                        }
                        if (param.Length > 5)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "Symbol", param[5]);
                        }
                        break;
                }
                // Paging for these two types is added here rather than in the switch; param is an
                // empty array when no extra arguments are passed. For TradePositionC with (2, 50)
                // the query ends with &page=0&size=1000&page=2&size=50.
                if (tradeType == BossModel.MsgTradeType.AccountDealer || tradeType == BossModel.MsgTradeType.TradePositionC)
                {
                    if (param != null)
                    {
                        if (param.Length > 0)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "page", param[0]);
                        }
                        if (param.Length > 1)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "size", param[1]);
                        }
                        if (param.Length > 2)
                        {
                            RequestBuilder.AppendFormat("&{0}={1}", "sort", param[2]);
                        }
                    }
                }
                // A failure in either sender is logged and comes back as an empty JObject instead
                // of an exception.
                JObject jobj = reqType == ReqType.Get ? GetBossData() : PostBossData();//请求响应数据
                // An empty object covers a failed request, an empty body and a literal {} reply
                // alike, and all three give null.
                if (!jobj.HasValues)
                    return obj;

                // Result shapes: typed models for some types, the raw JObject for others, and the
                // JSON text for history and per-dealer or per-symbol statistics.
                switch (tradeType)
                {
                    case BossModel.MsgTradeType.AccountBusiness:
                        obj = jobj.ToObject<BossModel.AccountBusiness>();
                        break;

                    case BossModel.MsgTradeType.AccountDealer:
                        obj = jobj;
                        break;

                    case BossModel.MsgTradeType.RealentrustB:
                        obj = jobj;
                        break;

                    case BossModel.MsgTradeType.TradePositionB:
                        // A reply without a content property yields an empty list rather than
                        // null.
                        obj = jobj["content"] == null ? new List<BossModel.TradePositionB>() : jobj["content"].ToObject<List<BossModel.TradePositionB>>();
                        break;

                    case BossModel.MsgTradeType.TradePositionC:
                        obj = jobj["content"] == null ? new List<BossModel.TradePositionC>() : jobj["content"].ToObject<List<BossModel.TradePositionC>>();
                        break;

                    case BossModel.MsgTradeType.RealdeliverB:
                        obj = jobj;
                        break;

                    case BossModel.MsgTradeType.HistoryDeliverC:
                    case BossModel.MsgTradeType.HistoryDeliverByDealeridC:
                        // Both history types return the JSON text, so callers get a string, not a
                        // JObject.
                        obj = jobj.ToString();
                        break;

                    case BossModel.MsgTradeType.StatisticsTradeB:
                        obj = jobj.ToObject<BossModel.StatisticsTradeB>();
                        break;

                    case BossModel.MsgTradeType.StatisticsTradeC:
                        obj = jobj.ToObject<BossModel.StatisticsTradeC>();
                        break;

                    case BossModel.MsgTradeType.StatisticsTradeD:
                        obj = jobj["content"] == null ? new List<BossModel.StatisticsTradeD>() : jobj["content"].ToObject<List<BossModel.StatisticsTradeD>>();
                        break;

                    case BossModel.MsgTradeType.StatisticsTradeBDealer:
                    case BossModel.MsgTradeType.StatisticsTradeBSymbol:
                        obj = jobj.ToString();
                        break;

                    case BossModel.MsgTradeType.ClosePosition:
                        obj = jobj;
                        break;

                    case BossModel.MsgTradeType.StatisticsRoleB:
                        obj = jobj["content"] == null ? new List<BossModel.StatisticsRoleB>() : jobj["content"].ToObject<List<BossModel.StatisticsRoleB>>(); ;
                        break;

                    case BossModel.MsgTradeType.StatisticsDateB:
                        obj = jobj.ToObject<BossModel.StatisticsDateB>();
                        break;
                }
                return obj;
            }
        }

        /// <summary>
        /// Sends the URL in RequestBuilder as a GET with default credentials and parses the UTF-8
        /// body as a JSON object; RequestBuilder must already hold the URL built by GetMsg.
        /// </summary>
        public JObject GetBossData()
        {
            JObject jpk = new JObject();
            try
            {
                HttpWebRequest hwr = (HttpWebRequest)WebRequest.Create(RequestBuilder.ToString());
                hwr.Method = "GET";
                hwr.ContentType = "application/x-www-form-urlencoded";
                hwr.Credentials = CredentialCache.DefaultCredentials;
                // GetResponse throws WebException for error statuses, so a 401 lands in the catch
                // below with the status code in its message.
                HttpWebResponse wr = (HttpWebResponse)hwr.GetResponse();

                StreamReader readStream = new StreamReader(wr.GetResponseStream(), Encoding.UTF8);

                string responseText = readStream.ReadToEnd();
                // An empty body leaves jpk as an empty JObject; a body that is not a JSON object
                // makes Parse throw, and the catch handles it.
                if (!string.IsNullOrEmpty(responseText))
                {
                    jpk = JObject.Parse(responseText);
                }
                readStream.Close();
            }
            catch (Exception e)
            {
                Logger.Singleton.Error(e.Message);
                // The match is on message text: any message containing 401 clears LoginToken, then
                // vTradeLogin.token is read and its value discarded.
                if (e.Message.Contains("401"))
                {
                    vTradeLogin.LoginToken = null;
                    var msg = vTradeLogin.token;
                }
                // Connection-level failures wrapped in a SocketException get the same token reset
                // as a 401.
                if (e.InnerException is SocketException)
                {
                    vTradeLogin.LoginToken = null;
                    var msg = vTradeLogin.token;
                }
            }
            return jpk;
        }

        /// <summary>
        /// POST counterpart of GetBossData: sends ReqPostBuilder as the body to the URL in
        /// RequestBuilder through HttpHelper.HttpPost, with the same empty-result and token-reset
        /// rules.
        /// </summary>
        public JObject PostBossData()
        {
            JObject jpk = new JObject();
            try
            {
                string result = HttpHelper.HttpPost(RequestBuilder.ToString(), ReqPostBuilder.ToString());
                if (!string.IsNullOrEmpty(result))
                {
                    jpk = JObject.Parse(result);
                }

                return jpk;
            }
            catch (Exception e)
            {
                Logger.Singleton.Error(e.Message);
                if (e.Message.Contains("401"))
                {
                    vTradeLogin.LoginToken = null;
                    var msg = vTradeLogin.token;
                }
                if (e.InnerException is SocketException)
                {
                    vTradeLogin.LoginToken = null;
                    var msg = vTradeLogin.token;
                }
            }
            return jpk;
        }

        public delegate void OnKickedOff(Exception e);
    }
}
