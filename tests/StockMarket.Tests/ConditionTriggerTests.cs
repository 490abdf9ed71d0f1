using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GALMEZA.Service.Trade.Abstract;
using Xunit;

namespace StockMarket.Tests
{
    public class ConditionTriggerTests
    {
        [Fact]
        public void FuturesTosTriggerFiresWhenPriceTouchesOrCrossesTriggerPrice()
        {
            var trigger = new FuturesTosTrigger { TriggerPrice = 100m };
            Assert.False(trigger.IsTrigger(98m));
            Assert.False(trigger.IsTrigger(99.5m));
            Assert.True(trigger.IsTrigger(100.5m));
            Assert.False(trigger.IsTrigger(101m));
            Assert.True(trigger.IsTrigger(99m));
            Assert.True(new FuturesTosTrigger { TriggerPrice = 100m }.IsTrigger(100m));
        }

        [Fact]
        public void RestoredConditionsTriggerByKindDirectionAndPriceNearestFirst()
        {
            // Conditions as ConditionOperate restores them from Conditions.pg (Direction 0 BUY, 1 SELL; Status 0 UnTrigger, 2 Tirggered).
            var conditions = JsonConvert.DeserializeObject<List<Condition>>(@"[
                {ID:'tpB101', Name:'止盈单', Direction:0, Status:0, TriggerPrice:101},
                {ID:'tpB102', Name:'止盈单', Direction:0, Status:0, TriggerPrice:102},
                {ID:'tpB99',  Name:'止盈单', Direction:0, Status:0, TriggerPrice:99},
                {ID:'tpS98',  Name:'止盈单', Direction:1, Status:0, TriggerPrice:98},
                {ID:'tpS101', Name:'止盈单', Direction:1, Status:0, TriggerPrice:101},
                {ID:'slB100', Name:'止损单', Direction:0, Status:0, TriggerPrice:100},
                {ID:'slS100', Name:'止损单', Direction:1, Status:0, TriggerPrice:100},
                {ID:'slS97',  Name:'止损单', Direction:1, Status:0, TriggerPrice:97},
                {ID:'slSdone', Name:'止损单', Direction:1, Status:2, TriggerPrice:103}]");
            var model = new ConditionModel();
            model.AddConditions(conditions);

            var hit = model.GetTosTrrigerCondition(new MarketTriggerEventArgs("HSI2406", 100m)).Select(c => c.ID);

            Assert.Equal(new[] { "tpB102", "tpB101", "tpS98", "slB100", "slS100" }, hit);
        }
    }
}
