/*
 * Cache contract for level-2 data: stores the L2 list for a symbol and returns a float for that
 * symbol's first sell level.
 */
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.Market.StockMarket.MarketCache
{
    /// <summary>
    /// 个股行情、financial、五档行情 l2订阅返回处理 接口
    /// </summary>
    public interface IMarketCacheServer
    {
        void AddOrUpdataL2Dic(string symbol, List<L2> l2s);

        float GetL2SellLevel1(string symbol);
    }
}
