// Stands in for H14, the OMS middle office (019 ProOmsMiddleClient/ProOmsMiddleServerIo): TCP, 4-byte little-endian length
// + UTF-8 JSON of the client's tuples. Login {"Item1":"1","Item2":1,"Item3":{account, password, channel, time, LoginMonit}};
// heartbeat {"Item1":-1}; requests {"Item1":id,"Item2":type,"Item3":channel,"Item4":token,"Item5":payload,"Item6":config}:
// 3 own positions, 5 own cancellable orders, 21 annual bill, 41 API order record, 42 price units, 81 quant signals,
// 101 client monitor info. Replies {RequestType, ResponseCode, ResponseType, Payload}; pushes under RequestType 0:
// 3 manager (boss) positions, 5 manager open orders, 80 A/H strategy signal, 104 logged in elsewhere, 201 upload the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class OmsMiddleServer
    {
        private static readonly List<JObject> signals = new List<JObject>();
        private static readonly Dictionary<string, string> bossSent = new Dictionary<string, string>();
        private static readonly Dictionary<string, JToken> reported = new Dictionary<string, JToken>();
        private static readonly List<JToken> apiOrders = new List<JToken>();
        private static TcpHost host;
        private static Timer timer;

        public static void Start(int port)
        {
            host = TcpHost.Start("H14 OMS middle", port, Framing.LengthPrefixed, OnMessage, s => Forget(s));
            timer = new Timer(_ => Tick(), null, 5000, 5000);
        }

        private static JObject Reply(int type, int code, object payload, int responseType = -1, string msg = "")
        {
            return new JObject
            {
                ["RequestType"] = type,
                ["ResponseCode"] = code,
                ["ResponseType"] = responseType < 0 ? type : responseType,
                ["Payload"] = payload == null ? null : JToken.FromObject(payload),
                ["ResponseMsg"] = msg
            };
        }

        private static void OnMessage(Session session, byte[] body)
        {
            JObject request = JObject.Parse(Encoding.UTF8.GetString(body));
            int first = request["Item1"]?.Value<int>() ?? 0;
            if (first == -1)
            {
                session.Send(Reply(0, 0, null));
                return;
            }
            int type = request["Item2"]?.Value<int>() ?? -1;
            lock (Store.Sync)
            {
                if (type == 1 && request["Item3"] is JObject login)
                {
                    Login(session, login);
                    return;
                }
                Account account = Store.ByToken("oms", (string)request["Item4"]);
                if (account == null || account.account != session.Account)
                {
                    session.Send(Reply(type, 401, null, msg: session.Account == null ? "未登录" : "token认证失败"));
                    return;
                }
                JToken payload = request["Item5"];
                switch (type)
                {
                    case 3:
                    case 5:
                    case 101:
                        reported[$"{account.account}/{type}"] = payload;
                        session.Send(Reply(type, 0, payload));
                        break;
                    case 21:
                        session.Send(Reply(type, 0, AnnualBill(account)));
                        break;
                    case 41:
                        apiOrders.Add(new JObject { ["account"] = account.account, ["time"] = Store.Now, ["order"] = payload });
                        session.Send(Reply(type, 0, apiOrders.Count(o => (string)o["account"] == account.account)));
                        break;
                    case 42:
                        session.Send(Reply(type, 0, Store.Trade["priceUnits"]));
                        break;
                    case 81:
                        session.Send(Reply(type, 0, signals, 81));
                        break;
                    default:
                        session.Send(Reply(type, 1, null, msg: "不支持的请求类型"));
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the account and channel, pushes out an older session of the same account and answers with the
        /// token, the annual-bill flag and the account's middle-office settings, then sends the manager's data.
        /// </summary>
        private static void Login(Session session, JObject login)
        {
            Account account = Store.Find((string)login["Item1"]);
            string channel = (string)login["Item3"];
            if (account == null || !Store.Channels.Any(c => (string)c["channelName"] == channel))
            {
                JObject refused = Reply(1, 0, null);
                refused["Resoult"] = false;
                refused["Token"] = string.Empty;
                refused["HaveAnnualBill"] = false;
                session.Send(refused);
                return;
            }
            foreach (Session other in host.Sessions.Where(s => s != session && s.Account == account.account))
            {
                other.Send(Reply(0, 0, "账号在其他地方登录", 104));
                Forget(other);
            }
            session.Account = account.account;
            session.Token = Store.Issue("oms", account.account);
            JObject reply = Reply(1, 0, null);
            reply["Resoult"] = true;
            reply["Token"] = session.Token;
            reply["HaveAnnualBill"] = account.history.Any(h => h.daysAgo <= 365);
            reply["ClientDelaySeconds"] = account.oms?.recordDelaySecondMin ?? 0;
            reply["recordDelaySecondMin"] = account.oms?.recordDelaySecondMin ?? 0;
            reply["OmsMiddleConfig"] = account.oms == null ? null : JToken.FromObject(account.oms);
            session.Send(reply);
            bossSent.Remove(account.account);
            SendBoss(account, session);
            if (!UserInfoServer.HasLogOfToday(account.account))
            {
                session.Send(Reply(0, 0, "请上传今日日志", 201));
            }
        }

        private static void Forget(Session session)
        {
            if (session.Account != null)
            {
                bossSent.Remove(session.Account);
            }
            session.Account = null;
        }

        /// <summary>
        /// The manager's (accounts.json "boss") live positions and open orders, sent when they change.
        /// </summary>
        private static void SendBoss(Account account, Session session)
        {
            Account boss = Store.Find(account.boss);
            if (boss == null)
            {
                return;
            }
            var positions = boss.Holdings.Values.Where(h => h.longQty != 0).Select(h => new { stockCode = h.stockCode + ".HK", h.longQty }).ToList();
            var orders = boss.Orders.Where(o => o.Entrust.entrustStatus == 3 || o.Entrust.entrustStatus == 4)
                .Select(o => new { stockCode = o.Entrust.stockCode + ".HK", o.Entrust.side }).ToList();
            string state = JsonConvert.SerializeObject(new { positions, orders });
            if (bossSent.TryGetValue(account.account, out string last) && last == state)
            {
                return;
            }
            bossSent[account.account] = state;
            session.Send(Reply(0, 0, positions, 3));
            session.Send(Reply(0, 0, orders, 5));
        }

        private static void Tick()
        {
            try
            {
                lock (Store.Sync)
                {
                    List<Session> sessions = host.Sessions.Where(s => s.Account != null).ToList();
                    foreach (Session session in sessions)
                    {
                        SendBoss(Store.Find(session.Account), session);
                    }
                    foreach (JObject signal in NewSignals())
                    {
                        sessions.ForEach(s => s.Send(Reply(0, 0, signal, 80)));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("H14 OMS middle", "tick failed: " + ex);
            }
        }

        /// <summary>
        /// A/H signals: an A share of a pair (market.json ahPairs) that moved by at least the threshold over the last
        /// period, once per pair and period.
        /// </summary>
        private static List<JObject> NewSignals()
        {
            List<JObject> found = new List<JObject>();
            int period = Store.Trade["quant"].Value<int>("period");
            decimal threshold = Store.Trade["quant"].Value<decimal>("threshold");
            DateTime now = DateTime.Now;
            DateTime hkt = Market.MarketData.Now;
            signals.RemoveAll(s => s.Value<DateTime>("dateTime").Date != now.Date);
            foreach (AhPair pair in Store.AhPairs)
            {
                decimal before = Prices.At(pair.aCode, hkt.AddMinutes(-period));
                decimal change = before == 0 ? 0 : (Prices.At(pair.aCode, hkt) - before) / before * 100;
                bool recent = signals.Any(s => (string)s["aStockCode"] == pair.aCode && now - s.Value<DateTime>("dateTime") < TimeSpan.FromMinutes(period));
                if (Math.Abs(change) < threshold || recent)
                {
                    continue;
                }
                JObject signal = JObject.FromObject(new
                {
                    strategyType = 1,
                    strategyTypeDesc = "A股异动",
                    stockCode = pair.hCode + ".HK",
                    aStockCode = pair.aCode,
                    stockName = pair.name,
                    side = change > 0 ? 1 : 2,
                    sideDesc = change > 0 ? $"{period}分钟涨{change:F2}%" : $"{period}分钟跌{-change:F2}%",
                    period,
                    fromSourceId = signals.Count + 1,
                    dateTime = now
                });
                signals.Add(signal);
                found.Add(signal);
            }
            return found;
        }

        /// <summary>
        /// The year's statistics from the account's trades of the last 365 days (accounts.json history), with the
        /// best figures of all accounts to compare against.
        /// </summary>
        private static object AnnualBill(Account account)
        {
            List<PastTrade> trades = account.history.Where(h => h.daysAgo <= 365).ToList();
            var all = Store.Accounts.Values.Select(a => a.history.Where(h => h.daysAgo <= 365).ToList()).Where(l => l.Count > 0).ToList();
            var days = trades.GroupBy(t => t.At.Date).Select(g => new { date = g.Key, profit = g.Sum(t => t.profit), balance = g.Sum(t => t.qty * t.price), count = g.Count() }).OrderBy(d => d.date).ToList();
            var stocks = trades.GroupBy(t => t.stockCode).Select(g => new { code = g.Key, profit = g.Sum(t => t.profit), balance = g.Sum(t => t.qty * t.price), count = g.Count() }).ToList();
            if (trades.Count == 0)
            {
                return new { Account = account.account };
            }
            var maxCount = stocks.OrderByDescending(s => s.count).First();
            var maxProfit = stocks.OrderByDescending(s => s.profit).First();
            var maxBalance = stocks.OrderByDescending(s => s.balance).First();
            var maxLoss = stocks.OrderBy(s => s.profit).First();
            var dayProfit = days.OrderByDescending(d => d.profit).First();
            var dayLoss = days.OrderBy(d => d.profit).First();
            var firstProfit = days.FirstOrDefault(d => d.profit > 0) ?? dayProfit;
            var firstLoss = days.FirstOrDefault(d => d.profit < 0) ?? dayLoss;
            var dayCount = days.OrderByDescending(d => d.count).First();
            var dayBalance = days.OrderByDescending(d => d.balance).First();
            var dayRate = days.OrderByDescending(d => d.profit / d.balance).First();
            PastTrade best = trades.OrderByDescending(t => t.profit).First();
            decimal balance = trades.Sum(t => t.qty * t.price);
            return new
            {
                Id = Store.Accounts.Keys.ToList().IndexOf(account.account) + 1,
                Boss_Account_Id = Store.Accounts.Keys.ToList().IndexOf(account.boss ?? string.Empty) + 1,
                Account = account.account,
                DayCount = days.Count,
                Balance = balance,
                TradeCount = trades.Count,
                TradeStockCount = stocks.Count,
                AvgDayTradeCount = trades.Count / days.Count,
                AllProfit = trades.Sum(t => t.profit),
                MaxTradeCountStock = maxCount.code,
                MaxTradeCountStockCount = maxCount.count,
                MaxTradeCountStockName = Store.Stocks[maxCount.code].name,
                MaxProfitStock = maxProfit.code,
                MaxProfitStockBalance = maxProfit.profit,
                MaxProfitStockName = Store.Stocks[maxProfit.code].name,
                MaxBalanceStock = maxBalance.code,
                MaxBalanceStockBalance = maxBalance.balance,
                MaxBalanceStockName = Store.Stocks[maxBalance.code].name,
                MaxLossStock = maxLoss.code,
                MaxLossStockBalance = maxLoss.profit,
                MaxLossStockName = Store.Stocks[maxLoss.code].name,
                DayMaxProfitDate = dayProfit.date.ToString("yyyy-MM-dd"),
                DayMaxProfitBalance = dayProfit.profit,
                DayFirstMaxProfitDate = firstProfit.date.ToString("yyyy-MM-dd"),
                DayFirstMaxProfitBalance = firstProfit.profit,
                DayMaxLossDate = dayLoss.date.ToString("yyyy-MM-dd"),
                DayMaxLossBalance = dayLoss.profit,
                DayFirstMaxLossDate = firstLoss.date.ToString("yyyy-MM-dd"),
                DayFirstMaxLossBalance = firstLoss.profit,
                DayMaxTradeCountDate = dayCount.date.ToString("yyyy-MM-dd"),
                DayMaxTradeCount = dayCount.count,
                DayMaxBalanceDate = dayBalance.date.ToString("yyyy-MM-dd"),
                DayMaxBalance = dayBalance.balance,
                DayMaxProfitRateDate = dayRate.date.ToString("yyyy-MM-dd"),
                DayMaxProfitRate = $"{dayRate.profit / dayRate.balance * 100:F2}%",
                OneTradeMaxProfitDate = best.At.ToString("yyyy-MM-dd"),
                OneTradeMaxProfit = best.profit,
                YearAvgProfitRate = Math.Round(trades.Sum(t => t.profit) / balance * 100, 2),
                ProfitUpTradeCount = trades.Count(t => t.profit > 0),
                CloseTradeCount = trades.Count(t => t.profit != 0),
                allDealerMax = new
                {
                    OneTradeMaxProfit = all.Max(l => l.Max(t => t.profit)),
                    MaxTradeCount = all.Max(l => l.Count),
                    MaxBalance = all.Max(l => l.Sum(t => t.qty * t.price)),
                    MaxProfitRate = all.Max(l => Math.Round(l.Sum(t => t.profit) / l.Sum(t => t.qty * t.price) * 100, 2))
                },
                accountStockProfits = stocks.Select(s => new
                {
                    boss_account_id = Store.Accounts.Keys.ToList().IndexOf(account.boss ?? string.Empty) + 1,
                    dealer_account_id = Store.Accounts.Keys.ToList().IndexOf(account.account) + 1,
                    stock_code = s.code,
                    stock_name = Store.Stocks[s.code].name,
                    profit_all = s.profit
                }).ToList()
            };
        }
    }
}
