/*
 * Collects quantitative strategy signals in a list sorted newest first, dropping repeats of the
 * same strategy type, stock code and time. New rows get their display texts filled before they are
 * stored. All writes and GetDataDic share one private lock; AddOrUpdateDatas takes it once per
 * item through AddOrUpdateData.
 */
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.Model.Strategy;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache.CachData.Strategy
{
    public class QuantStrategyDataCache
    {
        public List<StrategyResoult> cacheDatas { get; set; }
        public ConcurrentDictionary<string, List<StrategyResoult>> cacheDataDic { get; set; }
        private object AddOrUpdateBossCanCancelStocksDObj = new object();

        public QuantStrategyDataCache()
        {
            cacheDataDic = new ConcurrentDictionary<string, List<StrategyResoult>>();
            this.cacheDatas = new List<StrategyResoult>();
        }

        public ConcurrentDictionary<string, List<StrategyResoult>> GetDataDic()
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                return cacheDataDic;
            }
        }

        public void AddOrUpdateDatas(List<StrategyResoult> datas)
        {
            try
            {
                // A null list throws and is logged here; a failing item is logged inside
                // AddOrUpdateData and the loop moves on.
                foreach (var item in datas)
                {
                     AddOrUpdateData(item);
                }

            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("更新boss持仓字典异常:{0}", ex));
            }
        }

        public void AddOrUpdateData(StrategyResoult data)
        {
            lock (AddOrUpdateBossCanCancelStocksDObj)
            {
                try
                {
                    // A row counts as already present when strategyType, stockCode and dateTime
                    // all match; the stored row is then kept unchanged and the new one discarded.
                    var item = this.cacheDatas.Where(a => a.strategyType == data.strategyType && a.stockCode.Equals(data.stockCode) && a.dateTime == data.dateTime).FirstOrDefault();
                    if (item == null)
                    {
                        var side = data.side;
                        // Casting any int to the enum succeeds even when it names no member.
                        var strategyType = (StrategyType)data.strategyType;
                        // sideDesc gets the same text whatever side holds.
                        data.sideDesc = "做多";
                        data.strategyTypeDesc = ((System.Enum)strategyType).GetDescription();
                        this.cacheDatas.Add(data);
                        // Re-sorting builds a new list and assigns it to cacheDatas, so a
                        // reference to the old list taken earlier does not see later additions.
                        // Each add costs a linear scan plus a full sort.
                        cacheDatas = cacheDatas.OrderByDescending(a => a.dateTime).ToList();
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
