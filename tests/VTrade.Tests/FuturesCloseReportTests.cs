using System.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;
using Xunit;

namespace VTrade.Tests
{
    public class FuturesCloseReportTests
    {
        [Fact]
        public void TakeProfitWhoseCloseOrderIsReportedFilledEndsTriggered()
        {
            var conditions = FuturesGateway.Conditions;
            FuturesGateway.Start();
            HsTradeFuturesClient.Instance.GetMsg((d, ok) => { }, MarketType.Futures, MsgType.Position, false);
            FuturesGateway.Server.Find(r => (int)r["RequestType"] == 6);

            string id = conditions.TakeProfit("HSI2412", 2, 1, 20000m, TradeDirection.SELL, new FuturesTosTrigger { Type = ConditionEntrustType.LIMIT_PRICE, TriggerPrice = 20050m, Symbol = "HSI2412" });
            Condition condition = conditions.AllCondition.First(c => c.ID == id);
            TradeServer.Until(() =>
            {
                FuturesGateway.Monitor.Tick("HSI2412", 20060m);
                return condition.OrderNumber != null;
            });
            // As the futures gateway reports a fill: the order report with its filled status, then the fill.
            TradeServer.Until(() =>
            {
                FuturesGateway.Server.Send(TradeServer.Push(101, new { Symbol = "HSI 2412", EntrustId = condition.OrderNumber, Status = "已成", EntrustAmount = 1, Side = 2 }));
                FuturesGateway.Server.Send(TradeServer.Push(102, new { Symbol = "HSI 2412", EntrustId = condition.OrderNumber, EntrustAmount = 1, DeliverAmount = 1, DeliverPrice = 20050m, Side = 2 }));
                return condition.Status != ConditionStatus.Triggering;
            });
            Assert.Equal(ConditionStatus.Tirggered, condition.Status);
        }
    }
}
