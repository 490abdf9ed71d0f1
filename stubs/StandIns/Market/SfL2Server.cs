// Stand-in for H17, the SF level-2 market server (021 SfMarketClient / SfMarketServerIo; VTrade_SfMarket_IPAddress/
// _Port): 4-byte little-endian length + UTF-8 JSON requests {requestId, requestType, channel, token, payload}:
// 0 heartbeat, 1 login (token.userName must be an account of the stand-ins), 2/3 subscribe/unsubscribe
// (payload.subStocks), 4 pull (payload = code) answered with 20 levels in JSON (prices x1000). Subscribed codes get
// a binary book push every second: u16 1 | i32 requestId | u16 1 (L2) | u32 code | u16 side (0 bid, 1 ask) |
// 20 x {i32 price x1000, u32 quantity, i32 orders}, little-endian. A heartbeat frame goes out every two seconds.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIns.Market
{
    internal static class SfL2Server
    {
        private const string Name = "H17 SF L2";
        private const int Depth = 20;
        /// <summary>per session: subscribed code -> the subscribe's request id</summary>
        private static readonly ConcurrentDictionary<Session, ConcurrentDictionary<string, int>> subscriptions = new ConcurrentDictionary<Session, ConcurrentDictionary<string, int>>();
        private static TcpHost host;
        private static Timer pushTimer, heartbeatTimer;

        public static void Start(int port)
        {
            host = TcpHost.Start(Name, port, Framing.LengthPrefixed, OnMessage, s => subscriptions.TryRemove(s, out _));
            pushTimer = new Timer(_ => PushBooks(), null, 1000, 1000);
            heartbeatTimer = new Timer(_ => host.Sessions.ForEach(s => s.Send(new { RequestType = 0, ResponseCode = 0, ResponseType = 0 })), null, 2000, 2000);
        }

        private static void OnMessage(Session session, byte[] body)
        {
            var request = JObject.Parse(Encoding.UTF8.GetString(body));
            int type = (int?)request.Get("requestType") ?? -1;
            string requestId = request.Str("requestId");
            switch (type)
            {
                case 0:
                    session.Send(new { RequestType = 0, ResponseCode = 0, ResponseType = 0 });
                    return;
                case 1:
                    string user = (request.Get("token") as JObject)?.Str("userName");
                    bool known = Store.Find(user) != null;
                    session.Account = known ? user : null;
                    session.Token = known ? Guid.NewGuid().ToString("N") : null;
                    session.Send(new { RequestType = 1, ResponseCode = known ? 0 : -2, ResponseType = 0, RequestId = requestId, Resoult = known, Token = session.Token ?? "", ResponseMsg = known ? "登录成功" : "账号不存在" });
                    Log.Info(Name, $"login {user}: {known}");
                    return;
            }
            if (session.Token == null || request.Str("token") != session.Token)
            {
                session.Send(new { RequestType = type, ResponseCode = -1, ResponseType = 0, RequestId = requestId, ResponseMsg = "token认证失败,未登录" });
                return;
            }
            switch (type)
            {
                case 2:
                case 3:
                    var subscribed = subscriptions.GetOrAdd(session, _ => new ConcurrentDictionary<string, int>());
                    var codes = (request.Get("payload") as JObject)?.Get("subStocks")?.Select(c => (string)c).ToList() ?? new System.Collections.Generic.List<string>();
                    foreach (var code in codes)
                    {
                        if (type == 3)
                        {
                            subscribed.TryRemove(code, out _);
                        }
                        else
                        {
                            int.TryParse(requestId, out int id);
                            subscribed[code] = id;
                        }
                    }
                    Log.Info(Name, $"{(type == 2 ? "subscribe" : "unsubscribe")} {string.Join(",", codes)}");
                    session.Send(new { RequestType = type, ResponseCode = 0, ResponseType = 0, RequestId = requestId });
                    return;
                case 4:
                    string symbol = request.Get("payload")?.ToString();
                    var instrument = MarketData.Find(symbol);
                    if (instrument == null || instrument.IsFuture)
                    {
                        session.Send(new { RequestType = 4, ResponseCode = -1, ResponseType = 0, RequestId = requestId, ResponseMsg = "代码不存在:" + symbol });
                        return;
                    }
                    var (bids, asks) = MarketData.Book(instrument, Depth);
                    object Books(System.Collections.Generic.List<Level> levels) => levels.Select(l => new { price = (long)Math.Round(l.Price * 1000), quantity = l.Qty, orderCount = l.Orders }).ToArray();
                    session.Send(new { RequestType = 4, ResponseCode = 0, ResponseType = 0, RequestId = requestId, Payload = new { stockCode = instrument.Code.Substring(0, 5), buyOrderBooks = Books(bids), sellOrderBooks = Books(asks) } });
                    return;
                default:
                    session.Send(new { RequestType = type, ResponseCode = -2, ResponseType = 0, RequestId = requestId, ResponseMsg = "不支持的请求类型" });
                    return;
            }
        }

        private static void PushBooks()
        {
            foreach (var pair in subscriptions)
            {
                foreach (var sub in pair.Value)
                {
                    var instrument = MarketData.Find(sub.Key);
                    if (instrument == null || instrument.IsFuture)
                    {
                        continue;
                    }
                    var (bids, asks) = MarketData.Book(instrument, Depth);
                    pair.Key.SendBytes(Frame(sub.Value, instrument, 0, bids));
                    pair.Key.SendBytes(Frame(sub.Value, instrument, 1, asks));
                }
            }
        }

        private static byte[] Frame(int requestId, Instrument instrument, ushort side, System.Collections.Generic.List<Level> levels)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write((ushort)1);
                w.Write(requestId);
                w.Write((ushort)1);
                w.Write(uint.Parse(instrument.Code.Substring(0, 5)));
                w.Write(side);
                foreach (var l in levels)
                {
                    w.Write((int)Math.Round(l.Price * 1000));
                    w.Write((uint)l.Qty);
                    w.Write(l.Orders);
                }
                w.Flush();
                return ms.ToArray();
            }
        }
    }
}
