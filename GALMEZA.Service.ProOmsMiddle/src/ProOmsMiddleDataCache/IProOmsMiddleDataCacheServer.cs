/*
 * Groups the shared caches that the middle service reads and writes: boss-side stock dictionaries,
 * dealer position and cancelable-order caches, strategy signals, and a separate list of dealer
 * cancelable entrusts. DealerBossCompairServer compares the dealer caches with the boss
 * dictionaries through this interface.
 */
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.BossCachData;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.Strategy;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache
{
    public interface IProOmsMiddleDataCacheServer
    {
        List<HscEntrust> dealerMiddelCanCancelEntrust { get; set; }
        BossPositionStockCache bossPositionStockCache { get; set; }
        BossCanCancelStockCache bossCanCancelStockCache { get; set; }
        DealerMiddelPositionCache dealerMiddelPositionCache { get; set; }
        DealerMiddelCanCancelCache dealerMiddelCanCancelCache { get; set; }
        QuantStrategyDataCache quantStrategyDataCache { get; set; }
    }
}
