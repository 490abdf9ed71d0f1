/*
 * Keeps the dealer's current positions in a flat list that holds only entries with a non-zero
 * longQty. The list is fed per position or by a full snapshot, and DealerBossCompairServer reads
 * it through GetData. The writers and GetData share one private lock. A second concurrent
 * dictionary maps a key to a per-key dictionary of positions; its get-or-create and add-or-replace
 * helpers work without that lock.
 */
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData
{
    /// <summary>
    /// 交易员当前持仓
    /// </summary>
    public class DealerMiddelPositionCache
    {
        //按账户分类
        public ConcurrentDictionary<string, List<HscPositin>> AccountModelClassify { get; set; }
        //按code分类
        public ConcurrentDictionary<string, Dictionary<string, HscPositin>> SecondaryModelClassify { get; set; }
        public List<HscPositin> cacheHscPositinDatas { get; set; }
        private object AddOrUpdateBossCanCancelStocksDObj = new object();

        public DealerMiddelPositionCache()
        {
            AccountModelClassify = new ConcurrentDictionary<string, List<HscPositin>>();
            SecondaryModelClassify = new ConcurrentDictionary<string, Dictionary<string, HscPositin>>();
            cacheHscPositinDatas = new List<HscPositin>();
        }

        /// <summary>
        /// Hands back the live list, not a copy; later updates change or clear this same instance.
        /// </summary>
        public List<HscPositin> GetData()
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                return cacheHscPositinDatas;
            }
        }
        public void AddOrUpdateCacheData(HscPositin hscPositin)
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                // Any exception, such as from a null argument, is caught and logged instead of
                // propagating.
                try
                {
                    // Matches an existing entry by stockCode and clientId, so a new record
                    // replaces the old one. Example: stock X is held at 200 by client C; an update
                    // with longQty 0 removes it and does not re-add it.
                    this.cacheHscPositinDatas.RemoveAll(a => a.stockCode.Equals(hscPositin.stockCode) && a.clientId == hscPositin.clientId);
                    if (hscPositin.longQty != 0)
                    {
                        this.cacheHscPositinDatas.Add(hscPositin);
                    }                  
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("更新持仓字典异常:{0}", ex));
                }

            }
        }

        public void AddOrUpdateCacheData(List<HscPositin> hscPositins)
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                try
                {
                    // A null snapshot leaves the cache as it is; an empty one empties it.
                    if (hscPositins != null)
                    {
                        this.cacheHscPositinDatas.Clear();
                        foreach (var item in hscPositins)
                        {
                            // Zero-quantity rows from the snapshot are dropped, matching the rule
                            // of the single-entry overload.
                            if (item.longQty != 0)
                            {
                                this.cacheHscPositinDatas.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("更新持仓字典异常:{0}", ex));
                }

            }
        }



        public Dictionary<string, HscPositin> GetSecondaryModelClassify(string key)
        {
            Dictionary<string, HscPositin> hsCPositinsNew = new Dictionary<string, HscPositin>();
            if (SecondaryModelClassify.TryGetValue(key, out Dictionary<string, HscPositin> hSCPositins))
            {
                return hSCPositins;
            }
            else
            {
                // A miss stores one empty dictionary under the key but returns another, so the
                // caller's additions reach the stored map only through
                // AddOrUpdateSecondaryModelClassify.
                SecondaryModelClassify.TryAdd(key, new Dictionary<string, HscPositin>());
                return hsCPositinsNew;
            }
        }

        public void AddOrUpdateSecondaryModelClassify(string key, Dictionary<string, HscPositin> hsCPositins)
        {
            if (SecondaryModelClassify.TryGetValue(key, out Dictionary<string, HscPositin> hsCPositinsCache))
            {
                // The replace succeeds only if the stored value is still the one just read; a
                // concurrent swap makes it a silent no-op, as is TryAdd if the key was added in
                // between.
                SecondaryModelClassify.TryUpdate(key, hsCPositins, hsCPositinsCache);
            }
            else
            {
                SecondaryModelClassify.TryAdd(key, hsCPositins);
            }

        }


    }

    /// <summary>
    /// Pairs a boss account id with a client id string; it has no behavior.
    /// </summary>
    public class bossWithClintId
    {
        public bossWithClintId()
        {
        }

        /// <summary>
        /// boss账户Id
        /// </summary>
        public int bossAccountId { get; set; }

        /// <summary>
        /// 客户端Id
        /// </summary>
        public string clintId { get; set; }
    }
}
