// Stand-in for H1, the market node directory (Renvavan_Update_URL; 017 MarketConfigServer.RefrashConnectNodeList):
// a POST with buzz={"siteCode":..} is answered with the site's endpoints, whose servers pc-platform-socket,
// pro-pc-hq-socket and pro-pc-hq-push-socket are the stand-ins H5, H3 and H4 on this machine. Endpoint 1 serves the
// HK trade source (endpointId < 20), endpoint 21 the CN one (>= 20).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIns.Market
{
    internal static class NodeDirectory
    {
        public static void Start(int port, int platformPort, int requestPort, int pushPort)
        {
            HttpHost.Start("H1 market nodes", port, (request, body) =>
            {
                var form = HttpHost.Form(body);
                string siteCode = form.TryGetValue("buzz", out string buzz) ? (string)JObject.Parse(buzz)["siteCode"] ?? "hk" : "hk";
                object Server(string code, int serverPort) => new { serverCode = code, urls = new[] { new { host = "127.0.0.1", port = serverPort.ToString(), url = "127.0.0.1:" + serverPort, ip = "127.0.0.1", domain = "localhost" } } };
                object Endpoint(int id, string code, string name) => new
                {
                    endpointId = id, siteId = 1, endpointName = name, endpointCode = code, priority = id, remark = "stand-in", delayTime = 0,
                    serverList = new[] { Server("pc-platform-socket", platformPort), Server("pro-pc-hq-socket", requestPort), Server("pro-pc-hq-push-socket", pushPort) }
                };
                return HttpReply.Json(new
                {
                    data = new { hqConfig = new { areaCode = siteCode, siteCode, siteName = "本机行情站点", clientEndpointList = new[] { Endpoint(1, "HK-LOCAL", "本机节点"), Endpoint(21, "HS-LOCAL", "本机节点(恒生)") } } },
                    ro = new { respCode = "0", respMsg = "成功", sid = "", respTime = MarketData.UnixMs(MarketData.Now), result = new Dictionary<string, object>(), ok = true }
                });
            });
        }
    }
}
