/*
 * Caches auto-sell state through one shared instance: a list of AutoSellRecord entries keyed by
 * fromSourceId and a concurrent map of prices being edited, keyed by entrust number. Records
 * arrive by order response, push or pull, and every path merges through AddORUpdataAutoSellRecord
 * under a single lock, either updating price, status and trigger status of the existing entry or
 * appending the new one. Before an edit request, the reported orders held by AutoSellCacheService
 * are checked so an unchanged, already reported order is not sent again. Edited prices are pruned
 * against the current cancellable-order list, and removing one can raise commit events.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell
{
    public class L2AutoSellCacheService : IL2AutoSellCacheService
    {
        public static L2AutoSellCacheService Instance { get; set; }

        // 自动卖出价格编辑数据
        public ConcurrentDictionary<int, decimal> autoSellStockEditingDic { get; set; }

        //自动卖出挂单响应数据
        public List<AutoSellRecord> autoSellRecords { get; set; }

        public MapL2AutoSell mapL2AutoSell { get; set; }

        static L2AutoSellCacheService()
        {
            // The static constructor creates the shared Instance before the class is first used;
            // the public setter lets it be replaced.
            Instance = new L2AutoSellCacheService();
        }

        /// <summary>
        /// Points at the AutoSellCacheService singleton, whose reported-order dictionary drives the
        /// edit check.
        /// </summary>
        private IAutoSellCacheService autoSellCacheService = Data.AutoSell.AutoSellCacheService.Instance;
        /// <summary>
        /// Lock object that serializes merges into autoSellRecords inside
        /// AddORUpdataAutoSellRecord.
        /// </summary>
        private Object AddORUpdataAutoSellRecordObj = new Object();
        public L2AutoSellCacheService()
        {
            mapL2AutoSell = new MapL2AutoSell();
            autoSellRecords = new List<AutoSellRecord>();
            autoSellStockEditingDic = new ConcurrentDictionary<int, decimal>();
        }


        // 检查是否可以报编辑订单请求
        public bool CheckCanSendEditAutoSellRequest(AutoSellOrder autoSellOrder)
        {
            // 该价格相同和已报时不可以编辑
            if (autoSellOrder.autoSellStatus == AutoSellStatus.Reported)
            {
                AutoSellRecord notUse;
                // Reported orders are looked up by the entrust number as a string; orders not
                // found fall through to true.
                if (autoSellCacheService.autoSellStockReportedDic.TryGetValue(autoSellOrder.entrustNo.ToString(), out notUse))
                {
                    // Rejects only an order that is reported, has the same price and whose stored
                    // status is 1: a reported order at 10.50 with status 1 gives false for a
                    // request at 10.50 and true for 10.60.
                    if (notUse.entrustPrice == autoSellOrder.entrustPrice && notUse.status == 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return true;
        }


        // 根据自动卖出编辑请求检查并生成数据
        public bool AddORUpdataAutoSellRecordByOrderRequset(AutoSellOrder autoSellOrder)
        {
            // Stops here when the edit check fails, so no send time is stamped.
            if (!CheckCanSendEditAutoSellRequest(autoSellOrder))
            {
                return false;
            }

            // Stamps the send time on the caller's own order object.
            autoSellOrder.sendBuyOrderTime = DateTime.Now;
            AutoSellRecord temp = new AutoSellRecord();
            temp.fromSourceId = autoSellOrder.entrustNo.ToString();
            temp.entrustPrice = autoSellOrder.entrustPrice;

            temp.status = autoSellOrder.status;

            temp.triggerStatus = autoSellOrder.triggerStatus;

            var findSellRecord = autoSellRecords.Where(a => a.fromSourceId.Equals(autoSellOrder.entrustNo.ToString()))?.FirstOrDefault();
            return true;
        }

        // 根据自动卖出回报插入或更新添加数据
        public async Task AddORUpdataAutoSellRecordByOrderResponse(AutoSellOrder autoSellOrder)
        {
            // The response record is keyed by the entrust number as a string.
            AutoSellRecord temp = new AutoSellRecord();
            temp.fromSourceId = autoSellOrder.entrustNo.ToString();
            temp.entrustPrice = autoSellOrder.entrustPrice;
            temp.status = autoSellOrder.status;
            temp.triggerStatus = autoSellOrder.triggerStatus;
            // For Reported or Close statuses this merges the record once, using its own
            // fromSourceId.
            UpdateAutoOrderResponseToDic(temp);
            // Merges again with the entrust number as the key; for Reported or Close the record
            // added by the previous line is found and its fields are set to the same values, and
            // for other statuses this is the only merge.
            AddORUpdataAutoSellRecord(temp, autoSellOrder.entrustNo.ToString());
        }

        // 根据自动卖出回报状态更新数据
        private void UpdateAutoOrderResponseToDic(AutoSellRecord autoSellRecord)
        {
            // The integer status is cast to AutoSellStatus; only Reported and Close trigger a
            // merge.
            switch ((AutoSellStatus)autoSellRecord.status)
            {
                case AutoSellStatus.Reported:
                case AutoSellStatus.Close:
                    AddORUpdataAutoSellRecord(autoSellRecord);
                    break;
                default:
                    break;
            }
        }

        // 根据自动卖出推送插入或更新添加数据
        public async Task AddORUpdataAutoSellRecordByPush(AutoSellRecord autoSellRecord)
        {
            // Contains no await, so it runs synchronously and returns an already completed task.
            AddORUpdataAutoSellRecord(autoSellRecord);
        }

        // 根据自动卖出拉取插入或更新添加数据
        public async Task AddORUpdataAutoSellRecordsByPull(List<AutoSellRecord> autoSellRecordResPonses)
        {
            // Records are merged in list order; when a pulled list repeats a fromSourceId, the
            // first one is added and later ones overwrite its price, status and trigger status.
            foreach (var autoSellRecord in autoSellRecordResPonses)
            {
                AddORUpdataAutoSellRecord(autoSellRecord);
            }
        }

        // 公共根据自动卖出回报拉取更新添加数据
        private void AddORUpdataAutoSellRecord(AutoSellRecord autoSellRecord, string fromSourceId = null)
        {
            lock (AddORUpdataAutoSellRecordObj)
            {
                if (fromSourceId == null)
                {
                    // Without an explicit key, the record's own fromSourceId is used.
                    fromSourceId = autoSellRecord.fromSourceId;
                }

                var findsAaSellRecord = autoSellRecords.Where(a => a.fromSourceId.Equals(fromSourceId))?.FirstOrDefault();
                if (findsAaSellRecord != null)
                {
                    // Only price, status and trigger status are copied onto the stored entry; its
                    // edited price is kept and the incoming object is not stored.
                    findsAaSellRecord.entrustPrice = autoSellRecord.entrustPrice;
                    findsAaSellRecord.status = autoSellRecord.status;
                    findsAaSellRecord.triggerStatus = autoSellRecord.triggerStatus;
                }
                else
                {
                    // A new record is stored as the same object reference that was passed in.
                    autoSellRecords.Add(autoSellRecord);
                }
            }
        }

        // 添加自动卖出编辑价格
        public void AddAutoSellStockEditingDic(int entrustNo, decimal autoSellPrice)
        {
            AutoSellRecord temp = new AutoSellRecord();
            temp.fromSourceId = entrustNo.ToString();
            temp.txtEntrustPrice = autoSellPrice;

            // An existing record gets the edited price in txtEntrustPrice; temp is used only to
            // form the key string.
            var find = autoSellRecords.Where(a => a.fromSourceId.Equals(temp.fromSourceId))?.FirstOrDefault();
            if (find != null)
            {
                find.txtEntrustPrice = autoSellPrice;
            }

            decimal price;
            if (autoSellStockEditingDic.TryGetValue(entrustNo, out price))
            {
                // The same price as stored changes nothing: with 10.50 stored, 10.50 returns here
                // and 10.60 updates.
                if (autoSellPrice == price)
                {
                    return;
                }
                // TryUpdate succeeds only if the value is still the one just read; if another
                // thread changed it in between, that value is kept.
                autoSellStockEditingDic.TryUpdate(entrustNo, autoSellPrice, price);
            }
            else
            {
                // TryAdd leaves an entry added meanwhile by another thread in place.
                autoSellStockEditingDic.TryAdd(entrustNo, autoSellPrice);
            }
        }

        // 删除自动卖出编辑价格
        public void RemoveAutoSellStockEditingDic(int entrustNo, bool isFromSelf = true)
        {
            decimal price;
            // Removing an entrust number that is not present is a no-op.
            autoSellStockEditingDic.TryRemove(entrustNo, out price);
            // When isFromSelf is true, both commit events are raised with the entrust number as a
            // string; when false, only the map entry is removed.
            if (isFromSelf)
            {
                AppEvent.OnCommitL2AutoSellEvent(entrustNo.ToString());
                AppEvent.OnCommitAutoSellEvent(entrustNo.ToString());
            }
        }

        public void RemoveAutoSellDicByCancelList(List<Entrust> cancelList)
        {
            try
            {
                if (cancelList == null)
                {
                    // A null cancel list clears every edited price.
                    autoSellStockEditingDic.Clear();
                }
                else
                {
                    // The query is deferred and re-run inside Contains for each key; a non-numeric
                    // EntrustId makes int.Parse throw, and the catch below stops the pruning.
                    var listOfIdforId = from c in cancelList select int.Parse(c.EntrustId);
                    var datas = autoSellStockEditingDic.Keys;
                    foreach (var key in datas)
                    {
                        // Keeps edited prices only for orders still in the cancel list: keys 101
                        // and 102 against a list holding "101" leave only 101.
                        if (!listOfIdforId.Contains(key))
                        {
                            decimal entrustPrice;
                            autoSellStockEditingDic.TryRemove(key, out entrustPrice);
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // Failures are logged at Info level and not rethrown.
                Logger.Singleton.Info(string.Format("通过挂单移除自动卖出字典异常{0}", e));
            }
        }
    }
}
