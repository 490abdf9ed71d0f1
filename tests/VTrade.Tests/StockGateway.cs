using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;

namespace VTrade.Tests
{
    /// <summary>
    /// One HsTradeClient (a process-wide singleton) connected to a local stand-in of the stock
    /// gateway, which answers from its own small book: cash, one position and the day's entrusts.
    /// The stock conditions service is joined to it as FrmBarv4 joins them, before the session opens.
    /// </summary>
    internal static class StockGateway
    {
        public static readonly TradeServer Server;
        public static readonly StockConditionsService Conditions;
        public static readonly PriceMonitor Monitor = new PriceMonitor();

        private static readonly List<JObject> entrusts = new List<JObject>
        {
            JObject.FromObject(new { entrustNo = "90001", stockCode = "00005", stockName = "汇丰控股", side = 1, entrustPrice = 60.5m, entrustQty = 400, entrustStatus = 3, orderType = 3, entrustTime = "2024-06-03 09:31:00", deliverPrice = 0m, deliverQty = 0, deliverFee = 0m })
        };
        private static readonly object[] positions = { new { stockCode = "00700", stockName = "腾讯控股", longQty = 200, costValue = 60000m } };
        private const decimal Cash = 100000m;

        static StockGateway()
        {
            Session.Start();
            Server = new TradeServer(int.Parse(ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort_Sim")), true) { Reply = Answer };
            // The node list HsMarket would read from H1, on a closed port: the service starts without quotes.
            MarketConfigServer.Instance.minDelayServers = new[] { "pc-platform-socket", "pro-pc-hq-socket", "pro-pc-hq-push-socket" }
                .Select(code => new global::Server { serverCode = code, urls = new List<Url> { new Url { host = "127.0.0.1", ip = "127.0.0.1", port = "9" } } }).ToList();
            var conditionOperate = new ConditionOperate(kind => Conditions);
            conditionOperate.SetConditionInfo(new ConditionInfo { UserID = "A1", TradeEnvironment = "1" });
            Conditions = new StockConditionsService(Monitor, conditionOperate);
            HsTradeClient.Instance.StartServer();
        }

        public static void Start()
        {
            TradeServer.Until(() => HsTradeClient.Instance.IsTradeOnline);
        }

        private static IEnumerable<object> Answer(JObject request)
        {
            JToken data = request["data"];
            switch ((int)request["requestType"])
            {
                case 1:
                    return new[] { TradeServer.Answer(request, null, (string)request["token"] == "T1" ? 0 : -1) };
                case 2:
                    decimal frozen = entrusts.Where(e => (int)e["side"] == 1 && (int)e["entrustStatus"] == 3).Sum(e => (decimal)e["entrustPrice"] * (int)e["entrustQty"]);
                    return new[] { TradeServer.Answer(request, new { enableBalance = Cash - frozen, frozenBalance = frozen, buyingPower = Cash - frozen, dayClosePositionProfit = 0m, prevMarketValue = 60000m }) };
                case 3:
                    return new[] { TradeServer.Answer(request, positions) };
                case 5:
                    int size = (int)data["pageSize"], page = (int)data["pageNo"];
                    lock (entrusts)
                    {
                        var list = entrusts.Skip((page - 1) * size).Take(size).ToList();
                        return new[] { TradeServer.Answer(request, new { totalCount = entrusts.Count, pageNo = page, nextPage = entrusts.Count > page * size ? page + 1 : 0, dataList = list }) };
                    }
                case 7:
                    JToken order = data["placeOrder"];
                    JObject entrust;
                    lock (entrusts)
                    {
                        entrust = JObject.FromObject(new { entrustNo = (90001 + entrusts.Count).ToString(), stockCode = (string)order["securityId"], stockName = "", side = (int)order["side"], entrustPrice = (decimal)order["price"], entrustQty = (int)order["qty"], entrustStatus = 3, orderType = (int)order["orderType"], entrustTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), deliverPrice = 0m, deliverQty = 0, deliverFee = 0m });
                        entrusts.Add(entrust);
                    }
                    return new[] { TradeServer.Answer(request, new { entrustNo = entrust["entrustNo"] }), TradeServer.Push(101, OrderPush(entrust)) };
                default:
                    return new object[0];
            }
        }

        /// <summary>
        /// Order report (ResponseType 101) of a reported entrust.
        /// </summary>
        private static object OrderPush(JObject entrust)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return new { entrustNo = entrust["entrustNo"], stockCode = entrust["stockCode"], side = entrust["side"], entrustPrice = entrust["entrustPrice"], entrustQty = entrust["entrustQty"], entrustStatus = entrust["entrustStatus"], createTime = now, transactTime = now, cumQty = 0, lastPrice = 0m, lastQty = 0, success = true, rejectCode = "", rejectReason = "" };
        }
    }
}
