using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Model;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.StockLibrary;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.FrmCommon;
using VTradePro.UI.Component;
using Xunit;

namespace App.Tests
{
    public class ConditionTabTests
    {
        [Fact]
        public void TradeInfoConditionTabListsAStoredConditionOrderAndSwitchesItOn()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // A pending condition order from an earlier start: it comes back switched off.
                var order = StoreOrder();

                OnConditionTab(position => SessionJobsTests.Click(position, 173, 128));  // 启用 on its row
                Assert.True(CodTrade.Instance.ConditionOrders.Single(o => o.OrderNo == order.OrderNo).IsStart);
            });
        }

        [Fact]
        public void DeletingAConditionOrderPlacedInThisRunStopsWatchingIt()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // Placed from 工具箱 → 条件单 before 交易信息 opens: stored, switched on and watched.
                var order = StoreOrder();
                order.IsCreate = order.IsStart = true;
                CodTrade.Instance.ConditionOrders.Add(order);

                OnConditionTab(position => SessionJobsTests.Click(position, 229, 128));  // the delete column of its row
                Assert.DoesNotContain(order, CodTrade.Instance.ConditionOrders);
            });
        }

        [Fact]
        public void ConditionOrderCountsTheBookSizeInSharesWhateverItsSuffix()
        {
            // As the program joins CodTrade: the condition orders' symbols subscribed for L2, each push checked.
            var market = new L2Market();
            var buy = new StockOrder { OrderType = "条件单", StockCode = "09988.HK", BuyOrSell = "买", Level = 1, ConditionStockNum = 5000, Price = 80, StockNum = 100, IsStart = true };
            var sell = new StockOrder { OrderType = "条件单", StockCode = "09988.HK", BuyOrSell = "卖", Level = 1, ConditionStockNum = 2000000, Price = 80, StockNum = 100, IsStart = true };
            CodTrade.Instance.ConditionOrders.Add(buy);
            CodTrade.Instance.ConditionOrders.Add(sell);
            CodTrade.Instance.EntrustL2(market, HsTradeClient.Instance);
            Assert.Single(market.Symbols.Split(','), s => s == "09988.HK");  // two orders on one code, subscribed once

            market.Push(new List<L2> { new L2 { Level = 1, AskSize = "800", BidSize = "1.7K" } }, "09988.HK");
            Assert.False(buy.IsOrder);   // 800 shares, below 5,000
            Assert.False(sell.IsOrder);  // 1,700 shares, below 2,000,000
            market.Push(new List<L2> { new L2 { Level = 1, AskSize = "5K", BidSize = "2.5M" } }, "09988.HK");
            Assert.True(buy.IsOrder);
            Assert.True(sell.IsOrder);
        }

        [Fact]
        public void StopLossFiresOnceTheLossReachesItsRatio()
        {
            // As the program joins CodTrade: the take-profit/stop-loss orders' symbols subscribed for TOS, each trade checked.
            var market = new L2Market();
            var stop = new StockOrder { OrderType = "止损单", StockCode = "02800.HK", Ratio = -5, CostPrice = 100, Price = 94, StockNum = 100, IsStart = true };
            CodTrade.Instance.OrderInfos.Add(stop);
            CodTrade.Instance.EntrustTos(market, HsTradeClient.Instance);

            market.Push(new List<Tos> { new Tos { Price = "97" } }, "02800.HK");
            Assert.False(stop.IsOrder);  // 3% down, short of the 5% stop
            market.Push(new List<Tos> { new Tos { Price = "95" } }, "02800.HK");
            Assert.True(stop.IsOrder);
        }

        /// <summary>
        /// The market side of CodTrade: hands each L2 or TOS push to the subscriber, as the market client does.
        /// </summary>
        private class L2Market : IMarketMsg
        {
            private Action<object, object> subscriber;
            public string Symbols;
            public ConcurrentDictionary<string, decimal> tosCachDic { get; set; }
            public ITellezaSubscribeClient subscribeClient { get; set; }
            public ConcurrentDictionary<string, HKStockInfo> basicDataCachDic { get; set; }
            public void GetMsg(Action<object, object> action, MarketType area, string symbol, MsgType type) { }
            public ISubscribeCert SubscribeMsg(Action<object, object> action, MarketType area, string symbols, MsgType type, ISubscribeCert cert = null)
            {
                subscriber = action;
                Symbols = symbols;
                return cert;
            }
            public void GetChartMsg(Action<object, object> action, MarketType area, string symbol, MsgType type, int SymbolType, FqType fqType = FqType.Prev, int limit = 0, int offset = 0) { }
            public void UnsubscribMsg(ISubscribeCert cert) { }
            public void Push(object batch, string symbol) => subscriber(batch, symbol);
        }

        /// <summary>
        /// The only stored condition order of account T18; its size condition is never met, so it does not fire.
        /// </summary>
        private static StockOrder StoreOrder()
        {
            UserPrm.SysLoginAccount = "T18";
            SqliteStorage.Instance.GetStockOrders("T18").ToList().ForEach(o => SqliteStorage.Instance.DelStockOrder(o.OrderNo));
            var order = new StockOrder { OrderType = "条件单", StockCode = "00700.HK", BuyOrSell = "买", Level = 1, ConditionStockNum = int.MaxValue, Price = 500, StockNum = 100 };
            SqliteStorage.Instance.AddStockOrder(order, "T18");
            return order;
        }

        /// <summary>
        /// Opens 交易信息 as the program builds it, shows its 条件单 tab and does what is given there.
        /// </summary>
        private static void OnConditionTab(System.Action<FrmPosition> act)
        {
            var provider = SessionJobsTests.Initialize();
            SessionJobsTests.LogInToHk();
            using (var position = provider.GetRequiredService<FrmPosition>())
            {
                position.Show();
                position.Refresh();
                SessionJobsTests.Click(position, 618, 74);  // the 条件单 tab
                position.Refresh();
                act(position);
            }
        }
    }
}
