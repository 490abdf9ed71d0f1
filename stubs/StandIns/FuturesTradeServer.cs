// Stands in for H19, the futures trade gateway and its login (025 HsTradeFuturesClient, VTradeFuturesLogin). Login: HTTP
// POST http://{VTrade_FTrade_LoginIPAddress}:{VTrade_FTrade_LoginPort}/api/login, form account=..&password=<plain>&role=..
// &platform=2|1&market=HKFE, answers {"token"}. Trade: TCP, one JSON per line, {RequestId, RequestType, Token, Payload:[..]}:
// 1 init [token], 2 funds (also the heartbeat), 3 positions, 4 open orders, 5 today's orders, 6 fills, 7 order [symbol,
// side, price, amount, orderType], 8 cancel [entrustId, symbol, price, amount], 10001 statistics, 101 push subscription.
// Replies {RequestType, ResponseCode, ResponseType, RequestId, Payload, ResponseMsg}; pushes under RequestType 0: 101 order,
// 102 fill, 201 logged in elsewhere. Orders fill against the price model, with margin and profit per contract multiplier.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class FuturesTradeServer
    {
        private static readonly string[] orderTypes = { "限价单", "市价单", "竞价限价单", "竞价单", "增强限价单", "追保单" };
        private static TcpHost host;
        private static Timer matcher;

        public static void Start(int port, int loginPort)
        {
            host = TcpHost.Start("H19 futures trade", port, Framing.Line, OnMessage);
            HttpHost.Start("H19 futures login", loginPort, Login);
            matcher = new Timer(_ => Match(), null, 1000, 1000);
        }

        private static HttpReply Login(HttpListenerRequest request, byte[] body)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/api/login")
            {
                return null;
            }
            Dictionary<string, string> form = HttpHost.Form(body);
            Account account = Store.Find(form.TryGetValue("account", out string name) ? name : null);
            form.TryGetValue("platform", out string platform);
            form.TryGetValue("market", out string market);
            if (account == null || !form.TryGetValue("password", out string password) || password != account.futuresPassword)
            {
                return HttpReply.Json(new { token = string.Empty, msg = "账号或密码错误" });
            }
            if ((platform != "1" && platform != "2") || market != "HKFE")
            {
                return HttpReply.Json(new { token = string.Empty, msg = "平台或市场错误" });
            }
            return HttpReply.Json(new { token = Store.Issue("futures", account.account), msg = "登录成功" });
        }

        private static JObject Reply(int type, int code, string id, object payload, string msg = "", int responseType = -1)
        {
            return new JObject
            {
                ["RequestType"] = type,
                ["ResponseCode"] = code,
                ["ResponseType"] = responseType < 0 ? type : responseType,
                ["RequestId"] = id,
                ["Payload"] = payload == null ? null : JToken.FromObject(payload),
                ["ResponseMsg"] = msg
            };
        }

        private static void OnMessage(Session session, byte[] body)
        {
            JObject request = JObject.Parse(Encoding.UTF8.GetString(body));
            int type = request.Get("RequestType")?.Value<int>() ?? -1;
            string id = request.Str("RequestId");
            JArray payload = request.Get("Payload") as JArray ?? new JArray();
            if (type == 1)
            {
                Account login = Store.ByToken("futures", payload.Count > 0 ? (string)payload[0] : null);
                if (login == null)
                {
                    session.Send(Reply(1, 1001, id, null, "token认证失败"));
                    return;
                }
                foreach (Session other in host.Sessions.Where(s => s != session && s.Account == login.account))
                {
                    other.Send(Reply(0, 0, null, null, "账号在其他地方登录", 201));
                    other.Account = null;
                }
                session.Account = login.account;
                session.Send(Reply(1, 0, id, null));
                return;
            }
            Account account = Store.ByToken("futures", request.Str("Token"));
            if (account == null || account.account != session.Account)
            {
                session.Send(Reply(type, 1001, id, null, "token认证失败"));
                return;
            }
            lock (Store.Sync)
            {
                switch (type)
                {
                    case 2:
                        decimal floating = account.futuresPositions.Sum(p => Profit(p, Prices.Now(p.Symbol), p.Amount));
                        session.Send(Reply(2, 0, id, new { FundsEnable = account.FuturesEnable, FundsFrozen = account.FuturesFrozen, OutOfBalance = floating, BuyingPower = account.FuturesEnable }));
                        break;
                    case 3:
                        session.Send(Reply(3, 0, id, account.futuresPositions.Where(p => p.Amount > 0).Select(p => new PositionJson
                        {
                            Symbol = p.Symbol,
                            StockName = Store.Futures[p.Symbol].name,
                            Side = p.Side,
                            Amount = p.Amount,
                            CostPrice = p.CostPrice,
                            LastPrice = Prices.Now(p.Symbol),
                            MortgageFunds = Store.Futures[p.Symbol].margin * p.Amount
                        }).ToList()));
                        break;
                    case 4:
                        session.Send(Reply(4, 0, id, account.FuturesOrders.Where(o => IsOpen(o.Entrust)).Select(o => o.Entrust).ToList()));
                        break;
                    case 5:
                        session.Send(Reply(5, 0, id, account.FuturesOrders.Select(o => o.Entrust).ToList()));
                        break;
                    case 6:
                        session.Send(Reply(6, 0, id, account.FuturesFills));
                        break;
                    case 7:
                        string entrustId = Place(account, payload, out string error);
                        session.Send(entrustId == null ? Reply(7, 1002, id, null, error) : Reply(7, 0, id, entrustId));
                        break;
                    case 8:
                        FuturesOrder order = account.FuturesOrders.FirstOrDefault(o => o.Entrust.EntrustId == (payload.Count > 0 ? (string)payload[0] : null));
                        if (order == null || !IsOpen(order.Entrust))
                        {
                            session.Send(Reply(8, 1003, id, null, order == null ? "委托不存在" : "委托已成交或已撤销，不能撤单"));
                            break;
                        }
                        account.FuturesEnable += order.FrozenMargin;
                        account.FuturesFrozen -= order.FrozenMargin;
                        order.FrozenMargin = 0;
                        order.Entrust.Status = "已撤销";
                        session.Send(Reply(8, 0, id, order.Entrust.EntrustId));
                        Push(account, order, 7);
                        break;
                    case 10001:
                        List<decimal> closed = account.FuturesClosedProfits;
                        session.Send(Reply(10001, 0, id, new StatisticDataC
                        {
                            Turnover = account.FuturesFills.Sum(f => f.DeliverBalance),
                            DeliverCount = account.FuturesFills.Count,
                            ProfitRatio = closed.Count == 0 ? 0 : Math.Round((decimal)closed.Count(c => c > 0) / closed.Count, 4)
                        }));
                        break;
                    case 101:
                        session.Send(Reply(101, 0, id, null));
                        break;
                    default:
                        session.Send(Reply(type, 1000, id, null, "不支持的请求类型"));
                        break;
                }
            }
        }

        private static bool IsOpen(EntrustJson e)
        {
            return e.Status == "已报";
        }

        private static decimal Profit(FuturesHolding holding, decimal price, int amount)
        {
            return (price - holding.CostPrice) * amount * Store.Futures[holding.Symbol].multiplier * (holding.Side == 1 ? 1 : -1);
        }

        /// <summary>
        /// Books an order: the part that opens a position holds margin; the part that closes the opposite position
        /// needs none. Returns the entrust id, or null with the reason.
        /// </summary>
        private static string Place(Account account, JArray payload, out string error)
        {
            string symbol = payload.Count > 0 ? (string)payload[0] : null;
            int side = payload.Count > 1 ? (int)payload[1] : 0;
            decimal price = payload.Count > 2 ? (decimal)payload[2] : 0;
            int amount = payload.Count > 3 ? (int)payload[3] : 0;
            int orderType = payload.Count > 4 ? (int)payload[4] : 0;
            error = symbol == null || !Store.Futures.ContainsKey(symbol) ? "合约不存在"
                : side != 1 && side != 2 ? "买卖方向错误"
                : amount <= 0 ? "委托数量错误"
                : orderType == 0 && !Prices.OnTick(symbol, price) ? "委托价格错误"
                : null;
            if (error != null)
            {
                return null;
            }
            int opposite = account.futuresPositions.Where(p => p.Symbol == symbol && p.Side != side).Sum(p => p.Amount)
                - account.FuturesOrders.Where(o => IsOpen(o.Entrust) && o.Entrust.Symbol == symbol && o.Side == side).Sum(o => o.Entrust.EntrustAmount);
            decimal margin = Store.Futures[symbol].margin * Math.Max(0, amount - Math.Max(0, opposite));
            if (margin > account.FuturesEnable)
            {
                error = "可用保证金不足";
                return null;
            }
            FuturesOrder order = new FuturesOrder
            {
                Side = side,
                OrderType = orderType,
                FrozenMargin = margin,
                Entrust = new EntrustJson
                {
                    Symbol = symbol,
                    EntrustSide = side == 1 ? "买" : "卖",
                    EntrustId = Store.NextEntrustNo().ToString(),
                    EntrustPrice = price,
                    EntrustAmount = amount,
                    EntrustType = orderType >= 0 && orderType < orderTypes.Length ? orderTypes[orderType] : orderTypes[0],
                    EntrustTime = Store.Now,
                    Status = "已报"
                }
            };
            account.FuturesEnable -= margin;
            account.FuturesFrozen += margin;
            account.FuturesOrders.Add(order);
            Push(account, order, 3);
            return order.Entrust.EntrustId;
        }

        private static void Match()
        {
            try
            {
                lock (Store.Sync)
                {
                    foreach (Account account in Store.Accounts.Values)
                    {
                        foreach (FuturesOrder order in account.FuturesOrders.Where(o => IsOpen(o.Entrust)).ToList())
                        {
                            decimal price = Prices.Now(order.Entrust.Symbol);
                            bool market = order.OrderType == 1 || order.OrderType == 3;
                            if (market || (order.Side == 1 ? order.Entrust.EntrustPrice >= price : order.Entrust.EntrustPrice <= price))
                            {
                                Fill(account, order, price);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("H19 futures trade", "matching failed: " + ex);
            }
        }

        /// <summary>
        /// Fills the whole order: first against the opposite position (profit booked, its margin freed), the rest
        /// opens or adds to a position on the order's side (the order's margin moves to the position).
        /// </summary>
        private static void Fill(Account account, FuturesOrder order, decimal price)
        {
            EntrustJson e = order.Entrust;
            FuturesInfo info = Store.Futures[e.Symbol];
            decimal fee = (decimal)Store.Trade["futuresFee"] * e.EntrustAmount;
            int left = e.EntrustAmount;
            decimal realized = 0;
            FuturesHolding opposite = account.futuresPositions.FirstOrDefault(p => p.Symbol == e.Symbol && p.Side != order.Side && p.Amount > 0);
            if (opposite != null)
            {
                int closed = Math.Min(left, opposite.Amount);
                realized = Profit(opposite, price, closed);
                account.FuturesClosedProfits.Add(realized - fee * closed / e.EntrustAmount);
                opposite.Amount -= closed;
                account.FuturesFrozen -= info.margin * closed;
                account.FuturesEnable += info.margin * closed;
                left -= closed;
            }
            if (left > 0)
            {
                FuturesHolding same = account.futuresPositions.FirstOrDefault(p => p.Symbol == e.Symbol && p.Side == order.Side && p.Amount > 0);
                if (same == null)
                {
                    same = new FuturesHolding { Symbol = e.Symbol, Side = order.Side };
                    account.futuresPositions.Add(same);
                }
                same.CostPrice = (same.CostPrice * same.Amount + price * left) / (same.Amount + left);
                same.Amount += left;
            }
            account.futuresPositions.RemoveAll(p => p.Amount == 0);
            // The order's margin was held for the part that opens; whatever it held beyond that goes back.
            decimal kept = info.margin * left;
            account.FuturesEnable += order.FrozenMargin - kept + realized - fee;
            account.FuturesFrozen -= order.FrozenMargin - kept;
            order.FrozenMargin = 0;
            e.Status = "已成";
            e.DeliverPrice = price;
            e.DeliverAmount = e.EntrustAmount;
            DeliverJson fill = new DeliverJson
            {
                Symbol = e.Symbol,
                StockName = info.name,
                EntrustSide = e.EntrustSide,
                DeliverPrice = price,
                DeliverAmount = e.EntrustAmount,
                DeliverTime = Store.Now,
                DeliverBalance = price * e.EntrustAmount * info.multiplier,
                Fee = fee,
                EntrustId = e.EntrustId,
                EntrustAmount = e.EntrustAmount
            };
            account.FuturesFills.Add(fill);
            Push(account, order, 5);
            Send(account, Reply(0, 0, null, new DeliverPush
            {
                Symbol = e.Symbol,
                EntrustPrice = e.EntrustPrice,
                EntrustAmount = e.EntrustAmount,
                EntrustSide = (EntrustSide)order.Side,
                EntrustType = e.EntrustType,
                EntrustTime = e.EntrustTime,
                EntrustId = e.EntrustId,
                DeliverPrice = price,
                DeliverAmount = e.EntrustAmount,
                DeliverBalance = fill.DeliverBalance,
                DeliverTime = DateTime.Now.ToString("HH:mm:ss"),
                FeeTotal2C = fee,
                Side = order.Side,
                success = true
            }, string.Empty, 102));
        }

        private static void Push(Account account, FuturesOrder order, int state)
        {
            EntrustJson e = order.Entrust;
            Send(account, Reply(0, 0, null, new EntrustPush
            {
                Symbol = e.Symbol,
                EntrustPrice = e.EntrustPrice,
                EntrustAmount = e.EntrustAmount,
                EntrustSide = (EntrustSide)order.Side,
                EntrustType = e.EntrustType,
                EntrustTime = e.EntrustTime,
                EntrustId = e.EntrustId,
                Status = e.Status,
                EntrustStateInt = state,
                ordStatus = (OrdStatus)state,
                Side = order.Side,
                success = true
            }, string.Empty, 101));
        }

        private static void Send(Account account, JObject message)
        {
            foreach (Session session in host.Sessions.Where(s => s.Account == account.account))
            {
                session.Send(message);
            }
        }
    }
}
