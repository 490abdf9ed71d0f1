// Stands in for H15, the login manager (018 ProLoginManageClient/ProLoginManageServerIo): TCP, 4-byte little-endian length
// + UTF-8 JSON. Login {"BrokerId","RequestType":1,"Data":{"AccountId","Password","Env","Time","Param":LoginMonit}} after
// the passport login; heartbeat {"RequestType":-1}. Replies {RequestType, ResponseCode, ResponseType, Resoult, Token};
// one session per account: a second login pushes {RequestType:0, ResponseType:104} to the first.
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class LoginManageServer
    {
        private static TcpHost host;

        public static void Start(int port)
        {
            host = TcpHost.Start("H15 login manage", port, Framing.LengthPrefixed, OnMessage);
        }

        private static JObject Reply(int type, int responseType, bool result, string token = null, string msg = "")
        {
            return new JObject
            {
                ["RequestType"] = type,
                ["ResponseCode"] = 0,
                ["ResponseType"] = responseType,
                ["Resoult"] = result,
                ["Token"] = token,
                ["ResponseMsg"] = msg
            };
        }

        private static void OnMessage(Session session, byte[] body)
        {
            JObject request = JObject.Parse(Encoding.UTF8.GetString(body));
            int type = request.Get("RequestType")?.Value<int>() ?? 0;
            if (type != 1)
            {
                session.Send(Reply(0, 0, session.Account != null));
                return;
            }
            JObject data = request.Get("Data") as JObject ?? new JObject();
            Account account = Store.Find(data.Str("AccountId"));
            if (account == null)
            {
                session.Send(Reply(1, 1, false, msg: "账号不存在"));
                return;
            }
            foreach (Session other in host.Sessions.Where(s => s != session && s.Account == account.account))
            {
                other.Send(Reply(0, 104, false, msg: "账号在其他地方登录"));
                other.Account = null;
            }
            session.Account = account.account;
            session.Token = Store.Issue("loginmanage", account.account);
            session.Send(Reply(1, 1, true, session.Token, "登录成功"));
        }
    }
}
