using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.BossCachData;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.Strategy;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache
{
    /// <summary>
    /// 中台数据缓存(单例注册，中台回报与界面共用)
    /// </summary>
    public class ProOmsMiddleDataCacheServer : IProOmsMiddleDataCacheServer
    {
        public List<HscEntrust> dealerMiddelCanCancelEntrust { get; set; }
        public BossPositionStockCache bossPositionStockCache { get; set; }
        public BossCanCancelStockCache bossCanCancelStockCache { get; set; }
        public DealerMiddelPositionCache dealerMiddelPositionCache { get; set; }
        public DealerMiddelCanCancelCache dealerMiddelCanCancelCache { get; set; }
        public QuantStrategyDataCache quantStrategyDataCache { get; set; }

        public ProOmsMiddleDataCacheServer()
        {
            dealerMiddelCanCancelEntrust = new List<HscEntrust>();
            bossPositionStockCache = new BossPositionStockCache();
            bossCanCancelStockCache = new BossCanCancelStockCache();
            dealerMiddelPositionCache = new DealerMiddelPositionCache();
            dealerMiddelCanCancelCache = new DealerMiddelCanCancelCache();
            quantStrategyDataCache = new QuantStrategyDataCache();
        }
    }
}
