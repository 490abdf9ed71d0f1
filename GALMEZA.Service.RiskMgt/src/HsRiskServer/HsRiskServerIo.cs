/*
 * Bridges the risk-control backend and the rest of the service over the injected IHsRiskClient.
 * Outgoing requests are anonymous objects carrying a numeric RequestType, and replies arrive
 * through the client's responseEvent as raw UTF-8 JSON bytes. HandleResponse parses each reply
 * under a lock, switches on ResponseType and re-raises the decoded payload through one of five
 * public events, passing the payload as the event sender with null arguments. A timer started in
 * the constructor sends a heartbeat every five seconds once a login password exists. A failed
 * reply that reports an invalid token or expired login makes RiskLogin log in again.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.RiskMgt.ServerImp;
using GALMEZA.Service.TradeModel.Hs.Risk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.RiskMgt.HsRiskServer
{
    public class HsRiskServerIo : IHsRiskServerIo
    {
        /// <summary>
        /// Each event passes its payload as the sender with null EventArgs, so handlers must cast
        /// sender: RiskStatus for this event and for riskClosePositionEvert, HsRiskInfo for
        /// riskInfoEvert, List&lt;HsRiskParam&gt; for riskSetEvert, and string.Empty for
        /// riskLogined.
        /// </summary>
        public event EventHandler riskStatusEvert;
        public event EventHandler riskClosePositionEvert;
        public event EventHandler riskInfoEvert;
        public event EventHandler riskSetEvert;
        public event EventHandler riskLogined;
        /// <summary>
        /// Accepts an optional minus sign, digits, any number of dots and up to eight trailing
        /// digits; GetPercent converts only strings this pattern matches.
        /// </summary>
        private Regex regex = new Regex("^(-?[0-9]*[.]*[0-9]{0,8})$");
        private readonly IHsRiskClient hsRiskClient;
        /// <summary>
        /// 定时器 发送心跳
        /// </summary>
        Timer timer;

        /// <summary>
        /// Serializes HandleResponse so replies are decoded and their events raised one at a time,
        /// even if the client raises responseEvent from several threads.
        /// </summary>
        private object lockHandleResponse = new object();
        public HsRiskServerIo(IHsRiskClient hsRiskClient)
        {
           
            this.hsRiskClient = hsRiskClient;
            // Subscribed before the timer starts, so the reply to the first heartbeat already has
            // a handler.
            hsRiskClient.responseEvent += HandleResponse;
            // The first tick comes after 1000 ms, then one every 5000 ms, and each tick calls
            // SendHeartBeat.
            timer = new Timer(TimerFunc, null, 1000, 5000);  //创建定时器
            GetHostIPAddress();
        }

        /// <summary>
        /// Asks each lookup URL in turn and extracts the first dotted IPv4 address from the body.
        /// It returns after the first URL that answers, even if nothing matched, giving an empty
        /// string in that case. Only a thrown exception moves on to the next URL, and if every URL
        /// throws the result is an empty string.
        /// </summary>
        private static string GetPublicIp()
        {
            List<string> ips = new List<string>();
            ips.Add("http://ip.qq.com/");
            ips.Add("http://pv.sohu.com/cityjson?ie=utf-8");
            ips.Add("http://ip.taobao.com/service/getIpInfo2.php?ip=myip");
            string returnStr = "";
            foreach (string url in ips)
            {
                try
                {
                    WebRequest wr = WebRequest.Create(url);
                    wr.Timeout = 20000;   //设置20秒超时，如果20秒内，源抓取不到就抛出错误。
                    WebResponse response = wr.GetResponse();
                    System.IO.Stream responseStream = response.GetResponseStream();
                    if (responseStream != null)
                    {
                        System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream, Encoding.UTF8);
                        string result = streamReader.ReadToEnd();
                        // Matches four dot-separated decimal octets, with the alternations keeping
                        // each octet at or below 255.
                        Regex regex = new Regex(@"((25[0-5]|2[0-4]\d|1\d\d|[1-9]\d|\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]\d|[1-9])");
                        // Groups[0] is the whole match; when nothing matches its Value is an empty
                        // string, not null.
                        returnStr = regex.Match(result).Groups[0].Value;
                        responseStream.Close();
                        streamReader.Close();
                        response.Dispose();
                    }
                    return returnStr;
                }
                catch (Exception ex)
                {
                    // A failure is only printed, and the loop continues with the next URL.
                    Console.WriteLine("当前探测URL:" + url + ",错误描述：" + ex.ToString());
                }
            }
            return returnStr;
        }

        private List<string> GetHostIPAddress()
        {
            List<string> ipAddress = new List<string>();
            // Keeps only the IPv4 addresses resolved for the local host name; IPv6 entries are
            // skipped.
            foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddress.Add(ip.ToString());
                }
            }
            return ipAddress;
        }

        /// <summary>
        /// 定时器调用发送心跳
        /// </summary>
        /// <param name="obj"></param>
        private void TimerFunc(Object obj)
        {
            SendHeartBeat();
        }

        /// <summary>
        /// 发送心跳
        /// </summary>
        private async void SendHeartBeat()
        {
            // Heartbeats go out only once RiskLogin holds a password, so ticks before login send
            // nothing.
            if (!string.IsNullOrEmpty(RiskLogin.Instance.Password))
            {
                var hsReiskRequest = new { RequestType = (int)EnSendRiskRequestType.Heartbeat };
                await hsRiskClient.SendDataToTcp(hsReiskRequest);
            }
        }

        /// <summary>
        ///   获取风控状态
        /// </summary>
        public async Task GetRiskStatus()
        {
            var hsReiskRequest = new { RequestType = (int)EnSendRiskRequestType.GetRiskStatus };
        }

        /// <summary>
        ///   获取风控信息
        /// </summary>
        public async Task GetRiskInfo()
        {
            // The token and client IP identify the session. The data comes back later through
            // HandleResponse as a GetRiskInfo reply, not as this task's result.
            var hsReiskRequest = new { RequestType = (int)EnSendRiskRequestType.GetRiskInfo, Token = RiskLogin.token, ClientIp = hsRiskClient.clientIp };
            await hsRiskClient.SendDataToTcp(hsReiskRequest);
        }

        /// <summary>
        ///   获取风控设置
        /// </summary>
        public async Task GetRiskSet()
        {
            // The settings arrive later through HandleResponse, where GetHsRiskParams converts
            // them before riskSetEvert fires.
            var hsReiskRequest = new { RequestType = (int)EnSendRiskRequestType.GetRiskSet, Token = RiskLogin.token, ClientIp = hsRiskClient.clientIp };
            await hsRiskClient.SendDataToTcp(hsReiskRequest);
        }

        /// <summary>
        ///   处理返回的结果
        /// </summary>
        private async void HandleResponse(object sender, EventArgs e)
        {
            lock (this.lockHandleResponse)
            {
                try
                {
                    // The client delivers the raw reply bytes as the event sender, not inside
                    // EventArgs.
                    byte[] response = sender as byte[];
                    // Replies of two bytes or fewer are ignored, as are texts without a
                    // RequestType field.
                    if (response.Length > 2)
                    {
                        string resStr = Encoding.UTF8.GetString(response);
                        if (!resStr.Contains("RequestType"))
                        {
                            return;
                        }
                        JObject jb;
                        jb = JObject.Parse(resStr.ToString());
                        // All three fields must be present and hold integers. A missing field or a
                        // non-numeric value throws, and the catch below logs it.
                        int requestType = int.Parse(jb["RequestType"].ToString());
                        int responseCode = int.Parse((jb["ResponseCode"]).ToString());
                        int responseType = int.Parse(jb["ResponseType"].ToString());
                        // A ResponseCode of zero marks success, and any other code goes to the
                        // error branch.
                        if (responseCode == 0)
                        {
                            switch (responseType)
                            {
                                case 0:
                                    //心跳
                                    break;
                                case (int)EnResponseRiskType.Login:
                                    // The client is marked initialized before listeners are
                                    // notified, so riskLogined handlers already see it set.
                                    hsRiskClient.isInited = true;
                                    if (riskLogined != null)
                                    {
                                        riskLogined(string.Empty, null);
                                    }
                                    Logger.Singleton.Warn("风控初始化成功" + jb.ToString());
                                    break;
                                case (int)EnResponseRiskType.GetRiskStatus:
                                   
                                    // The status and its type come as sibling fields in Payload,
                                    // and the type is copied into the status so listeners receive
                                    // one object.
                                    RiskStatus hsRiskStatus = jb["Payload"]["riskStatus"].ToObject<RiskStatus>();
                                    int riskType = int.Parse(jb["Payload"]["riskType"].ToString());
                                    hsRiskStatus.hsRiskType = (HsRiskType)riskType;
                                    if (riskStatusEvert != null)
                                    {
                                        riskStatusEvert(hsRiskStatus, null);
                                    }
                                    Logger.Singleton.Warn("风控状态变更推送" + jb.ToString());
                                    break;
                                case (int)EnResponseRiskType.GetRiskInfo:
                                    HsRiskInfo hsRiskInfo = jb["Payload"].ToObject<HsRiskInfo>();
                                    // HsRiskInfo carries the type beside a nested status. Copying
                                    // it in lets riskInfoEvert handlers read the type from
                                    // riskStatus; a null nested status throws and is logged.
                                    hsRiskInfo.riskStatus.hsRiskType = hsRiskInfo.riskType;
                                    if (riskInfoEvert != null)
                                    {
                                        riskInfoEvert(hsRiskInfo, null);
                                    }

                                    Logger.Singleton.Warn("收到风控信息" + jb.ToString());
                                    break;
                                case (int)EnResponseRiskType.GetRiskSet:
                                    HsRiskSet hsRiskSet = jb["Payload"].ToObject<HsRiskSet>();
                                    List<HsRiskParam> hsRiskParams = GetHsRiskParams(hsRiskSet);
                                    // An empty list, from a null payload or a failure on the first
                                    // entry, raises no event.
                                    if (hsRiskParams.Count > 0 && riskSetEvert != null)
                                    {
                                        riskSetEvert(hsRiskParams, null);
                                    }
                                    Logger.Singleton.Warn("收到风控设置消息" + jb.ToString());
                                    break;
                                case (int)EnResponseRiskType.Push:
                                    ClosePositionInfo closePositionInfo = jb["Payload"].ToObject<ClosePositionInfo>();
                                    // A close-position push yields a new RiskStatus with only the
                                    // risk type set.
                                    RiskStatus riskStatus = new RiskStatus();
                                    riskStatus.hsRiskType = closePositionInfo.riskType;
                                    if (riskClosePositionEvert != null)
                                    {
                                        riskClosePositionEvert(riskStatus, null);
                                    }

                                    Logger.Singleton.Warn("平仓操作消息推送" + jb.ToString());
                                    break;
                                case (int)EnResponseRiskType.CancelBrokerOrderFailure:
                                    Logger.Singleton.Warn("撤销订单失败结果" + jb.ToString());
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            //登录已失效 重新登录
                            if (resStr.Contains("token认证失败") || resStr.Contains("登录已失效"))
                            {
                                //重新登录
                                Task.Delay(1000);
                                // Re-login is attempted only when the error text contains one of
                                // the two markers above; all other error replies are just logged.
                                RiskLogin.Instance.Login();
                            }
                            Logger.Singleton.Warn("风控错误消息" + jb.ToString());
                        }

                    }
                    return;
                }
                catch (Exception ex)
                {
                    // An exception ends the handling of this reply only; the subscription stays in
                    // place for the next reply.
                    Logger.Singleton.Error(string.Format("风控处理回报异常{0}", ex));
                }
            }
        }

        /// <summary>
        /// 转换前端的所需要的参数
        /// </summary>
        /// <param name="riskSet"></param>
        /// <returns></returns>
        private List<HsRiskParam> GetHsRiskParams(HsRiskSet riskSet)
        {
            // Entries are added in a fixed order: today amount, week amount, top-down, then single
            // position. If one of them throws, the catch keeps the entries already added and
            // returns a shorter list.
            List<HsRiskParam> hsRiskParams = new List<HsRiskParam>();
            if (riskSet != null)
            {
                try
                {
                    HsRiskParam param = GetHsRiskParam(HsRiskParamType.todayAmountModel, riskSet.todayAmountModel);

                    hsRiskParams.Add(param);

                    param = GetHsRiskParam(HsRiskParamType.weekAmountModel, riskSet.weekAmountModel);
                    hsRiskParams.Add(param);

                    param = GetHsRiskParam(HsRiskParamType.topDownModel, riskSet.topDownModel);
                    hsRiskParams.Add(param);

                    //单仓模型的返回比较特殊，比较单一，没有warnline，设置于风控设置保持一致
                    HsRiskParamType singPositionType = HsRiskParamType.singlePositionLimit;
                    param = new HsRiskParam();
                    param.riskType = singPositionType;
                    param.riskTypeId = (int)singPositionType;
                    param.riskTypeDesc = singPositionType.GetDescription();
                    // Only this entry's value goes through GetPercent; the other three keep the
                    // backend strings as sent.
                    param.liquidationLine = GetPercent(riskSet.singlePositionLimit);
                    hsRiskParams.Add(param);
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Warn(string.Format("转换后端风控参数设置异常:{0}", ex));
                }
            }
            return hsRiskParams;
        }

        /// <summary>
        /// Turns a fractional string into a percentage rounded to two places. For example, "0.05"
        /// gives 100 × 0.05 = 5.00, formatted as "5.00%", and "0.123456" gives 12.3456, rounded to
        /// "12.35%". Strings the regex rejects are returned unchanged.
        /// </summary>
        private string GetPercent(string liquidationLine)
        {
            if (regex.IsMatch(liquidationLine))
            {
                return string.Format("{0}%", Math.Round(100 * decimal.Parse(liquidationLine), 2));
            }
            return liquidationLine;
        }

        /// <summary>
        /// Copies the liquidation and warning values verbatim. A null hsRiskSetValue throws
        /// NullReferenceException, which GetHsRiskParams catches.
        /// </summary>
        private HsRiskParam GetHsRiskParam(HsRiskParamType riskType, HsRiskSetValue hsRiskSetValue)
        {
            return new HsRiskParam
            {
                riskType = riskType,
                riskTypeId = (int)riskType,
                riskTypeDesc = riskType.GetDescription(),
                liquidationLine = hsRiskSetValue.liquidationValue,
                warnLine = hsRiskSetValue.warnLineValue
            };
        }
    }
}
