/*
 * Tracks auto-sell orders waiting to be committed, keyed by request id in a concurrent map. An
 * entry is added with buy entrust number "0" and a send time, and later receives the real buy
 * entrust number once it is reported. Lookups and removals by entrust number scan every value, and
 * a timeout check drops one entry older than a given number of seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.TradeModel.Hs.Oms;
using Entrust = GALMEZA.Service.Model.Entrust;
using GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell;


namespace GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell
{
    public class MapL2AutoSell
    {
        public ConcurrentDictionary<string, AutoSellOrder> autoSellFistWaitCommitDic { get; set; }

        public MapL2AutoSell()
        {
            autoSellFistWaitCommitDic = new ConcurrentDictionary<string, AutoSellOrder>();
        }

        // 根据订单编号获取卖出订单
        public bool GetAutoSellOrderByEntrustId(string entrustId, out AutoSellOrder autoSellOrder)
        {
            autoSellOrder = null;
            try
            {
                var values = autoSellFistWaitCommitDic.Values;
                if (values != null)
                {
                    // Scans all pending entries and compares buyEntrustNo as strings; entries
                    // still waiting for their number hold "0" and would match a search for "0".
                    autoSellOrder = values.Where(a => a.buyEntrustNo.Equals(entrustId))?.FirstOrDefault();
                    if (autoSellOrder != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {

            }

            // Any exception during the scan is swallowed, and the caller just sees false.
            return false;
        }
        //根据委托号删除自动卖出待报单
        public void RemoveAutoSellFistWaitCommitDic(int entrustNo)
        {
            var values = autoSellFistWaitCommitDic.Values;
            if (values != null)
            {
                try
                {
                    // Each buyEntrustNo is parsed as an int; a non-numeric value throws, the error
                    // is logged and nothing is removed.
                    var autoOrder = values.Where(a => int.Parse(a.buyEntrustNo) == entrustNo)?.FirstOrDefault();
                    if (autoOrder != null)
                    {
                        if (autoSellFistWaitCommitDic.ContainsKey(autoOrder.requestId))
                        {
                            AutoSellOrder temp;
                            autoSellFistWaitCommitDic.TryRemove(autoOrder.requestId, out temp);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Singleton.Info(string.Format("移除待报自动卖出字典异常:{0}", e));
                }
                
            }
        }

        public void RemoveAutoSellFistWaitCommitDicByRequestId(string requestId)
        {
            if (autoSellFistWaitCommitDic.ContainsKey(requestId))
            {
                AutoSellOrder temp;
                autoSellFistWaitCommitDic.TryRemove(requestId, out temp);
            }
        }

        public void AddAutoSellFistWaitCommitDic(string requestId, string symbol, decimal sellPrice,int sellVolme)
        {
            AutoSellOrder temp = new AutoSellOrder();
            temp.requestId = requestId;
            temp.symbol = symbol;
            temp.entrustPrice = sellPrice;
            temp.entrustVolme = sellVolme;
            // Stays "0", and isReceiveBuyEntrustNo keeps its default, until
            // UpdateEntrustIdToAutoSellFistWaitCommitDic runs for this request id.
            temp.buyEntrustNo = "0";
            temp.sendBuyOrderTime = DateTime.Now;
            // TryAdd keeps the existing entry if the request id is already present, so a repeated
            // id does not overwrite it.
            autoSellFistWaitCommitDic.TryAdd(requestId, temp);
        }

        public void UpdateEntrustIdToAutoSellFistWaitCommitDic(string requestId, string buyEntrustNo)
        {
            AutoSellOrder autoSellOrder;
            // An unknown request id is ignored.
            if (autoSellFistWaitCommitDic.TryGetValue(requestId, out autoSellOrder))
            {
                autoSellOrder.buyEntrustNo = buyEntrustNo;
                autoSellOrder.isReceiveBuyEntrustNo = true;
            }
        }

        /// <summary>
        /// The first entry found older than removeSeconds is removed and its entrustNo is written
        /// to the out parameter. The return value is false on both paths, so callers can tell a
        /// removal happened only from entrustNo.
        /// </summary>
        public bool CheckOutOverTimeNoSendAutoSellOrder(int getDataSeconds, int removeSeconds, out int entrustNo)
        {
            entrustNo = 0;
            if (autoSellFistWaitCommitDic.Values != null)
            {
                foreach (var item in autoSellFistWaitCommitDic.Values)
                {
                    // Age is measured against DateTime.Now: with removeSeconds 30, an entry sent
                    // 31 seconds ago is removed, and one exactly 30 seconds old is kept.
                    var temp = DateTime.Now - item.sendBuyOrderTime;
                    if (temp.TotalSeconds > removeSeconds)
                    {
                        //超时没有收到回报，销毁
                        entrustNo = item.entrustNo;
                        // Removal goes by the request id of the timed-out entry.
                        RemoveAutoSellFistWaitCommitDicByRequestId(item.requestId);
                        // Returns after the first removal, so further expired entries are handled
                        // on later calls.
                        return false;
                    }
                }
            }

            return false;
        }
    }
}
