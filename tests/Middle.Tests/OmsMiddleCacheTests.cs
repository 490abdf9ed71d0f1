using GALMEZA.Service.ProOmsMiddle.DealerBossCompair;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.Model.Strategy;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.BossModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace Middle.Tests
{
    public class OmsMiddleCacheTests
    {
        class RecordingManageServer : IProOmsMiddleManageServer
        {
            public List<Tuple<OmsMiddleRequestType, object>> sent = new List<Tuple<OmsMiddleRequestType, object>>();

            public void SendDataToOmsMiddle(OmsMiddleRequestType requestType, object payload, Action<object, object> action = null)
            {
                sent.Add(Tuple.Create(requestType, payload));
            }
        }

        [Fact]
        public void CanCancelCache_KeepsOnlyReportedOrders_AndReplacesByEntrustNo()
        {
            var cache = new ProOmsMiddleDataCacheServer().dealerMiddelCanCancelCache;
            cache.AddOrUpdateCacheData(new HscEntrust { entrustNo = "1", clientId = "c", stockCode = "00700.HK", entrustStatus = (int)OrdStatus.REPORTED });
            cache.AddOrUpdateCacheData(new HscEntrust { entrustNo = "2", clientId = "c", stockCode = "00005.HK", entrustStatus = (int)OrdStatus.REPORTED });
            Assert.Equal(2, cache.GetData().Count);

            // The same order leaving the reported state is dropped.
            cache.AddOrUpdateCacheData(new HscEntrust { entrustNo = "1", clientId = "c", stockCode = "00700.HK", entrustStatus = (int)OrdStatus.ALL_CANCELED });
            Assert.Equal("2", Assert.Single(cache.GetData()).entrustNo);
        }

        [Fact]
        public void StrategyCache_IgnoresDuplicates_NewestFirst_WithDescription()
        {
            var cache = new ProOmsMiddleDataCacheServer().quantStrategyDataCache;
            var t = new DateTime(2024, 1, 2, 10, 0, 0);
            cache.AddOrUpdateDatas(new List<StrategyResoult>
            {
                new StrategyResoult { strategyType = 1, stockCode = "00700.HK", dateTime = t },
                new StrategyResoult { strategyType = 1, stockCode = "00700.HK", dateTime = t, stockName = "dup" },
                new StrategyResoult { strategyType = 1, stockCode = "00005.HK", dateTime = t.AddMinutes(1) },
            });
            Assert.Equal(new[] { "00005.HK", "00700.HK" }, cache.cacheDatas.ConvertAll(a => a.stockCode));
            Assert.Null(cache.cacheDatas[1].stockName);
            Assert.Equal("A股异动", cache.cacheDatas[0].strategyTypeDesc);
        }

        [Fact]
        public void DealerBossCompair_ResendsWholeListOnlyWhenBossLacksAStock()
        {
            var cache = new ProOmsMiddleDataCacheServer();
            cache.dealerMiddelPositionCache.AddOrUpdateCacheData(new List<HscPositin>
            {
                new HscPositin { stockCode = "00700.HK", clientId = "c", longQty = 100 },
                new HscPositin { stockCode = "00005.HK", clientId = "c", longQty = 0 },
            });
            cache.bossPositionStockCache.AddOrUpdateBossPositionStocksDic(new List<BossPositionStock> { new BossPositionStock { stockCode = "00700.HK", longQty = 100 } });
            cache.dealerMiddelCanCancelCache.AddOrUpdateCacheData(new List<HscEntrust>
            {
                new HscEntrust { entrustNo = "9", clientId = "c", stockCode = "00388.HK", entrustStatus = (int)OrdStatus.REPORTED },
            });
            cache.bossCanCancelStockCache.AddOrUpdateBossCanCancelStocksDic(new List<BossCanCancelStock>());
            var manage = new RecordingManageServer();
            var server = new DealerBossCompairServer(manage, cache);

            typeof(DealerBossCompairServer).GetMethod("DealerBossCompairRefrush", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, new object[] { null });

            var sent = Assert.Single(manage.sent);
            Assert.Equal(OmsMiddleRequestType.canCancelEntrusts, sent.Item1);
            Assert.Same(cache.dealerMiddelCanCancelCache.GetData(), sent.Item2);
        }

        [Fact]
        public void TraderPositionFloatsByTheLastPriceOverTheAveragePrice()
        {
            var position = new TradersManage { Amount = 200, CostPrice = 2000m, LastPrice = 12.5m };
            ((TradePositionC)position).AvgPrice = 10m;

            Assert.Equal("500.00", position.Fee);
        }
    }
}
