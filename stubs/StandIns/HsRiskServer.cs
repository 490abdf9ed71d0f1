// Stands in for H12, the HS risk server (020 HsRiskClient/HsRiskServerIo): TCP, 4-byte little-endian length + UTF-8 JSON.
// Login {"ID","Action":1,"Token":<H11 token>,"Account","TradeType"}; heartbeat {"RequestType":0}; {"RequestType":2|3|4,
// "Token","ClientIp"} for risk status, risk info and risk settings. Replies {RequestType, ResponseCode, ResponseType,
// Payload}. Every two seconds it measures each logged-in account against its risk lines (accounts.json "risk": today's
// loss, this week's loss, fall from today's top) and pushes status changes (2); at a liquidation line it pushes the
// forced liquidation (5) and closes the account's positions on the trade gateway.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GALMEZA.Service.TradeModel.Hs.Risk;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class HsRiskServer
    {
        private static readonly Dictionary<string, decimal> peaks = new Dictionary<string, decimal>();
        private static readonly Dictionary<string, int> shown = new Dictionary<string, int>();
        private static readonly HashSet<string> liquidated = new HashSet<string>();
        private static TcpHost host;
        private static Timer monitor;

        public static void Start(int port)
        {
            host = TcpHost.Start("H12 HS risk", port, Framing.LengthPrefixed, OnMessage);
            monitor = new Timer(_ => Monitor(), null, 2000, 2000);
        }

        private static JObject Reply(int type, int code, object payload, string msg = "")
        {
            return new JObject
            {
                ["RequestType"] = type,
                ["ResponseCode"] = code,
                ["ResponseType"] = type,
                ["Payload"] = payload == null ? null : JToken.FromObject(payload),
                ["ResponseMsg"] = msg
            };
        }

        private static void OnMessage(Session session, byte[] body)
        {
            JObject request = JObject.Parse(Encoding.UTF8.GetString(body));
            if (request.Get("RequestType") == null && request.Get("Action")?.Value<int>() == 1)
            {
                Account login = Store.ByToken("risk", request.Str("Token"));
                if (login == null || login.account != request.Str("Account"))
                {
                    session.Send(Reply(1, 401, null, "token认证失败"));
                    return;
                }
                session.Account = login.account;
                session.Token = request.Str("Token");
                lock (Store.Sync)
                {
                    // a new session is told the current status by the next check
                    shown.Remove(login.account);
                }
                session.Send(Reply((int)EnResponseRiskType.Login, 0, new { login.account }));
                return;
            }
            int type = request.Get("RequestType")?.Value<int>() ?? -1;
            if (type == (int)EnSendRiskRequestType.Heartbeat)
            {
                session.Send(Reply(0, 0, null));
                return;
            }
            Account account = Store.ByToken("risk", request.Str("Token"));
            if (account == null || account.account != session.Account)
            {
                session.Send(Reply(type, 401, null, session.Account == null ? "登录已失效" : "token认证失败"));
                return;
            }
            lock (Store.Sync)
            {
                switch (type)
                {
                    case (int)EnSendRiskRequestType.GetRiskStatus:
                        HsRiskInfo status = Measure(account);
                        session.Send(Reply(type, 0, new { status.riskStatus, riskType = (int)status.riskType }));
                        break;
                    case (int)EnSendRiskRequestType.GetRiskInfo:
                        session.Send(Reply(type, 0, Measure(account)));
                        break;
                    case (int)EnSendRiskRequestType.GetRiskSet:
                        session.Send(Reply(type, 0, account.risk));
                        break;
                    default:
                        session.Send(Reply(type, 1, null, "不支持的请求类型"));
                        break;
                }
            }
        }

        /// <summary>
        /// Today's profit as the client counts it: today's net cash change plus holdings at the current price less
        /// the holdings' value at yesterday's close.
        /// </summary>
        public static decimal TodayProfit(Account account)
        {
            decimal holdings = account.Holdings.Values.Sum(h => h.longQty * Prices.Now(h.stockCode));
            return account.Enable + account.Frozen - account.cash + holdings - account.PrevMarketValue;
        }

        private static HsRiskInfo Measure(Account account)
        {
            decimal today = TodayProfit(account);
            peaks.TryGetValue(account.account, out decimal peak);
            peak = Math.Max(peak, today);
            peaks[account.account] = peak;
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            decimal week = account.history.Where(h => h.At >= monday && h.At < DateTime.Today).Sum(h => h.profit) + today;
            decimal lastWeek = account.history.Where(h => h.At >= monday.AddDays(-7) && h.At < monday).Sum(h => h.profit);
            var levels = new[]
            {
                Tuple.Create(HsRiskType.todayAmountModel, Level(-today, account.risk.todayAmountModel)),
                Tuple.Create(HsRiskType.weekAmountModel, Level(-week, account.risk.weekAmountModel)),
                Tuple.Create(HsRiskType.topDownModel, Level(peak - today, account.risk.topDownModel))
            };
            var worst = levels.OrderByDescending(l => l.Item2).First();
            string[] names = { "安全", "警告", "风险", "强平" };
            return new HsRiskInfo
            {
                riskStatus = new RiskStatus { index = worst.Item2, description = names[worst.Item2 - 1], hsRiskType = worst.Item1 },
                riskType = worst.Item1,
                lastWeekNetProfitAmount = lastWeek,
                maxProfitAmount = peak
            };
        }

        /// <summary>
        /// 1 below the warning line, 2 from it, 3 past half way to the liquidation line, 4 at or past that line.
        /// </summary>
        private static int Level(decimal loss, HsRiskSetValue line)
        {
            decimal warn = decimal.Parse(line.warnLineValue);
            decimal liquidation = decimal.Parse(line.liquidationValue);
            return loss >= liquidation ? 4 : loss >= (warn + liquidation) / 2 ? 3 : loss >= warn ? 2 : 1;
        }

        private static void Monitor()
        {
            try
            {
                lock (Store.Sync)
                {
                    foreach (IGrouping<string, Session> group in host.Sessions.Where(s => s.Account != null).GroupBy(s => s.Account))
                    {
                        Account account = Store.Find(group.Key);
                        HsRiskInfo info = Measure(account);
                        int index = info.riskStatus.index;
                        if (!shown.TryGetValue(account.account, out int last) || last != index)
                        {
                            shown[account.account] = index;
                            JObject push = Reply((int)EnResponseRiskType.GetRiskStatus, 0, new { info.riskStatus, riskType = (int)info.riskType });
                            group.ToList().ForEach(s => s.Send(push));
                        }
                        if (index == 4 && liquidated.Add(account.account + DateTime.Today.ToString("yyyyMMdd")))
                        {
                            JObject push = Reply((int)EnResponseRiskType.Push, 0, new ClosePositionInfo { riskType = info.riskType });
                            group.ToList().ForEach(s => s.Send(push));
                            Log.Info("H12 HS risk", $"{account.account} reached the {info.riskType} liquidation line, closing its positions");
                            StockTradeServer.Liquidate(account);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("H12 HS risk", "monitor failed: " + ex);
            }
        }
    }
}
