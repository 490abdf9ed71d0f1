using System;
using System.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;
using Xunit;

namespace VTrade.Tests
{
    public class StockConditionsTests
    {
        private readonly StockConditionsService conditions = StockGateway.Conditions;

        public StockConditionsTests()
        {
            StockGateway.Start();
            // The first position reply starts the reconciliation after which ticks are acted on.
            HsTradeClient.Instance.GetMsg((d, ok) => { }, MarketType.HK, MsgType.Position, false);
        }

        [Fact]
        public void StopLossOfALongPositionSendsTheSellAndEndsTriggeredWhenFilled()
        {
            // As the 止盈止损 dialog places it for the gateway's long 200 00700.HK: the close side is SELL.
            string id = conditions.StopLoss("00700.HK", 200, 100, 300m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 290m, Symbol = "00700.HK" });
            Condition condition = conditions.AllCondition.First(c => c.ID == id);
            StockGateway.Monitor.Tick("00700.HK", 295m);
            Assert.Equal(ConditionStatus.UnTrigger, condition.Status);
            TradeServer.Until(() =>
            {
                StockGateway.Monitor.Tick("00700.HK", 289.8m);
                return condition.Status != ConditionStatus.UnTrigger;
            });
            var order = StockGateway.Server.Find(r => ((string)r["requestId"]).EndsWith("-00700-2-" + id)).Json["data"]["placeOrder"];
            Assert.Equal((290m, 100, 2), ((decimal)order["price"], (int)order["qty"], (int)order["side"]));

            TradeServer.Until(() => condition.OrderNumber != null);
            // The gateway reports the fill twice: the order report (101) and the fill push (102).
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            StockGateway.Server.Send(TradeServer.Push(101, new { entrustNo = condition.OrderNumber, stockCode = "00700", side = 2, entrustPrice = 290m, entrustQty = 100, entrustStatus = 5, createTime = now, transactTime = now, cumQty = 100, lastPrice = 290m, lastQty = 100, success = true, rejectCode = "", rejectReason = "" }));
            StockGateway.Server.Send(TradeServer.Push(102, new { Symbol = "00700", EntrustSide = "卖", DeliverPrice = 290m, DeliverAmount = 100, DeliverTime = now, EntrustId = condition.OrderNumber, EntrustAmount = 100 }));
            TradeServer.Until(() => condition.Status == ConditionStatus.Tirggered);
        }

        /// <summary>
        /// A report that the stop-loss sell is partly filled leaves the condition in flight, for its fill to end it.
        /// </summary>
        [Fact]
        public void PartFillReportOfTheStopLossSellLeavesItInFlight()
        {
            string id = conditions.StopLoss("00700.HK", 200, 40, 300m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 280m, Symbol = "00700.HK" });
            Condition condition = conditions.AllCondition.First(c => c.ID == id);
            TradeServer.Until(() =>
            {
                StockGateway.Monitor.Tick("00700.HK", 279.8m);
                return condition.OrderNumber != null;
            });

            var partFills = new System.Collections.Concurrent.ConcurrentQueue<object>();
            HsTradeClient.Instance.GetMsg((d, ok) => { if ((d as EntrustPush)?.Status == "部分成交") partFills.Enqueue(d); }, MarketType.HK, MsgType.NotifyEntrust, true);
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var report = TradeServer.Push(101, new { entrustNo = condition.OrderNumber, stockCode = "00700", side = 2, entrustPrice = 280m, entrustQty = 40, entrustStatus = 4, createTime = now, transactTime = now, cumQty = 20, lastPrice = 280m, lastQty = 20, success = true, rejectCode = "", rejectReason = "" });
            // Pushes are handled one after the other: once the second report is handed on, the first one is through.
            StockGateway.Server.Send(report);
            StockGateway.Server.Send(report);
            TradeServer.Until(() => partFills.Count == 2);
            Assert.Equal(ConditionStatus.Triggering, condition.Status);
        }
    }
}
