/*
 * Tracks auto-sell settings attached to orders in three stages keyed by entrust number: a price
 * being edited, a request sent but not yet confirmed, and a record reported by the server. A
 * request must pass CheckCanSendEditAutoSellRequest and a 4-second resend throttle before it
 * enters the reporting dictionary. A response, push or pull later takes it out of that dictionary
 * and merges the record into the reported dictionary and the autoSellRecords list, which
 * TradeCacheService reads to show prices and statuses. RemoveAutoSellDicByCancelList prunes the
 * editing and reporting stages against the current pending orders.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell
{
    /// <summary>
    /// The editing dictionary maps entrust number to the typed price and the reporting dictionary
    /// maps it to the sent request. The reported dictionary uses the entrust number as a string,
    /// the same form as fromSourceId in the list.
    /// </summary>
    public class AutoSellCacheService : IAutoSellCacheService
    {
        /// <summary>
        /// Set by the static constructor. The setter is public, and TradeCacheService keeps
        /// whichever instance is set when it is constructed.
        /// </summary>
        public static AutoSellCacheService Instance { get; set; }

        /// <summary>
        /// autoSellStockReportedDic响应字典
        /// key：委托订单号，绑定卖出|小数点后2位浮点型数字
        /// </summary>
        public ConcurrentDictionary<string, AutoSellRecord> autoSellStockReportedDic { get; set; }

        /// <summary>
        /// autoSellStockReportingDic
        /// 正在上报订单字典字典
        /// key：委托号
        /// </summary>
        public ConcurrentDictionary<int, AutoSellOrder> autoSellStockReportingDic { get; set; }

        /// <summary>
        /// 在设置自动卖出之前，为防止变更代码，编辑字典缓存输入txt
        /// </summary>
        public ConcurrentDictionary<int, decimal> autoSellStockEditingDic { get; set; }

        // 订单变化，内存中已存在
        public List<AutoSellRecord> autoSellRecords { get; set; }

        static AutoSellCacheService()
        {
            Instance = new AutoSellCacheService();
        }
        public AutoSellCacheService()
        {
            autoSellRecords = new List<AutoSellRecord>();
            autoSellStockEditingDic = new ConcurrentDictionary<int, decimal>();
            autoSellStockReportingDic = new ConcurrentDictionary<int, AutoSellOrder>();
            autoSellStockReportedDic = new ConcurrentDictionary<string, AutoSellRecord>();
        }

        /// <summary>
        /// A missing entrust number reads as Close, which cannot be told apart from a record whose
        /// status is Close.
        /// </summary>
        public AutoSellStatus GetAutoSellStatus(string entrustNo)
        {
            if (autoSellStockReportedDic.TryGetValue(entrustNo, out AutoSellRecord autoSellRecord))
            {
                return (AutoSellStatus)autoSellRecord.status;
            }

            return AutoSellStatus.Close;
        }

    

        /// <summary>
        /// 检查，是否可以重复发出自动卖出设置
        /// </summary>
        /// <param name="autoSellOrder"></param>
        /// <returns>true：可以操作 flase:不可以操作</returns>
        public bool CheckCanSendEditAutoSellRequest(AutoSellOrder autoSellOrder)
        {
            // Refuses only a resend that repeats what is already confirmed: the order says
            // Reported, and a reported record exists with the same price and Reported status.
            // Example: record 10.50 Reported and request 10.50 gives false, while request 10.60
            // gives true.
            if (autoSellOrder.autoSellStatus == AutoSellStatus.Reported)
            {
                if (autoSellStockReportedDic.TryGetValue(autoSellOrder.entrustNo.ToString(), out AutoSellRecord autoSellRecord))
                {
                    if (autoSellRecord.entrustPrice == autoSellOrder.entrustPrice && autoSellRecord.status == (Int32)AutoSellStatus.Reported)
                    {
                        return false;
                    }

                    return true;
                }
            }
            return true;
        }

        public bool AddORUpdataAutoSellRecordByOrderRequset(AutoSellOrder autoSellOrder)
        {
            // False comes from either the duplicate check or the resend throttle.
            if (!CheckCanSendEditAutoSellRequest(autoSellOrder))
                return false;
            // Must be stamped before storing, since the throttle measures the next request against
            // this time.
            autoSellOrder.sendBuyOrderTime = DateTime.Now;
            AutoSellRecord autoSellRecord = new AutoSellRecord();
            autoSellRecord.fromSourceId = autoSellOrder.entrustNo.ToString();
            autoSellRecord.entrustPrice = autoSellOrder.entrustPrice;
            autoSellRecord.status = autoSellOrder.status;
            autoSellRecord.triggerStatus = autoSellOrder.triggerStatus;
            var tempIteam = autoSellRecords?.Where(a => a.fromSourceId.Equals(autoSellOrder.entrustNo.ToString()))?.FirstOrDefault();

            if(AddOrUpdateAutoSellStockReportingDic(autoSellOrder))
            {
                autoSellRecord.sendOrderTime = DateTime.Now;
                return true;
            }
            return false;
        }

        private bool AddOrUpdateAutoSellStockReportingDic(AutoSellOrder autoSellOrder)
        {
            // An entrust number already pending is replaced only when its request is more than 4
            // seconds old. Example: for a send at 12:00:00, a retry at 12:00:03 returns false,
            // while one at 12:00:05 replaces it and returns true.
            if (autoSellStockReportingDic.TryGetValue(autoSellOrder.entrustNo, out AutoSellOrder haveOrder))
            {
                if ((DateTime.Now - haveOrder.sendBuyOrderTime).TotalSeconds > 4)
                {
                    autoSellStockReportingDic.TryUpdate(autoSellOrder.entrustNo, autoSellOrder, haveOrder);
                    return true;
                }
                return false;
            }
            else
            {
                autoSellStockReportingDic.TryAdd(autoSellOrder.entrustNo, autoSellOrder);
            }
            return true;
        }

        /// <summary>
        /// The latest record for an entrust number overwrites the earlier one.
        /// </summary>
        private void AddOrUpdateAutoSellStockReportedDic(AutoSellRecord autoSellOrder)
        {
            if (autoSellStockReportedDic.TryGetValue(autoSellOrder.fromSourceId, out AutoSellRecord haveOrder))
            {
                autoSellStockReportedDic.TryUpdate(autoSellOrder.fromSourceId, autoSellOrder, haveOrder);
            }
            else
            {
                autoSellStockReportedDic.TryAdd(autoSellOrder.fromSourceId, autoSellOrder);
            }
        }

        public decimal GetInitTxtAutoSellPrice(string entrutNo)
        {
            // Seeds the price input box with the confirmed price, or 0 when nothing is reported.
            if (autoSellStockReportedDic.TryGetValue(entrutNo, out AutoSellRecord autoSellOrder))
            {
                return autoSellOrder.entrustPrice;
            }
            return 0;
        }


        public async Task AddORUpdataAutoSellRecordByOrderResponse(AutoSellOrder autoSellOrder)
        {
            AutoSellRecord autoSellRecord = new AutoSellRecord();
            autoSellRecord.fromSourceId = autoSellOrder.entrustNo.ToString();
            autoSellRecord.entrustPrice = autoSellOrder.entrustPrice;
            autoSellRecord.status = autoSellOrder.status;
            autoSellRecord.triggerStatus = autoSellOrder.triggerStatus;

            // Only Reported or Close responses leave the reporting stage; other statuses keep the
            // request pending.
            UpdateAutoOrderResponseToDic(autoSellRecord);
            // The list is updated for every status, so a pending status already shows in the
            // entrusts that TradeCacheService overlays.
            AddORUpdataAutoSellRecord(autoSellRecord, autoSellOrder.entrustNo.ToString());
        }

   
        /// <summary>
        /// 监听订单响应通知用户
        /// </summary>
        /// <param name="autoSellRecord"></param>
        private void UpdateAutoOrderResponseToDic(AutoSellRecord autoSellRecord)
        {
            if ((AutoSellStatus)autoSellRecord.status == AutoSellStatus.Reported || (AutoSellStatus)autoSellRecord.status == AutoSellStatus.Close)
            {
                autoSellStockReportingDic.TryRemove(int.Parse(autoSellRecord.fromSourceId), out AutoSellOrder autoSellOrder);
                AddORUpdataAutoSellRecord(autoSellRecord);
                AddOrUpdateAutoSellStockReportedDic(autoSellRecord);
            }
        }


        public async Task AddORUpdataAutoSellRecordByPush(AutoSellRecord autoSellRecord)
        {
            // A push ends the reporting stage whatever its status. int.Parse throws
            // FormatException when fromSourceId is not a whole number.
            autoSellStockReportingDic.TryRemove(int.Parse(autoSellRecord.fromSourceId), out AutoSellOrder autoSellOrder);
           
            AddORUpdataAutoSellRecord(autoSellRecord);
            AddOrUpdateAutoSellStockReportedDic(autoSellRecord);
        }

      
        public async Task AddORUpdataAutoSellRecordsByPull(List<AutoSellRecord> autoSellRecordResPonses)
        {
            foreach (var autoSellRecord in autoSellRecordResPonses)
            {
                autoSellStockReportingDic.TryRemove(int.Parse(autoSellRecord.fromSourceId), out AutoSellOrder autoSellOrder);
                AddORUpdataAutoSellRecord(autoSellRecord);
                AddOrUpdateAutoSellStockReportedDic(autoSellRecord);
            }
            //基于pull查询的记录，对开始reportingDic进行更新
            List<Int32> removeKeys = new List<int>();
            // Pulled records are taken as the full set, so reporting keys missing from them are
            // dropped. With the removals above, every key in this snapshot ends up removed.
            foreach (var item in autoSellStockReportingDic.Keys)
            {
                if (!autoSellRecordResPonses.Select(a => int.Parse(a.fromSourceId)).Contains(item))
                {
                    removeKeys.Add(item);
                }
            }

            foreach (var item in removeKeys)
            {
                autoSellStockReportingDic.TryRemove(item, out AutoSellOrder autoSellOrder);
            }
        }

        /// <summary>
        /// List&lt;T&gt; does not synchronise concurrent writers, so merges into autoSellRecords
        /// take this lock.
        /// </summary>
        private object AddORUpdataAutoSellRecordObj = new object();
        private void AddORUpdataAutoSellRecord(AutoSellRecord autoSellRecord,string fromSourceId = null)
        {
            //内存中所有的自动卖出字典
            lock (AddORUpdataAutoSellRecordObj)
            {
                // An explicit fromSourceId overrides the record's own id as the match key.
                if (fromSourceId == null)
                    fromSourceId = autoSellRecord.fromSourceId;
                AutoSellRecord findOut = autoSellRecords.Where(a => a.fromSourceId.Equals(fromSourceId)).FirstOrDefault();
                // Updates the first match in place and copies only price, status and trigger
                // status, so its txtEntrustPrice and object identity are kept.
                if (findOut != null)
                {
                    findOut.entrustPrice = autoSellRecord.entrustPrice;
                    findOut.status = autoSellRecord.status;
                    findOut.triggerStatus = autoSellRecord.triggerStatus;
                }
                else
                {
                    // A new id stores the passed instance itself, so later changes to that object
                    // show through the list.
                    autoSellRecords.Add(autoSellRecord);
                }
            }

        }

        


        public void AddAutoSellStockEditingDic(int entrustNo, decimal autoSellPrice)
        {
            AutoSellRecord autoSellRecord = new AutoSellRecord();
            autoSellRecord.fromSourceId = entrustNo.ToString();
            autoSellRecord.txtEntrustPrice = autoSellPrice;
            // The typed price is mirrored onto the list entry when one exists; the record built
            // above only carries the id string.
            var tempIteam = autoSellRecords?.Where(a => a.fromSourceId.Equals(autoSellRecord.fromSourceId))?.FirstOrDefault();
            if(tempIteam != null)
            {
                tempIteam.txtEntrustPrice = autoSellPrice;
            }
            // An unchanged price returns early; otherwise the dictionary keeps the latest typed
            // price.
            if (autoSellStockEditingDic.TryGetValue(entrustNo, out decimal value))
            {
                if (autoSellPrice == value)
                {
                    return;
                }
                autoSellStockEditingDic.TryUpdate(entrustNo, autoSellPrice, value);
            }
            else
            {
                autoSellStockEditingDic.TryAdd(entrustNo, autoSellPrice);
            }
        }
        public void RemoveAutoSellStockEditingDic(int entrustNo, bool isFromSelf = true)
        {
           
            // Removing a missing entry does nothing, but when isFromSelf is true the commit event
            // is still raised with the entrust number as a string.
            autoSellStockEditingDic.TryRemove(entrustNo, out decimal value);
            if (isFromSelf == true)
            { 
                AppEvent.OnCommitAutoSellEvent(entrustNo.ToString());
            }
        }

        public void RemoveAutoSellDicByCancelList(List<Entrust> cancelList)
        {
            try
            {
                // A null list clears the editing and reporting stages and leaves the reported
                // dictionary and the list untouched.
                if (cancelList == null)
                {
                    autoSellStockEditingDic.Clear();
                    autoSellStockReportingDic.Clear();
                    return;
                }
                // This is a lazy query, so EntrustId strings are parsed again on each Contains
                // call. A non-numeric id throws mid-loop, the catch logs it, and removals already
                // made stay.
                var cancelIds = cancelList.Select(a => int.Parse(a.EntrustId));
                // Only entries still pending survive. Example: if editing holds 101 and 102 and
                // the list has 101, then 102 is removed.
                foreach (var item in autoSellStockEditingDic.Keys)
                {
                    if (!cancelIds.Contains(item))
                    {
                        autoSellStockEditingDic.TryRemove(item, out decimal value);
                    }
                }

                foreach (var item in autoSellStockReportingDic.Keys)
                {
                    if (!cancelIds.Contains(item))
                    {
                        autoSellStockReportingDic.TryRemove(item, out AutoSellOrder value);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Singleton.Info($"通过挂单移除自动卖出字典异常{ex}");
            }
        }

    }
}
