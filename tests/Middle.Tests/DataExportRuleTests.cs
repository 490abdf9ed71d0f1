using GALMEZA.AutoSellTest;
using GALMEZA.ChineseBrokerCompliance;
using GALMEZA.Service.AutoSell;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Map.HS.HK;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Runtime.Serialization;
using Xunit;
using FutureInfo = GALMEZA.FutureMarket.Protubuf.FutureInfo;

namespace GALMEZA.AutoSellTest
{
    /// <summary>
    /// Trade service that records the auto-sell orders handed to it.
    /// </summary>
    class RecordingTradeMsg : ITradeMsg
    {
        public List<object[]> autoSellOrders = new List<object[]>();
        public bool isStopOrder { get; set; }
        public ConnectionState State { get; set; }
        public event EventHandler<ConnectionState> StateChange;
        public event EventHandler Reconnect;
        public GetEntrustDataIncomingEvent getEntrustDataIncoming { get; set; }
        public GetPositionDataIncomingEvent getPositionDataIncomingEvent { get; set; }
        public IPEndPoint addressHouseTrade { get; set; }
        public IIpCheckServer ipCheckServer { get; set; }
        public ISymbolDataService symbolDataService { get; set; }
        public void StartServer() { }
        public void GetMsg(Action<object, object> action, MarketType area, MsgType type, bool isNotify, params object[] param) { }
        public void RemovePushMsg(Action<object, object> action) { }
        public void SubscribeMsg(Action<object, object> action, MarketType area, MsgType type) { }

        public void PlaceAutoSellOrder(Action<object, object> action, MarketType area, string stockCode, string entrustNo, decimal entrustPrice, AutoSellStatus autoSellStatus, OrderFrmType orderFrmType, TriggerStatus triggerStatus)
        {
            autoSellOrders.Add(new object[] { area, stockCode, entrustNo, entrustPrice, autoSellStatus, orderFrmType, triggerStatus });
        }
    }
}

namespace Middle.Tests
{
    /// <summary>
    /// The services' constructors start the market and trade links; the rules are reached on
    /// objects built without them, with the fields their constructors would set.
    /// </summary>
    public class DataExportRuleTests
    {
        static T Bare<T>(params object[] fieldValues)
        {
            T obj = (T)FormatterServices.GetUninitializedObject(typeof(T));
            for (int i = 0; i < fieldValues.Length; i += 2)
            {
                typeof(T).GetField((string)fieldValues[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, fieldValues[i + 1]);
            }
            return obj;
        }

        static void ReceiveTos(MarketMonitorService service, string symbol, params string[] priceAndType)
        {
            var list = new List<Tos>();
            for (int i = 0; i < priceAndType.Length; i += 2)
            {
                list.Add(new Tos { Price = priceAndType[i], TrdType = priceAndType[i + 1] });
            }
            typeof(MarketMonitorService).GetMethod("ReceiveTos", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { list, symbol });
        }

        [Fact]
        public void PriceWarn_FiresOnceWhenATradeCrossesThePrice_IgnoringXTrades()
        {
            var tosDic = new ConcurrentDictionary<string, Tos>();
            var service = Bare<MarketMonitorService>("tosDic", tosDic);
            var crossed = new PriceReachWarn { id = 1, symbol = "00700.HK", warnPrice = 10.10m, isOpen = true };
            var notCrossed = new PriceReachWarn { id = 2, symbol = "00700.HK", warnPrice = 10.25m, isOpen = true };
            service.priceReachWarns = new List<PriceReachWarn> { crossed, notCrossed };
            var reached = new BlockingCollection<PriceReachWarn>();
            service.priceWarnReachEvent += (s, e) => reached.Add((PriceReachWarn)s);

            ReceiveTos(service, "00700.HK", "10.00", "");
            SpinWait.SpinUntil(() => tosDic.ContainsKey("00700.HK"), 5000);
            Assert.Empty(reached);

            ReceiveTos(service, "00700.HK", "10.30", "X", "10.20", "");
            Assert.True(reached.TryTake(out PriceReachWarn warn, 5000));
            Assert.Same(crossed, warn);
            Assert.False(crossed.isOpen);
            Assert.False(reached.TryTake(out warn, 300));
            Assert.True(notCrossed.isOpen);
        }

        [Fact]
        public void PriceWarn_OpensOneWindowWhenTheCrossingArrivesOnSeveralPushesAtOnce()
        {
            // The TOS, TOSBatchAf and TOSBatchBf subscriptions hand the same trade to three pool
            // threads at once; each round lets them judge it together.
            var tosDic = new ConcurrentDictionary<string, Tos>();
            var service = Bare<MarketMonitorService>("tosDic", tosDic);
            var warn = new PriceReachWarn { id = 1, symbol = "00700.HK", warnPrice = 10.10m };
            service.priceReachWarns = new List<PriceReachWarn> { warn };
            int fired = 0, roundsWithMore = 0;
            service.priceWarnReachEvent += (s, e) => Interlocked.Increment(ref fired);
            var judge = typeof(MarketMonitorService).GetMethod("JudgeShowL2", BindingFlags.NonPublic | BindingFlags.Instance);
            var trade = new Tos { Price = "10.20", TrdType = "" };
            using (var together = new Barrier(3, b =>
            {
                roundsWithMore += fired > 1 ? 1 : 0;
                fired = 0;
                warn.isOpen = true;
                tosDic["00700.HK"] = new Tos { Price = "10.00", TrdType = "" };
            }))
            {
                var pushes = new Thread[3];
                for (int t = 0; t < pushes.Length; t++)
                {
                    pushes[t] = new Thread(() =>
                    {
                        for (int round = 0; round < 300; round++)
                        {
                            together.SignalAndWait();
                            judge.Invoke(service, new object[] { "00700.HK", trade });
                        }
                        together.SignalAndWait();
                    });
                    pushes[t].Start();
                }
                foreach (var push in pushes)
                {
                    push.Join();
                }
            }
            Assert.Equal(0, roundsWithMore);
        }

        [Fact]
        public void FuturesPosition_TheLongAndTheShortOfOneContractBothTakeTheNewPrice()
        {
            // A hedged contract: the price push reprices both legs, not only the first one.
            var info = Bare<FuturesCurrentInfo>("lockUpdataFPositionPrice", new object());
            var held = new Position { Symbol = "HSI 2406", Side = 1, Volume = 1 };
            var sold = new Position { Symbol = "HSI 2406", Side = 2, Volume = 1 };
            info.FPosition = new List<Position> { held, sold };
            info.futureInfoList = new List<FutureInfo> { new FutureInfo { Symbol = "HSI2406", ContractSize = 50, InitialMargin = 1000 } };

            info.UpdataFPositionPrice("HSI 2406", 20000m);

            Assert.Equal((20000m, 1000000m), (held.NewestPrice, held.MarketValue));
            Assert.Equal((20000m, 1000000m), (sold.NewestPrice, sold.MarketValue));
        }

        [Fact]
        public void L2AutoSell_PlacesTheSellOnlyForAReportedBuyWithAWaitingOrder()
        {
            var cache = new L2AutoSellCacheService();
            cache.mapL2AutoSell.AddAutoSellFistWaitCommitDic("r1", "00700.HK", 300.2m, 100);
            cache.mapL2AutoSell.UpdateEntrustIdToAutoSellFistWaitCommitDic("r1", "5001");
            var trade = new RecordingTradeMsg();
            var server = Bare<L2AutoSellPlaceOrderServer>("l2AutoSellCacheService", cache, "StockTradeMsg", trade);

            server.SendAutoSellOrder((int)EntrustSide.sell, OrdStatus.REPORTED, "5001");
            server.SendAutoSellOrder((int)EntrustSide.buy, OrdStatus.ALL_FINISHED, "5001");
            server.SendAutoSellOrder((int)EntrustSide.buy, OrdStatus.REPORTED, "5002");
            Assert.Empty(trade.autoSellOrders);

            server.SendAutoSellOrder((int)EntrustSide.buy, OrdStatus.REPORTED, "5001");
            Assert.Equal(new object[] { MarketType.HK, "00700.HK", "5001", 300.2m, AutoSellStatus.Reported, OrderFrmType.L2, TriggerStatus.NoTriggered }, Assert.Single(trade.autoSellOrders));
        }

        [Fact]
        public void L2AutoSell_AWaitingOrderWhoseBuyGotNoEntrustNumberIsDroppedAfterFourSeconds()
        {
            var cache = new L2AutoSellCacheService();
            cache.mapL2AutoSell.AddAutoSellFistWaitCommitDic("r1", "00700.HK", 300.2m, 100);
            // the buy's reply carried no entrust number
            cache.mapL2AutoSell.UpdateEntrustIdToAutoSellFistWaitCommitDic("r1", null);
            cache.mapL2AutoSell.autoSellFistWaitCommitDic["r1"].sendBuyOrderTime = DateTime.Now.AddSeconds(-5);
            // no auto-sell records yet, and none of CurrentInfo's market requests
            typeof(CurrentInfo).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, FormatterServices.GetUninitializedObject(typeof(CurrentInfo)));
            var server = Bare<L2AutoSellPlaceOrderServer>("l2AutoSellCacheService", cache, "StockTradeMsg", new RecordingTradeMsg(), "vTradeLogin", VTradeLogin.GetInstance(),
                "CheckNoResponseAutoSellOrderObj", new object(), "RemoveAutoSellFistWaitCommitByRecordObj", new object());

            server.CheckNoResponseAutoSellOrder();

            Assert.Empty(cache.mapL2AutoSell.autoSellFistWaitCommitDic);
        }
    }
}
