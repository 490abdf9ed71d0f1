using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Trade.Abstract.Interface;
using Xunit;

namespace StockMarket.Tests
{
    public class ConditionTriggerTests
    {
        /// <summary>
        /// 005's condition service without 025's trade side, on a monitor that raises no ticks.
        /// </summary>
        private sealed class Conditions : ConditionService
        {
            public Conditions(IConditionOperate operate) : base(new Quiet(), operate) { }
            protected override void Monitor_TriggeredAsync(object sender, MarketTriggerEventArgs e) { }
            protected override void InvalidTriggering() { }

            private sealed class Quiet : IMarketMonitor
            {
                public event EventHandler<MarketTriggerEventArgs> Triggered { add { } remove { } }
                public void SetTriggerAsync(string symbol, ITosTrigger trigger) { }
            }
        }

        static ConditionTriggerTests()
        {
            // Under Mono the application data folder, where ConditionOperate keeps Conditions.pg, follows XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vt-conditions-" + Guid.NewGuid().ToString("N"))).FullName);
        }

        /// <summary>
        /// The service joined to ConditionOperate as FrmBarv4 joins them, for account A1 in environment 1.
        /// </summary>
        private static Conditions Join(out ConditionOperate operate)
        {
            Conditions conditions = null;
            operate = new ConditionOperate(kind => conditions);
            operate.SetConditionInfo(new ConditionInfo { UserID = "A1", TradeEnvironment = "1" });
            return conditions = new Conditions(operate);
        }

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

        [Fact]
        public void ConditionsSavedAfterFiveOClockFiveDaysAgoAreNotLoadedAtLogin()
        {
            // A save from after 17:00 five days ago was cleared at a 17:00 since, whatever the weekday and time now.
            var conditions = Join(out var operate);
            string saved = $"[{{UserID:'A1', Enviroment:'1', DateTime:'{DateTime.Today.AddDays(-5):yyyy-MM-dd}T18:00:00', ListCondition:[{{ID:'old', Symbol:'HSI2406', Status:0, TriggerPrice:19900}}]}}]";
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro", "Conditions.pg");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, saved);

            operate.LoadCondition();

            Assert.Empty(conditions.AllCondition);
        }

        [Fact]
        public void SameStopLossPlacedTwiceGivesTheStoredConditionWhichCanBeCancelled()
        {
            // The second order merges into the first, so the ID it returns is the stored one and cancels it.
            var conditions = Join(out _);
            string first = conditions.StopLoss("HSI2406", 1, 1, 20000m, TradeDirection.SELL, new FuturesTosTrigger { TriggerPrice = 19900m, Symbol = "HSI2406" });
            string again = conditions.StopLoss("HSI2406", 1, 2, 20000m, TradeDirection.SELL, new FuturesTosTrigger { TriggerPrice = 19900m, Symbol = "HSI2406" });

            Assert.Equal(first, again);
            Assert.True(conditions.CancleOne(again));
        }
    }
}
