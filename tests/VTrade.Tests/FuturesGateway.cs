using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Market;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;

namespace VTrade.Tests
{
    /// <summary>
    /// HsTradeFuturesClient connected to a local stand-in of the futures gateway (one JSON object a
    /// line), with the futures conditions service joined to it as FrmBarv4 joins them. The gateway
    /// holds long HSI and MHI positions and numbers the orders it takes.
    /// </summary>
    internal static class FuturesGateway
    {
        public static readonly TradeServer Server;
        public static readonly FuturesConditionsService Conditions;
        public static readonly PriceMonitor Monitor = new PriceMonitor();
        private static int orderNo;

        static FuturesGateway()
        {
            Session.Start();
            Server = new TradeServer(int.Parse(ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_TradePort_Sim")), false) { Reply = Answer };
            var conditionOperate = new ConditionOperate(kind => Conditions);
            conditionOperate.SetConditionInfo(new ConditionInfo { UserID = "F1", TradeEnvironment = "1" });
            Conditions = new FuturesConditionsService((IFuturesMarketService)new FuturesQuotes().GetTransparentProxy(), Monitor, conditionOperate);
        }

        public static void Start()
        {
            TradeServer.Until(() => HsTradeFuturesClient.Instance.IsTradeOnline);
        }

        private static IEnumerable<object> Answer(JObject request)
        {
            switch ((int)request["RequestType"])
            {
                case 1:
                    return new[] { TradeServer.Answer(request, null, (string)request["Payload"][0] == "FT1" ? 0 : -1) };
                case 3:
                    return new[] { TradeServer.Answer(request, new[] { new { Symbol = "HSI 2412", StockName = "恒指2412", Side = 1, Amount = 2, CostPrice = 20000m, LastPrice = 20010m, MortgageFunds = 0m }, new { Symbol = "MHI 2412", StockName = "小恒指2412", Side = 1, Amount = 1, CostPrice = 20000m, LastPrice = 20010m, MortgageFunds = 0m } }) };
                case 4:
                case 6:
                    return new[] { TradeServer.Answer(request, new object[0]) };
                case 7:
                    return new[] { TradeServer.Answer(request, "E" + System.Threading.Interlocked.Increment(ref orderNo)) };
                default:
                    return new object[0];
            }
        }
    }

    /// <summary>
    /// Stands in for 016's futures quotes: best bid and ask of one level and the tick size.
    /// </summary>
    internal sealed class FuturesQuotes : RealProxy
    {
        public FuturesQuotes() : base(typeof(IFuturesMarketService))
        {
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            object result = null;
            switch (call.MethodName)
            {
                case "RequestLevel2":
                    result = new[] { new Level2 { Rank = 1, Side = SideType.Buy, Price = 19990f }, new Level2 { Rank = 1, Side = SideType.Sell, Price = 19991f } };
                    break;
                case "RequestFutureInfo":
                    result = new FutureInfo { CommodityTickSize = 1 };
                    break;
                case "SubscribeLevel2Async":
                    result = Task.FromResult<ISubscribeCert>(null);
                    break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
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
