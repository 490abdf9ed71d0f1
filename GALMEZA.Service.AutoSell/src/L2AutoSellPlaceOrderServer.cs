/*
 * Places the automatic sell order that follows an L2 buy, and clears entries that are still
 * waiting in the first-stage cache. When the real entrust list changes, every entrust goes through
 * SendAutoSellOrder, which places an HK sell only for a reported buy found in the cache.
 * L2AutoSellFeedback receives each placement result, removes the pending entry by request id
 * whether it succeeded or failed, then refreshes the list. CheckNoResponseAutoSellOrder sweeps the
 * pending entries. It first drops those already in the auto-sell records, then refreshes, places
 * the sell again, or, after 4 seconds, logs an error and removes the entry. Separate lock objects
 * serialize the sweep and the record cleanup.
 */
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;
using System;
using System.Linq;
using Oms = GALMEZA.Service.TradeModel.Hs.Oms;

namespace GALMEZA.Service.AutoSell
{
    public interface IL2AutoSellPlaceOrderServer
    {
        void SendAutoSellOrder(int side, Oms.OrdStatus ordStatus, string entrustId);
        void CheckNoResponseAutoSellOrder();
    }

    /// <summary>
    /// L2版委托推单
    /// </summary>
    public class L2AutoSellPlaceOrderServer : IL2AutoSellPlaceOrderServer
    {
        /// <summary>
        /// These fields take shared singletons when the object is constructed, so every instance
        /// talks to the same cache, trade client and login.
        /// </summary>
        private IL2AutoSellCacheService l2AutoSellCacheService = L2AutoSellCacheService.Instance;
        private ITradeMsg StockTradeMsg = HsTradeClient.Instance;
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        /// <summary>
        /// 自动卖出 推送委托
        /// </summary>
        public L2AutoSellPlaceOrderServer()
        {
            // Every entrust in RealEntrust is passed on, and SendAutoSellOrder does the filtering.
            // Any exception is swallowed here, so it never reaches whoever raised the event.
            CurrentInfo.Instance.RealEntrustDataChange += (s, e) =>
            {
                try
                {
                    if (CurrentInfo.Instance.RealEntrust != null)
                    {
                        foreach (var entrust in CurrentInfo.Instance.RealEntrust)
                        {
                            SendAutoSellOrder(entrust.Side, entrust.ordStatus, entrust.EntrustId);
                        }
                    }
                }
                catch (Exception)
                {
                }
            };

            // 自动卖出表 有变动, 则 第一阶段表里的数据 直接清除
            CurrentInfo.Instance.AutoSellDataChange += (s, e) =>
            {
                RemoveAutoSellFistWaitCommitByRecord();
            };
        }

        /// <summary>
        /// The sweep calls the cleanup while holding its own lock, so when both locks are held, the
        /// sweep lock is always taken first.
        /// </summary>
        private object RemoveAutoSellFistWaitCommitByRecordObj = new object();

        /// <summary>
        /// 第一阶段没提交到服务器的表里, 和自动卖出总表记录中存在 则删除掉
        /// </summary>
        private void RemoveAutoSellFistWaitCommitByRecord()
        {
            try
            {
                lock (RemoveAutoSellFistWaitCommitByRecordObj)
                {
                    if (CurrentInfo.Instance.autoSellRecords != null)
                    {
                        foreach (var record in CurrentInfo.Instance.autoSellRecords)
                        {
                            // The record's fromSourceId is parsed as the integer key of the
                            // pending entry. A non-numeric value throws, and the catch ends the
                            // pass, leaving later records unprocessed.
                            l2AutoSellCacheService.mapL2AutoSell.RemoveAutoSellFistWaitCommitDic(int.Parse(record.fromSourceId));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private object CheckNoResponseAutoSellOrderObj = new object();

        public void CheckNoResponseAutoSellOrder()
        {
            lock (CheckNoResponseAutoSellOrderObj)
            {
                // 1.从第一阶段表里清除掉已经存在的自动卖出ID
                RemoveAutoSellFistWaitCommitByRecord();
                // 2.
                foreach (var autoSellOrder in l2AutoSellCacheService.mapL2AutoSell.autoSellFistWaitCommitDic.Values)
                {
                    // The age is measured from when the buy was sent, by the local clock. For
                    // example, a buy sent at 10:00:00.0 and checked at 10:00:03.0 gives 3.0.
                    var totalSecond = (DateTime.Now - autoSellOrder.sendBuyOrderTime).TotalSeconds;

                    // 总阶段: 4秒内, 已获取到买入委托号时处理
                    if (totalSecond <= 4)
                    {
                        // Entries without a buy entrust number are left alone within 4 seconds and
                        // are only handled by the timeout branch.
                        if (autoSellOrder.isReceiveBuyEntrustNo)
                        {
                            // 1阶段: 1秒到2秒
                            if (totalSecond > (double)1 && totalSecond < (double)2)
                            {
                                CurrentInfo.Instance.RefreshAutoSell(false);
                                return;
                            }
                            // 2阶段: 2.5秒
                            else if (totalSecond > 2.5)
                            {
                                // From 2.5 to 4 seconds, the sell is placed again directly if the
                                // buy is found in CancelList and is still reported (not yet filled).
                                var entrust = CurrentInfo.Instance.CancelList?
                                    .Where(a => a.EntrustId.Equals(autoSellOrder.buyEntrustNo)).FirstOrDefault();
                                if (entrust != null)
                                {
                                    // Only a buy still in REPORTED status gets the sell placed
                                    // again. Each sweep inside this window can place it again.
                                    if (entrust.ordStatus == OrdStatus.REPORTED)
                                    {
                                        StockTradeMsg.PlaceAutoSellOrder(L2AutoSellFeedback, MarketType.HK,
                                            autoSellOrder.symbol, autoSellOrder.buyEntrustNo, autoSellOrder.entrustPrice,
                                            AutoSellStatus.Reported, OrderFrmType.L2, TriggerStatus.NoTriggered);
                                    }
                                }
                            }
                        }
                    }
                    // 3.超时处理
                    else
                    {
                        // Any age over 4 seconds, such as 4.1, lands here whether or not a buy
                        // entrust number arrived.
                        Storage.ErrorMsg errorMsg = new Storage.ErrorMsg();
                        errorMsg.Symbol = autoSellOrder.symbol;
                        errorMsg.OperateType = "自动卖出";
                        errorMsg.ErrorCode = -1;
                        errorMsg.Msg = "网络问题,自动卖出订单启动失败";
                        errorMsg.Platform = vTradeLogin.Platform;
                        errorMsg.Account = vTradeLogin.Account;
                        // Removal is keyed by the entry's own request id, which every entry has,
                        // with or without a buy entrust number.
                        l2AutoSellCacheService.mapL2AutoSell.RemoveAutoSellFistWaitCommitDicByRequestId(autoSellOrder.requestId);
                        // The error is stored in SQLite, and the refresh event lets listeners
                        // reload the error list.
                        GALMEZA.Service.Storage.SqliteStorage.Instance.AddErrorMsg(errorMsg);
                        AppEvent.OnRefreshErrorMsg(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// 发送自动卖出订单
        /// </summary>
        public void SendAutoSellOrder(int side, OrdStatus ordStatus, string entrustId)
        {
            // Sell-side entrusts and any status other than REPORTED are ignored.
            if (side == (int)EntrustSide.buy && ordStatus == OrdStatus.REPORTED)
            {
                // With no cached entry for this entrust id, no sell is placed.
                if (l2AutoSellCacheService.mapL2AutoSell.GetAutoSellOrderByEntrustId(entrustId, out var autoSellOrder))
                {
                    StockTradeMsg.PlaceAutoSellOrder(L2AutoSellFeedback, MarketType.HK, autoSellOrder.symbol,
                        autoSellOrder.buyEntrustNo, autoSellOrder.entrustPrice, AutoSellStatus.Reported,
                        OrderFrmType.L2, TriggerStatus.NoTriggered);
                }
            }
        }

        /// <summary>
        /// 委托反馈
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void L2AutoSellFeedback(object arg1, object arg2)
        {
            // A result that is not a bool skips the removal, but the list is still refreshed.
            if (arg2 is bool)
            {
                bool isSuccessed = (bool)arg2;
                if (isSuccessed)
                {
                    // On success arg1 carries the AutoSellOrder, and on failure it carries the
                    // ErrorMsg. Both give the request id used for removal.
                    AutoSellOrder autoSellOrder = arg1 as AutoSellOrder;
                    l2AutoSellCacheService.mapL2AutoSell.RemoveAutoSellFistWaitCommitDicByRequestId(autoSellOrder.requestId);
                }
                else
                {
                    Storage.ErrorMsg errorMsg = arg1 as Storage.ErrorMsg;
                    l2AutoSellCacheService.mapL2AutoSell.RemoveAutoSellFistWaitCommitDicByRequestId(errorMsg.RequestId);
                }
            }

            // 手动刷新 自动卖出 列表
            CurrentInfo.Instance.RefreshAutoSell(false);
        }
    }
}
