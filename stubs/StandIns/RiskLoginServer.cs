// Stands in for H11, the risk login (020 RiskLogin): HTTP POST JSON {"TradeType":<channelCodePro>,"UserId","Password":<md5
// hex>,"Channel":0|1,"ReadOnly"} to {VTrade_HsRiskMgt_LoginIPAddress}; answers {"success":true,"model":{"token"}} or
// {"success":false,"message"}. The token opens the HS risk server (H12).
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class RiskLoginServer
    {
        public static void Start(int port)
        {
            HttpHost.Start("H11 risk login", port, Handle);
        }

        private static HttpReply Handle(HttpListenerRequest request, byte[] body)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/risk/auth/dologin")
            {
                return null;
            }
            JObject login = JObject.Parse(Encoding.UTF8.GetString(body));
            Account account = Store.Find(login.Str("UserId"));
            string message = account == null || login.Str("Password") != Store.Md5(account.tradePassword) ? "用户名或密码错误"
                : !Store.Channels.Any(c => (string)c["channelCodePro"] == login.Str("TradeType")) ? "渠道不存在"
                : account.risk == null ? "账号未配置风控"
                : null;
            if (message != null)
            {
                return HttpReply.Json(new { success = false, message });
            }
            return HttpReply.Json(new { success = true, message = "登录成功", model = new { token = Store.Issue("risk", account.account), account = account.account } });
        }
    }
}
