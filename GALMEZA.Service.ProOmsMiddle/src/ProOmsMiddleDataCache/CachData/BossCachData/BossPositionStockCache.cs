/*
 * Holds the latest full set of boss position stocks, both as the raw list and as a dictionary
 * keyed by stock code. DealerBossCompairServer checks dealer positions against that dictionary.
 * Each update swaps the whole set under a private lock.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.BossCachData
{
    public class BossPositionStockCache
    {
        //按code分类
        public ConcurrentDictionary<string, BossPositionStock> bossPositionStocksDic { get; set; }
        public List<BossPositionStock> bossPositionStocks { get; set; }
        private object AddOrUpdateBossPositionStocksDObj = new object();
        public BossPositionStockCache()
        {
            bossPositionStocksDic = new ConcurrentDictionary<string, BossPositionStock>();
        }

        public ConcurrentDictionary<string, BossPositionStock> GetBossPositionStocksDic()
        {
            lock (AddOrUpdateBossPositionStocksDObj)
            {
                return bossPositionStocksDic;
            }
        }

        public void AddOrUpdateBossPositionStocksDic(List<BossPositionStock> bossPositionStocksNew)
        {
            lock (AddOrUpdateBossPositionStocksDObj)
            {
                try
                {
                    this.bossPositionStocks = bossPositionStocksNew;
                    // Clearing before refilling means a stock missing from the new list is gone
                    // afterwards, not kept from the previous set.
                    bossPositionStocksDic.Clear();
                    foreach (var item in bossPositionStocksNew)
                    {
                        // A repeated stock code keeps its first item. A null stockCode or a null
                        // list throws, and the exception is logged, leaving the dictionary partly
                        // filled or empty.
                        bossPositionStocksDic.TryAdd(item.stockCode, item);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("更新boss持仓字典异常:{0}", ex));
                }
            }
        }
    }
}
