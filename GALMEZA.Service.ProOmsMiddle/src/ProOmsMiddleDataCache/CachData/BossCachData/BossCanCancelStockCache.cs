/*
 * Holds the latest full set of boss cancelable-order stocks, both as the raw list and as a
 * dictionary keyed by stock code. DealerBossCompairServer probes that dictionary with ContainsKey.
 * Each update replaces the whole set under a private lock.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.BossCachData
{
    public class BossCanCancelStockCache
    {
        public List<BossCanCancelStock> bossCanCancelStocks { get; set; }
        public ConcurrentDictionary<string, BossCanCancelStock> bossCanCancelStocksDic { get; set; }
        private object AddOrUpdateBossCanCancelStocksDObj = new object();
        public BossCanCancelStockCache()
        {
            bossCanCancelStocksDic = new ConcurrentDictionary<string, BossCanCancelStock>();
        }

        public ConcurrentDictionary<string, BossCanCancelStock> GetBossCanCancelStocksDic()
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                return bossCanCancelStocksDic;
            }
        }

        public void AddOrUpdateBossCanCancelStocksDic(List<BossCanCancelStock> bossCanCancelStocksNew)
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                try
                {
                    this.bossCanCancelStocks = bossCanCancelStocksNew;
                    // The dictionary is cleared and refilled rather than merged, so a stock absent
                    // from the new list disappears.
                    bossCanCancelStocksDic.Clear();
                    foreach (var item in bossCanCancelStocksNew)
                    {
                        // TryAdd keeps the first item for a repeated stock code and ignores later
                        // ones. A null stockCode or a null list throws; the exception is caught
                        // and logged, leaving the dictionary partly filled or empty.
                        bossCanCancelStocksDic.TryAdd(item.stockCode, item);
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
