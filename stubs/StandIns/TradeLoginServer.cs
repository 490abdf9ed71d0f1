// Stands in for H9, the VTrade OMS login (025 VTradeLogin): HTTP POST {VTrade_Trade_LoginIPAddress[_Sim]} (…/api/login live,
// …/sim-api/login simulation) with the form account=..&password=<md5 hex>&role=..&platform=0|1&clientType=<channelCodePro>
// &encryptFlag=true. Checks the trade password and channel and answers {"token":".."} ("" with msg on failure); the token
// opens the stock trade gateway (H10), and the user-info server (H16).
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace StandIns
{
    public static class TradeLoginServer
    {
        public static void Start(int port)
        {
            HttpHost.Start("H9 trade login", port, Handle);
        }

        private static HttpReply Handle(HttpListenerRequest request, byte[] body)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod != "POST" || (path != "/api/login" && path != "/sim-api/login"))
            {
                return null;
            }
            Dictionary<string, string> form = HttpHost.Form(body);
            form.TryGetValue("account", out string name);
            form.TryGetValue("password", out string password);
            form.TryGetValue("platform", out string platform);
            form.TryGetValue("clientType", out string clientType);
            Account account = Store.Find(name);
            string msg = account == null || password != Store.Md5(account.tradePassword) ? "账号或密码错误"
                : platform != (path == "/sim-api/login" ? "1" : "0") ? "交易平台与登录地址不符"
                : !Store.Channels.Any(c => (string)c["channelCodePro"] == clientType) ? "渠道不存在"
                : null;
            if (msg != null)
            {
                return HttpReply.Json(new { token = string.Empty, msg });
            }
            return HttpReply.Json(new { token = Store.Issue("trade", account.account), msg = "登录成功" });
        }
    }
}
