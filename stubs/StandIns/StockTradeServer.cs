// Stands in for H10, the HS stock trade gateway (025 HsTradeClient, 023 API forwarder): TCP, 4-byte little-endian
// length + UTF-8 JSON. Requests {requestId, requestType, token, data}; replies {RequestType, ResponseCode, ResponseType,
// RequestId, Payload, ResponseMsg}; pushes under RequestType 0: 101 order report, 102 fill, 105 auto-sell record,
// 201 logged in elsewhere. Orders are matched each second against the price model and change funds and positions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GALMEZA.Service.TradeModel.Hs.Oms;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class StockTradeServer
    {
        private static TcpHost host;
        private static Timer matcher;
        private static long changes;

        public static void Start(int port)
        {
            host = TcpHost.Start("H10 stock trade", port, Framing.LengthPrefixed, OnMessage);
            matcher = new Timer(_ => Match(), null, 1000, 1000);
        }

        private static void OnMessage(Session session, byte[] body)
        {
            JObject request = JObject.Parse(Encoding.UTF8.GetString(body));
            int type = request.Get("requestType")?.Value<int>() ?? -1;
            string id = request.Str("requestId");
            JObject data = request.Get("data") as JObject ?? new JObject();
            if (type == 0)
            {
                session.Send(Reply(0, 0, null, null));
                return;
            }
            if (type == 1)
            {
                Init(session, request.Str("token"), data.Str("channelName"), id);
                return;
            }
            Account account = Store.ByToken("trade", request.Str("token"));
            if (account == null || session.Account != account.account)
            {
                session.Send(session.Kicked ? Error(type, id, -2, "账号在其他地方登录") : Error(type, id, 1001, "token认证失败"));
                return;
            }
            lock (Store.Sync)
            {
                switch (type)
                {
                    case 2:
                        session.Send(Reply(2, 0, id, Funds(account)));
                        break;
                    case 3:
                        List<HscPositin> positions = Positions(account);
                        session.Send(Reply(3, 0, id, Page(positions, data.Get("pageSize")?.Value<int>() ?? 1000, data.Get("pageNo")?.Value<int>() ?? 1)));
                        break;
                    case 5:
                        session.Send(Reply(5, 0, id, EntrustPage(account, data.Get("pageSize")?.Value<int>() ?? 10, data.Get("pageNo")?.Value<int>() ?? 1)));
                        break;
                    case 6:
                        session.Send(Reply(6, 0, id, Delivers(account, data.Str("startDate"), data.Str("endDate"))));
                        break;
                    case 7:
                        JObject order = data.Get("placeOrder") as JObject ?? new JObject();
                        string entrustNo = Place(account, order.Str("securityId"), order.Get("price")?.Value<decimal>() ?? 0, order.Get("qty")?.Value<int>() ?? 0,
                            order.Get("side")?.Value<int>() ?? 0, order.Get("orderType")?.Value<int>() ?? 3, out string error);
                        session.Send(entrustNo == null ? Error(7, id, 1002, error) : Reply(7, 0, id, new { entrustNo }));
                        break;
                    case 8:
                        string cancelNo = (data.Get("placeOrder") as JObject)?.Str("cancelEntrustNo");
                        session.Send(Cancel(account, cancelNo, out error) ? Reply(8, 0, id, new { entrustNo = cancelNo }) : Error(8, id, 1003, error));
                        break;
                    case 9:
                        string changeNo = data.Str("entrustNo");
                        session.Send(Change(account, changeNo, data.Get("price")?.Value<decimal>() ?? 0, data.Get("qty")?.Value<int>() ?? 0, out error)
                            ? Reply(9, 0, id, new { entrustNo = changeNo }) : Error(9, id, 1004, error));
                        break;
                    case 13:
                        AutoSellOrder autoSell = (data.Get("autoSellOrder") as JObject)?.ToObject<AutoSellOrder>();
                        session.Send(SetAutoSell(account, autoSell, out error)
                            ? Reply(13, 0, id, new { autoSell.entrustNo, autoSell.entrustPrice, status = autoSell.status == 0 ? 0 : 1, triggerStatus = account.AutoSells[autoSell.entrustNo.ToString()].triggerStatus })
                            : Error(13, id, 1005, error));
                        break;
                    case 14:
                        HashSet<string> ids = new HashSet<string>((data.Str("symbols") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        session.Send(Reply(14, 0, id, account.AutoSells.Values.Where(r => ids.Count == 0 || ids.Contains(r.fromSourceId)).ToList()));
                        break;
                    case 10001:
                        session.Send(Reply(10001, 0, id, Statistics(account)));
                        break;
                    default:
                        session.Send(Error(type, id, 1000, "不支持的请求类型"));
                        break;
                }
            }
        }

        /// <summary>
        /// Binds the session to the token's account; an older session of the same account is told it was pushed out.
        /// </summary>
        private static void Init(Session session, string token, string channelName, string id)
        {
            Account account = Store.ByToken("trade", token);
            if (account == null || !Store.Channels.Any(c => (string)c["channelName"] == channelName))
            {
                session.Send(Error(1, id, 1001, account == null ? "token认证失败" : "渠道不存在"));
                return;
            }
            foreach (Session other in host.Sessions.Where(s => s != session && s.Account == account.account))
            {
                other.Send(Reply(0, 0, null, null, "账号在其他地方登录", 201));
                other.Account = null;
                other.Kicked = true;
            }
            session.Account = account.account;
            session.Kicked = false;
            session.Send(Reply(1, 0, id, null));
        }

        public static JObject Reply(int type, int code, string id, object payload, string msg = "", int responseType = -1)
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

        private static JObject Error(int type, string id, int code, string msg)
        {
            return Reply(type, code, id, new { ErrCode = code.ToString(), ErrMsg = msg }, msg);
        }

        private static object Page<T>(List<T> items, int pageSize, int pageNo)
        {
            return items.Skip(Math.Max(0, pageNo - 1) * Math.Max(1, pageSize)).Take(Math.Max(1, pageSize)).ToList();
        }

        public static HscAccount Funds(Account account)
        {
            return new HscAccount
            {
                enableBalance = account.Enable,
                frozenBalance = account.Frozen,
                buyingPower = account.Enable,
                // The client adds holdings value and subtracts prevMarketValue, so this is today's net cash change.
                dayClosePositionProfit = account.Enable + account.Frozen - account.cash,
                prevMarketValue = account.PrevMarketValue
            };
        }

        public static List<HscPositin> Positions(Account account)
        {
            return account.Holdings.Values.Where(h => h.longQty != 0).Select(h => new HscPositin
            {
                stockCode = h.stockCode,
                stockName = Store.Stocks[h.stockCode].name,
                clientId = account.account,
                longQty = h.longQty,
                costValue = h.costValue
            }).ToList();
        }

        /// <summary>
        /// Today's orders, last changed first (placing, a fill, a modify and a cancel each count), so that page 1,
        /// which the client reads after each push, holds the orders that changed.
        /// </summary>
        private static object EntrustPage(Account account, int pageSize, int pageNo)
        {
            List<HscEntrust> all = account.Orders.OrderByDescending(o => o.Changed).Select(o => o.Entrust).ToList();
            pageSize = Math.Max(1, pageSize);
            bool more = pageNo * pageSize < all.Count;
            return new { totalCount = all.Count, pageNo, nextPage = more ? pageNo + 1 : 0, dataList = Page(all, pageSize, pageNo) };
        }

        /// <summary>
        /// Fills between two dates (yyyy-MM-dd): past ones from the account's history, today's from the live state.
        /// </summary>
        private static List<DeliverJson> Delivers(Account account, string startDate, string endDate)
        {
            DateTime from = DateTime.TryParse(startDate, out DateTime f) ? f.Date : DateTime.Today;
            DateTime to = DateTime.TryParse(endDate, out DateTime t) ? t.Date : DateTime.Today;
            List<DeliverJson> list = account.history.Where(h => h.At.Date >= from && h.At.Date <= to && h.At.Date < DateTime.Today).Select(h => new DeliverJson
            {
                Symbol = h.stockCode,
                StockName = Store.Stocks[h.stockCode].name,
                EntrustSide = IsBuy(h.side) ? "买" : "卖",
                DeliverPrice = h.price,
                DeliverAmount = h.qty,
                DeliverTime = h.At.ToString("yyyy-MM-dd HH:mm:ss"),
                DeliverBalance = h.price * h.qty,
                Fee = h.fee,
                EntrustId = (h.At.Ticks / 10000000 % 100000000).ToString(),
                EntrustAmount = h.qty
            }).ToList();
            if (DateTime.Today >= from && DateTime.Today <= to)
            {
                list.AddRange(account.Fills);
            }
            return list;
        }

        private static StatisticDataC Statistics(Account account)
        {
            return new StatisticDataC
            {
                Turnover = account.Fills.Sum(f => f.DeliverBalance),
                DeliverCount = account.Fills.Count,
                ProfitRatio = account.ClosedProfits.Count == 0 ? 0 : Math.Round((decimal)account.ClosedProfits.Count(p => p > 0) / account.ClosedProfits.Count, 4)
            };
        }

        /// <summary>buy (1) and cover (3, 空平) pay; sell (2) and short (4, 空开) receive</summary>
        public static bool IsBuy(int side)
        {
            return side == 1 || side == 3;
        }

        private static bool IsOpen(HscEntrust e)
        {
            return e.entrustStatus == (int)OrdStatus.REPORTED || e.entrustStatus == (int)OrdStatus.PART_FINISHED;
        }

        private static int Pending(Account account, string code, int side)
        {
            return account.Orders.Where(o => o.Entrust.stockCode == code && o.Entrust.side == side && IsOpen(o.Entrust)).Sum(o => o.Entrust.entrustQty - o.Entrust.cumQty);
        }

        /// <summary>
        /// Checks and books an order; returns its entrust number, or null with the reason.
        /// </summary>
        public static string Place(Account account, string code, decimal price, int qty, int side, int orderType, out string error)
        {
            code = (code ?? string.Empty).Replace(".HK", string.Empty).PadLeft(5, '0');
            bool market = orderType == 1 || orderType == 5;
            error = Check(account, code, price, qty, side, market, 0, null);
            if (error != null)
            {
                return null;
            }
            decimal freeze = Freeze(code, market ? 0 : price, qty, side);
            HscEntrust entrust = new HscEntrust
            {
                entrustNo = Store.NextEntrustNo().ToString(),
                stockCode = code,
                stockName = Store.Stocks[code].name,
                clientId = account.account,
                side = side,
                entrustPrice = price,
                entrustQty = qty,
                entrustStatus = (int)OrdStatus.REPORTED,
                orderType = orderType,
                createTime = Store.Now,
                entrustTime = Store.Now
            };
            account.Enable -= freeze;
            account.Frozen += freeze;
            StockOrder order = new StockOrder { Entrust = entrust, FrozenCash = freeze };
            account.Orders.Add(order);
            Push(account, order, 0, 0);
            return entrust.entrustNo;
        }

        private static string Check(Account account, string code, decimal price, int qty, int side, bool market, decimal released, HscEntrust changing)
        {
            if (!Store.Stocks.TryGetValue(code, out StockInfo stock))
            {
                return "证券代码不存在";
            }
            if (side < 1 || side > 4)
            {
                return "买卖方向错误";
            }
            if (qty <= 0 || qty % stock.lot != 0)
            {
                return $"委托数量须为每手{stock.lot}股的整数倍";
            }
            if (!market && !Prices.OnTick(code, price))
            {
                return "委托价格不符合价位";
            }
            int remaining = qty - (changing?.cumQty ?? 0);
            int pendingSame = Pending(account, code, side) - (changing == null ? 0 : changing.entrustQty - changing.cumQty);
            int held = account.Holdings.TryGetValue(code, out Holding h) ? h.longQty : 0;
            if (side == 2 && remaining > held - pendingSame)
            {
                return "可卖数量不足";
            }
            if (side == 3 && remaining > -held - pendingSame)
            {
                return "可平空数量不足";
            }
            if (side == 4 && !stock.shortable)
            {
                return "该股票不可沽空";
            }
            if (Freeze(code, market ? 0 : price, remaining, side) > account.Enable + released)
            {
                return "可用资金不足";
            }
            return null;
        }

        /// <summary>
        /// Cash held for an order: value plus fee for buys and covers, margin of the value for short sales; a market
        /// order is valued 5% above the current price.
        /// </summary>
        private static decimal Freeze(string code, decimal price, int qty, int side)
        {
            if (side == 2)
            {
                return 0;
            }
            decimal value = (price > 0 ? price : Prices.Now(code) * 1.05m) * qty;
            return Math.Round(value + Store.Fee(value), 2);
        }

        private static bool Cancel(Account account, string entrustNo, out string error)
        {
            StockOrder order = account.Orders.FirstOrDefault(o => o.Entrust.entrustNo == entrustNo);
            error = order == null ? "委托不存在" : !IsOpen(order.Entrust) ? "委托已成交或已撤销，不能撤单" : null;
            if (error != null)
            {
                return false;
            }
            Release(account, order, order.FrozenCash);
            order.Entrust.entrustStatus = order.Entrust.cumQty > 0 ? (int)OrdStatus.PART_CANCELED : (int)OrdStatus.ALL_CANCELED;
            Push(account, order, 0, 0);
            return true;
        }

        private static bool Change(Account account, string entrustNo, decimal price, int qty, out string error)
        {
            StockOrder order = account.Orders.FirstOrDefault(o => o.Entrust.entrustNo == entrustNo);
            HscEntrust e = order?.Entrust;
            bool market = e != null && (e.orderType == 1 || e.orderType == 5);
            error = e == null ? "委托不存在" : !IsOpen(e) ? "委托已成交或已撤销，不能改单" : qty <= e.cumQty ? "改单数量须大于已成交数量"
                : Check(account, e.stockCode, price, qty, e.side, market, order.FrozenCash, e);
            if (error != null)
            {
                return false;
            }
            Release(account, order, order.FrozenCash);
            decimal freeze = Freeze(e.stockCode, market ? 0 : price, qty - e.cumQty, e.side);
            account.Enable -= freeze;
            account.Frozen += freeze;
            order.FrozenCash = freeze;
            e.entrustPrice = price;
            e.entrustQty = qty;
            e.entrustTime = Store.Now;
            Push(account, order, 0, 0);
            return true;
        }

        private static void Release(Account account, StockOrder order, decimal amount)
        {
            account.Enable += amount;
            account.Frozen -= amount;
            order.FrozenCash -= amount;
        }

        /// <summary>
        /// Forced liquidation (risk server): cancels the open orders and closes every position at market.
        /// </summary>
        public static void Liquidate(Account account)
        {
            foreach (StockOrder order in account.Orders.Where(o => IsOpen(o.Entrust)).ToList())
            {
                Cancel(account, order.Entrust.entrustNo, out _);
            }
            foreach (Holding holding in account.Holdings.Values.Where(h => h.longQty != 0).ToList())
            {
                Place(account, holding.stockCode, 0, Math.Abs(holding.longQty), holding.longQty > 0 ? 2 : 3, 5, out _);
            }
        }

        private static bool SetAutoSell(Account account, AutoSellOrder request, out string error)
        {
            StockOrder buy = request == null ? null : account.Orders.FirstOrDefault(o => o.Entrust.entrustNo == request.entrustNo.ToString());
            error = buy == null ? "买入委托不存在" : buy.Entrust.side != 1 ? "只有买入委托可以设置自动卖出"
                : buy.Entrust.entrustStatus == (int)OrdStatus.ALL_CANCELED ? "委托已撤销，不能设置自动卖出"
                : request.status != 0 && !Prices.OnTick(buy.Entrust.stockCode, request.entrustPrice) ? "自动卖出价格不符合价位"
                : null;
            if (error != null)
            {
                return false;
            }
            string key = request.entrustNo.ToString();
            if (!account.AutoSells.TryGetValue(key, out AutoSellRecord record))
            {
                record = new AutoSellRecord { fromSourceId = key, side = 2, errorMsg = string.Empty };
                account.AutoSells[key] = record;
            }
            record.status = request.status == 0 ? 0 : 1;
            record.entrustPrice = request.entrustPrice;
            record.txtEntrustPrice = request.entrustPrice;
            record.sendOrderTime = DateTime.Now;
            if (buy.Entrust.entrustStatus == (int)OrdStatus.ALL_FINISHED)
            {
                TriggerAutoSell(account, buy.Entrust);
            }
            return true;
        }

        /// <summary>
        /// A fully filled buy with an auto-sell set places the sell at the set price.
        /// </summary>
        private static void TriggerAutoSell(Account account, HscEntrust buy)
        {
            if (!account.AutoSells.TryGetValue(buy.entrustNo, out AutoSellRecord record) || record.status != 1 || record.triggerStatus != 0)
            {
                return;
            }
            string sellNo = Place(account, buy.stockCode, record.entrustPrice, buy.cumQty, 2, 3, out string error);
            record.triggerStatus = sellNo == null ? 2 : 1;
            record.errorMsg = sellNo == null ? error : $"自动卖出已委托，委托号{sellNo}";
            Send(account, Reply(0, 0, null, record, string.Empty, 105));
        }

        /// <summary>
        /// Fills open orders whose price the market has reached, at most ten lots a second each.
        /// </summary>
        private static void Match()
        {
            try
            {
                lock (Store.Sync)
                {
                    foreach (Account account in Store.Accounts.Values)
                    {
                        foreach (StockOrder order in account.Orders.Where(o => IsOpen(o.Entrust)).ToList())
                        {
                            HscEntrust e = order.Entrust;
                            decimal price = Prices.Now(e.stockCode);
                            bool market = e.orderType == 1 || e.orderType == 5;
                            if (!market && (IsBuy(e.side) ? e.entrustPrice < price : e.entrustPrice > price))
                            {
                                continue;
                            }
                            int remaining = e.entrustQty - e.cumQty;
                            int qty = Math.Min(remaining, Store.Stocks[e.stockCode].lot * 10);
                            Fill(account, order, price, qty, remaining);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("H10 stock trade", "matching failed: " + ex);
            }
        }

        private static void Fill(Account account, StockOrder order, decimal price, int qty, int remaining)
        {
            HscEntrust e = order.Entrust;
            decimal value = price * qty;
            decimal fee = Store.Fee(value);
            Release(account, order, Math.Round(order.FrozenCash * qty / remaining, 2));
            account.Enable += IsBuy(e.side) ? -(value + fee) : value - fee;
            Holding holding = account.Holding(e.stockCode);
            int signed = IsBuy(e.side) ? qty : -qty;
            if (holding.longQty != 0 && Math.Sign(holding.longQty) != Math.Sign(signed))
            {
                int closed = Math.Min(qty, Math.Abs(holding.longQty));
                decimal average = holding.costValue / holding.longQty;
                account.ClosedProfits.Add(closed * (price - average) * Math.Sign(holding.longQty) - fee);
                holding.costValue -= average * closed * Math.Sign(holding.longQty);
                holding.longQty -= closed * Math.Sign(holding.longQty);
                signed -= closed * Math.Sign(signed);
            }
            holding.longQty += signed;
            holding.costValue += signed * price;
            e.cumQty += qty;
            e.deliverQty = e.cumQty;
            order.FillValue += value;
            e.deliverPrice = Math.Round(order.FillValue / e.cumQty, 3);
            e.deliverFee += fee;
            e.deliverTime = Store.Now;
            e.entrustStatus = e.cumQty == e.entrustQty ? (int)OrdStatus.ALL_FINISHED : (int)OrdStatus.PART_FINISHED;
            DeliverJson fill = new DeliverJson
            {
                Symbol = e.stockCode,
                StockName = e.stockName,
                EntrustSide = IsBuy(e.side) ? "买" : "卖",
                DeliverPrice = price,
                DeliverAmount = qty,
                DeliverTime = Store.Now,
                DeliverBalance = value,
                Fee = fee,
                EntrustId = e.entrustNo,
                EntrustAmount = e.entrustQty
            };
            account.Fills.Add(fill);
            Push(account, order, price, qty);
            Send(account, Reply(0, 0, null, fill, string.Empty, 102));
            if (e.entrustStatus == (int)OrdStatus.ALL_FINISHED && e.side == 1)
            {
                TriggerAutoSell(account, e);
            }
        }

        /// <summary>
        /// Order report (101) of an entrust's current state, with the last fill if there was one.
        /// </summary>
        private static void Push(Account account, StockOrder order, decimal lastPrice, int lastQty)
        {
            order.Changed = ++changes;
            HscEntrust e = order.Entrust;
            Send(account, Reply(0, 0, null, new HscOrder
            {
                entrustNo = e.entrustNo,
                stockCode = e.stockCode,
                side = e.side,
                entrustPrice = e.entrustPrice,
                entrustQty = e.entrustQty,
                entrustStatus = e.entrustStatus,
                createTime = e.createTime,
                transactTime = e.deliverTime ?? e.entrustTime,
                cumQty = e.cumQty,
                lastPrice = lastPrice,
                lastQty = lastQty,
                success = true,
                rejectCode = string.Empty,
                rejectReason = string.Empty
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
