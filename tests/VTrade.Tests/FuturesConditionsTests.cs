using System;
using System.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VTrade.Tests
{
    public class FuturesConditionsTests
    {
        private readonly FuturesConditionsService conditions = FuturesGateway.Conditions;

        public FuturesConditionsTests()
        {
            FuturesGateway.Start();
            // The first position reply starts the reconciliation after which ticks are acted on.
            HsTradeFuturesClient.Instance.GetMsg((d, ok) => { }, MarketType.Futures, MsgType.Position, false);
            FuturesGateway.Server.Find(r => (int)r["RequestType"] == 6);
        }

        private Condition Tick(string id, decimal price, string symbol = "HSI2412")
        {
            Condition condition = conditions.AllCondition.First(c => c.ID == id);
            TradeServer.Until(() =>
            {
                FuturesGateway.Monitor.Tick(symbol, price);
                return condition.Status != ConditionStatus.UnTrigger;
            });
            return condition;
        }

        [Fact]
        public void StopLossAtItsPriceSendsTheCloseOrderAndEndsTriggeredWhenFilled()
        {
            var init = FuturesGateway.Server.Find(r => (int)r["RequestType"] == 1).Json;
            Assert.Equal("FT1", (string)init["Payload"][0]);

            string id = conditions.StopLoss("HSI2412", 2, 1, 20000m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 19950m, Symbol = "HSI2412" });
            Condition condition = Tick(id, 19940m);
            Assert.Equal(ConditionStatus.Triggering, condition.Status);
            var order = FuturesGateway.Server.Find(r => ((string)r["RequestId"]).EndsWith("|" + id)).Json;
            Assert.Equal((7, "FT1", "Order|HSI 2412|2|" + id), ((int)order["RequestType"], (string)order["Token"], (string)order["RequestId"]));
            Assert.Equal(new JArray("HSI 2412", 2, 19950m, 1, 0).ToString(), order["Payload"].ToString());

            TradeServer.Until(() => condition.OrderNumber != null);
            // The push subscriptions are made once the session is online, so the fill is repeated until one lands.
            TradeServer.Until(() =>
            {
                FuturesGateway.Server.Send(TradeServer.Push(102, new { Symbol = "HSI 2412", EntrustId = condition.OrderNumber, EntrustAmount = 1, DeliverAmount = 1, DeliverPrice = 19950m, Side = 2 }));
                return condition.Status == ConditionStatus.Tirggered;
            });
        }

        [Fact]
        public void ConditionBeyondTheOpenPositionIsInvalidatedWithoutAnOrder()
        {
            string id = conditions.StopLoss("HSI2412", 2, 3, 20000m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 19800m, Symbol = "HSI2412" });
            Assert.Equal(ConditionStatus.Invalid, Tick(id, 19790m).Status);
            Assert.False(FuturesGateway.Server.Received(r => ((string)r["RequestId"]).EndsWith("|" + id)));
        }

        [Fact]
        public void ACloseInFlightOnAnotherContractLeavesThisContractsWholePositionToClose()
        {
            string other = conditions.StopLoss("MHI2412", 2, 1, 20000m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 19700m, Symbol = "MHI2412" });
            Assert.Equal(ConditionStatus.Triggering, Tick(other, 19690m, "MHI2412").Status);

            string id = conditions.StopLoss("HSI2412", 2, 2, 20000m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 19700m, Symbol = "HSI2412" });
            Assert.Equal(ConditionStatus.Triggering, Tick(id, 19690m).Status);
        }
    }
}
