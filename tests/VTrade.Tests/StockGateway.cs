using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;

namespace VTrade.Tests
{
    /// <summary>
    /// One HsTradeClient (a process-wide singleton) logged in on the simulation platform against a
    /// local stand-in gateway, with the stock conditions service joined to it as FrmBarv4 joins them.
    /// The gateway answers from its own small book: cash, one position and the day's entrusts.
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
            string appData = Path.Combine(Path.GetTempPath(), "vt-vtrade-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            ConfigHelper.InitConfigService();

            VTradeLogin login = VTradeLogin.GetInstance();
            login.Platform = "1";
            login.Account = "A1";
            login.LoginToken = "T1";
            login.lastLoginTime = DateTime.Now;
            login.channelInfo = new ChannelInfo { channelName = "ch1" };
            login.strategyNoAccount = new StrategyNoAccount { checkip = false, checkvpn = false };
            login.HKStockPermission = true;

            Server = new TradeServer(int.Parse(ConfigHelper.GetConfig("VTrade", "VTrade_Trade_TradePort_Sim")), true) { Reply = Answer };
            var conditionOperate = new ConditionOperate(kind => Conditions);
            conditionOperate.SetConditionInfo(new ConditionInfo { UserID = "A1", TradeEnvironment = "1" });
            Conditions = new StockConditionsService(Monitor, conditionOperate);
            HsTradeClient.Instance.StartServer();
            TradeServer.Until(() => HsTradeClient.Instance.IsTradeOnline);
        }

        public static void Start()
        {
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
                    return new[] { TradeServer.Answer(request, new { entrustNo = entrust["entrustNo"] }), TradeServer.Push(101, OrderPush(entrust, 3, 0, 0m)) };
                default:
                    return new object[0];
            }
        }

        /// <summary>
        /// Order report (ResponseType 101) of an entrust in the given status.
        /// </summary>
        public static object OrderPush(JObject entrust, int status, int lastQty, decimal lastPrice)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return new { entrustNo = entrust["entrustNo"], stockCode = entrust["stockCode"], side = entrust["side"], entrustPrice = entrust["entrustPrice"], entrustQty = entrust["entrustQty"], entrustStatus = status, createTime = now, transactTime = now, cumQty = lastQty, lastPrice = lastPrice, lastQty = lastQty, success = true, rejectCode = "", rejectReason = "" };
        }

        public static JObject Entrust(string entrustNo)
        {
            lock (entrusts)
            {
                return entrusts.Single(e => (string)e["entrustNo"] == entrustNo);
            }
        }
    }

    /// <summary>
    /// Raises the market ticks that 005's monitors raise from TOS pushes.
    /// </summary>
    internal sealed class PriceMonitor : IMarketMonitor
    {
        public event EventHandler<MarketTriggerEventArgs> Triggered;

        public void SetTriggerAsync(string symbol, ITosTrigger trigger)
        {
        }

        public void Tick(string symbol, decimal price)
        {
            Triggered?.Invoke(this, new MarketTriggerEventArgs(symbol, price));
        }
    }
}
