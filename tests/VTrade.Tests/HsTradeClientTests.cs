using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using Xunit;

namespace VTrade.Tests
{
    public class HsTradeClientTests
    {
        private readonly HsTradeClient client;

        public HsTradeClientTests()
        {
            StockGateway.Start();
            client = HsTradeClient.Instance;
        }

        private static (object Data, object Ok) Call(Action<Action<object, object>> request)
        {
            var reply = new TaskCompletionSource<(object, object)>();
            request((data, ok) => reply.TrySetResult((data, ok)));
            Assert.True(reply.Task.Wait(TradeServer.Wait), "no reply");
            return reply.Task.Result;
        }

        [Fact]
        public void InitIsALengthPrefixedJsonFrameAndLoadsTheDaysEntrusts()
        {
            var init = StockGateway.Server.Find(r => (int)r["requestType"] == 1);
            Assert.Equal(init.Raw.Length - 4, BitConverter.ToInt32(init.Raw, 0));
            Assert.Equal("T1", (string)init.Json["token"]);
            Assert.Equal("ch1", (string)init.Json["data"]["channelName"]);
            Assert.Equal(ConnectionState.Open, client.State);

            var page = StockGateway.Server.Find(r => (string)r["requestId"] == "RealEntrust").Json;
            Assert.Equal((5, 200, 1), ((int)page["requestType"], (int)page["data"]["pageSize"], (int)page["data"]["pageNo"]));
            TradeServer.Until(() => TradeCacheService.Instance.entrusts.Any(e => e.EntrustId == "90001"));
            Entrust entrust = TradeCacheService.Instance.entrusts.First(e => e.EntrustId == "90001");
            Assert.Equal(("00005.HK", "买", "已报", 60.5m, 400), (entrust.Symbol, entrust.BuyOrSell, entrust.EntrustState, entrust.EntrustPrice, entrust.EntrustVolume));
            Assert.Contains(TradeCacheService.Instance.canCancelEntrusts, e => e.EntrustId == "90001");
        }

        [Fact]
        public void FundsAndPositionRepliesReachTheCallerOfTheirRequestId()
        {
            var funds = (Funds)Call(cb => client.GetMsg(cb, MarketType.HK, MsgType.Funds, false)).Data;
            Assert.Equal(100000m, funds.AssetBalance);
            Assert.True(funds.FrozenBalance >= 60.5m * 400);

            List<Position> pushed = null;
            client.PositionPush += (s, p) => pushed = p;
            var positions = (List<Position>)Call(cb => client.GetMsg(cb, MarketType.HK, MsgType.Position, false)).Data;
            Position position = Assert.Single(positions);
            Assert.Equal(("00700.HK", 200, 300m), (position.Symbol, position.Volume, position.CostPrice));
            Assert.Same(positions, pushed);
            var request = StockGateway.Server.Find(r => ((string)r["requestId"]).StartsWith("Position__A1_")).Json;
            Assert.Equal((3, 1000, "T1"), ((int)request["requestType"], (int)request["data"]["pageSize"], (string)request["token"]));
        }

        [Fact]
        public void OrderGetsItsEntrustNumberAndThePush101ReachesSubscribers()
        {
            var pushes = new List<EntrustPush>();
            Action<object, object> onPush = (data, ok) => { lock (pushes) { pushes.Add((EntrustPush)data); } };
            client.GetMsg(onPush, MarketType.HK, MsgType.NotifyEntrust, true);

            var reply = (OrderResponse)Call(cb => client.GetMsg(cb, MarketType.HK, MsgType.Order, false, "00388.HK", 300.2m, 100, 1)).Data;
            var order = StockGateway.Server.Find(r => (string)r["requestId"] == reply.RequestId).Json;
            Assert.Equal((7, "00388", 300.2m, 100, 1, (int)OrderType.Limited), ((int)order["requestType"], (string)order["data"]["placeOrder"]["securityId"], (decimal)order["data"]["placeOrder"]["price"], (int)order["data"]["placeOrder"]["qty"], (int)order["data"]["placeOrder"]["side"], (int)order["data"]["placeOrder"]["orderType"]));
            Assert.EndsWith("-00388-1", reply.RequestId);

            TradeServer.Until(() => { lock (pushes) { return pushes.Any(p => p.EntrustId == reply.EntrustId); } });
            client.RemovePushMsg(onPush);
            EntrustPush push = pushes.First(p => p.EntrustId == reply.EntrustId);
            Assert.Equal(("00388.HK", EntrustSide.buy, "已报", 100), (push.Symbol, push.EntrustSide, push.Status, push.EntrustAmount));
        }

        [Fact]
        public void OpeningOrdersWaitForTheRegionCheckWhileClosingOrdersGoOut()
        {
            VTradeLogin.GetInstance().strategyNoAccount.checkip = true;
            try
            {
                client.GetMsg((d, ok) => { }, MarketType.HK, MsgType.Order, false, "01810.HK", 12.5m, 400, (int)EntrustSide.buy);
                ErrorMsg refused = SqliteStorage.Instance.GetErrorMsg("A1", "1", 1, 50).First(m => m.Symbol == "01810");
                Assert.Equal(("开仓", "合规检测未初始化"), (refused.OperateType, refused.Msg));

                client.GetMsg((d, ok) => { }, MarketType.HK, MsgType.Order, false, "01810.HK", 12.5m, 400, (int)EntrustSide.sell);
                StockGateway.Server.Find(r => ((string)r["requestId"]).EndsWith("-01810-2"));
                Assert.False(StockGateway.Server.Received(r => ((string)r["requestId"]).EndsWith("-01810-1")));
            }
            finally
            {
                VTradeLogin.GetInstance().strategyNoAccount.checkip = false;
            }
        }

        [Fact]
        public void KickOffPushAndCodeMinus2RaiseTradeKickOffLine()
        {
            var kicks = new List<object>();
            EventHandler onKick = (sender, e) => { lock (kicks) { kicks.Add(sender); } };
            client.TradeKickOffLine += onKick;
            try
            {
                StockGateway.Server.Send(TradeServer.Push(201, null));
                StockGateway.Server.Send(new { RequestType = 2, ResponseCode = -2, ResponseType = 2, RequestId = "", ResponseMsg = "elsewhere" });
                TradeServer.Until(() => { lock (kicks) { return kicks.Count == 2; } });
                Assert.Equal(new object[] { "登陆被挤下线", "交易登陆被挤下线" }, kicks);
            }
            finally
            {
                client.TradeKickOffLine -= onKick;
            }
        }
    }
}
