/*
 * Keeps the dealer's currently cancelable orders in a flat list that holds only entries whose
 * status is REPORTED. The list is fed either one order at a time or by a full snapshot, and
 * DealerBossCompairServer reads it through GetData. Both writers and GetData share one private
 * lock. Separately, a concurrent dictionary maps a key to a per-key dictionary of orders. Its
 * get-or-create reader and add-or-replace writer do not take that lock.
 */
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData
{
    /// <summary>
    /// 交易员可撤单
    /// </summary>
    public class DealerMiddelCanCancelCache
    {
        //按账户分类
        public ConcurrentDictionary<string, List<HscEntrust>> AccountModelClassify { get; set; }
        //按订单唯一ID分类
        public ConcurrentDictionary<string, Dictionary<string, HscEntrust>> SecondaryModelClassify { get; set; }
        public List<HscEntrust> cacheHscEntrusts { get; set; }

        private object AddOrUpdateBossCanCancelStocksDObj = new object();

        public DealerMiddelCanCancelCache()
        {
            AccountModelClassify = new ConcurrentDictionary<string, List<HscEntrust>>();
            SecondaryModelClassify = new ConcurrentDictionary<string, Dictionary<string, HscEntrust>>();
            cacheHscEntrusts = new List<HscEntrust>();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so the caller sees later changes made by the
        /// writers below.
        /// </summary>
        public List<HscEntrust> GetData()
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                return cacheHscEntrusts;
            }
        }

        public void AddOrUpdateCacheData(HscEntrust hscEntrust)
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                // Errors, including a null argument, are logged and not rethrown.
                try
                {
                    // Any earlier copy of the same order, matched by entrustNo and clientId, is
                    // removed first. An order whose status moves off REPORTED therefore drops out:
                    // cached as REPORTED, it arrives again with another status, is removed and is
                    // not re-added.
                    this.cacheHscEntrusts.RemoveAll(a => a.entrustNo.Equals(hscEntrust.entrustNo) && a.clientId == hscEntrust.clientId);
                    if (hscEntrust.entrustStatus == (int)OrdStatus.REPORTED)
                    {
                        this.cacheHscEntrusts.Add(hscEntrust);
                    }                   
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("更新可撤单字典异常:{0}", ex));
                }

            }
        }

        public void AddOrUpdateCacheData(List<HscEntrust> hscEntrusts)
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                try
                {
                    // A null snapshot is ignored and the current contents kept; an empty one
                    // clears the list.
                    if (hscEntrusts != null)
                    {
                        this.cacheHscEntrusts.Clear();
                        foreach (var item in hscEntrusts)
                        {
                            if (item.entrustStatus == (int)OrdStatus.REPORTED)
                            {
                                this.cacheHscEntrusts.Add(item);
                            }
                        }
                    }                      
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("更新可撤单字典异常:{0}", ex));
                }

            }
        }



        public Dictionary<string, HscEntrust> GetSecondaryModelClassify(string key)
        {
            Dictionary<string, HscEntrust> hsCPositinsNew = new Dictionary<string, HscEntrust>();
            if (SecondaryModelClassify.TryGetValue(key, out Dictionary<string, HscEntrust> hSCPositins))
            {
                return hSCPositins;
            }
            else
            {
                // On a miss, an empty dictionary is stored under the key, but a different empty
                // instance is returned. Filling the returned dictionary therefore does not fill
                // the stored one; persist it with AddOrUpdateSecondaryModelClassify.
                SecondaryModelClassify.TryAdd(key, new Dictionary<string, HscEntrust>());
                return hsCPositinsNew;
            }
        }

        public void AddOrUpdateSecondaryModelClassify(string key, Dictionary<string, HscEntrust> hsCPositins)
        {
            if (SecondaryModelClassify.TryGetValue(key, out Dictionary<string, HscEntrust> hsCPositinsCache))
            {
                // TryUpdate replaces the value only if it is still the instance read above; if
                // another thread swapped it in between, nothing changes and nothing is reported.
                // TryAdd below is likewise silent if the key appeared meanwhile.
                SecondaryModelClassify.TryUpdate(key, hsCPositins, hsCPositinsCache);
            }
            else
            {
                SecondaryModelClassify.TryAdd(key, hsCPositins);
            }

        }


    }
}
