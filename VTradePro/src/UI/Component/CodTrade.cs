/*
 * Keeps two lists of armed stock orders and places each one when incoming market data meets its
 * condition. EntrustTos subscribes to trade ticks (TOS) for the codes in OrderInfos; ReceiveTos
 * fires stop-profit and stop-loss orders by comparing AssetBalanceRatio with Ratio. EntrustL2
 * subscribes to order-book data for the codes in ConditionOrders; ReceiveL2 fires when the size at
 * the order's book level reaches ConditionStockNum. A fired order is flagged IsOrder, sent through
 * TradeMsg, saved with SqliteStorage, removed from its list and reported to RefreshAction as
 * "update"; orders added through the Entrust methods are reported as "add".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GALMEZA.Common.Logs;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.VTrade;

namespace VTradePro.UI.Component
{
    public class CodTrade : IDisposable
    {
        /// <summary>
        /// The single shared instance, built by the static constructor; the constructor is private.
        /// </summary>
        public static CodTrade Instance;

        /// <summary>
        /// Both receivers send orders through this field. EntrustTos overwrites it on every call,
        /// while EntrustL2 sets it only when it is still null, so one of them must run before any
        /// order can fire.
        /// </summary>
        private static ITradeMsg TradeMsg;
        public List<StockOrder> OrderInfos;
        public List<StockOrder> ConditionOrders;

        /// <summary>
        /// Each cert is passed back into SubscribeMsg on the next Entrust call and handed to
        /// UnsubscribMsg in Dispose.
        /// </summary>
        private ISubscribeCert tosSubscribeResult;
        private ISubscribeCert l2SubscribeResult;

        static CodTrade()
        {
            Instance = new CodTrade();
        }

        public event Action<string, StockOrder> RefreshAction;

        private CodTrade()
        {
            OrderInfos = new List<StockOrder>();
            ConditionOrders = new List<StockOrder>();
        }

        /// <summary>
        /// Resubscribes every code in OrderInfos once, as one comma-joined list, e.g. "00700,00005",
        /// passing the previous cert in. With isAdd the new order must be the last one in the list.
        /// </summary>
        public void EntrustTos(IMarketMsg market, ITradeMsg tradeMsg, bool isAdd = false)
        {
            TradeMsg = tradeMsg;
            string computingStr = string.Empty;
            // Builds a list of distinct codes such as "00700,00005,"; the Trim below removes the
            // trailing comma, and an empty list gives an empty string.
            foreach (string code in OrderInfos.Select(so => so.StockCode).Distinct())
            {
                computingStr += code + ",";
            }

            tosSubscribeResult = market.SubscribeMsg(ReceiveTos, MarketType.HK, computingStr.Trim(','), MsgType.TOS, tosSubscribeResult);
            if (isAdd)
            {
                RefreshAction?.Invoke("add", OrderInfos[OrderInfos.Count - 1]);
            }
        }

        /// <summary>
        /// Works like EntrustTos but for ConditionOrders and L2 data. With isAdd, the newly added
        /// order must be the last entry in ConditionOrders.
        /// </summary>
        public void EntrustL2(IMarketMsg market, ITradeMsg tradeMsg, bool isAdd = false)
        {
            if (TradeMsg == null)
            {
                TradeMsg = tradeMsg;
            }
            string computingStr = string.Empty;
            foreach (string code in ConditionOrders.Select(so => so.StockCode).Distinct())
            {
                computingStr += code + ",";
            }

            l2SubscribeResult = market.SubscribeMsg(ReceiveL2, MarketType.HK, computingStr.Trim(','), MsgType.L2, l2SubscribeResult);
            if (isAdd)
            {
                RefreshAction?.Invoke("add", ConditionOrders[ConditionOrders.Count - 1]);
            }
        }

        private void ReceiveTos(object obj, object obj2)
        {
            try
            {
                // obj is the batch of ticks and obj2 is the code they belong to. A price that
                // fails to parse throws, and the remaining ticks in the batch are then skipped.
                foreach (Tos t in obj as List<Tos>)
                {
                    decimal price = decimal.Parse(t.Price);

                    foreach (StockOrder so in OrderInfos)
                    {
                        // Only started orders for this code that have not yet been sent are
                        // checked, and each of them has its NewestPrice updated from the tick.
                        if (!so.IsOrder && so.IsStart && so.StockCode == obj2.ToString())
                        {
                            bool isCompute = false;
                            so.NewestPrice = price;

                            switch (so.OrderType)
                            {
                                // Stop-profit fires when the ratio reaches Ratio. Stop-loss has a
                                // Ratio of 0 or below, so a Ratio of -5 fires at -5 or below.
                                case "止盈单":
                                    if (double.Parse(so.AssetBalanceRatio) >= so.Ratio)
                                        isCompute = true;

                                    break;
                                case "止损单":
                                    if (double.Parse(so.AssetBalanceRatio) <= so.Ratio)
                                        isCompute = true;
                                    break;
                            }
                            if (isCompute)
                            {
                                so.IsOrder = true;
                                // The result callback is ignored. The "2" in the argument array is
                                // the same value ReceiveL2 sends for any order that is not a buy.
                                TradeMsg.GetMsg((s, s1) => { }, MarketType.HK, MsgType.Order, false,
                                    new object[] { obj2, so.Price,so.StockNum, "2", 2 });
                            }
                        }
                    }
                    // Fired orders are collected into a copy first, so that they can be removed
                    // from OrderInfos while looping. Each one is then saved, removed and reported.
                    List<StockOrder> endOrders = OrderInfos.Where(o => o.IsOrder == true).ToList();
                    foreach (StockOrder so2 in endOrders)
                    {
                        SqliteStorage.Instance.EditStockOrder(so2);
                        OrderInfos.Remove(so2);
                        if (endOrders.Count > 0)
                            RefreshAction?.Invoke("update", so2);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("接收到TOS信息异常！", ex);
            }
        }

        // A book size as HsMarket writes it: plain below 1000, "K" up to a million, "M" above.
        private static float SizeToShares(string size)
        {
            if (size.EndsWith("M"))
                return float.Parse(size.TrimEnd('M')) * 1000000;
            if (size.EndsWith("K"))
                return float.Parse(size.TrimEnd('K')) * 1000;
            return float.Parse(size);
        }

        /// <summary>
        /// Level is 1-based, so Level 1 reads l2[0]. A buy order is checked against AskSize and any
        /// other order against BidSize. A Level beyond the book throws, and the exception is
        /// logged.
        /// </summary>
        private void ReceiveL2(object obj, object obj2)
        {
            try
            {
                List<L2> l2 = obj as List<L2>;
                // An empty book update is skipped, so no orders are checked or cleaned up for it.
                if (l2.Count > 0)
                {
                    foreach (StockOrder so in ConditionOrders)
                    {
                        if (!so.IsOrder && so.IsStart && so.StockCode == obj2.ToString())
                        {
                            if (so.BuyOrSell == "买")
                            {
                                string buy = l2[so.Level - 1].AskSize;
                                if (buy != null)
                                {
                                    // The size is in shares, "K" thousands or "M" millions,
                                    // e.g. "800", "12.5K" (12500), "2.5M" (2500000).
                                    if (SizeToShares(buy) >= so.ConditionStockNum)
                                    {
                                        so.IsOrder = true;
                                        // The buy side sends "1" in the argument array, where the
                                        // sell side below sends "2".
                                        TradeMsg.GetMsg((b, b1) => { }, MarketType.HK, MsgType.Order, false,
                                            new object[] { obj2, so.Price, so.StockNum, "1", 2 });
                                    }
                                }
                            }
                            else
                            {
                                string sell = l2[so.Level - 1].BidSize;
                                if (sell != null)
                                {
                                    if (SizeToShares(sell) >= so.ConditionStockNum)
                                    {
                                        so.IsOrder = true;
                                        TradeMsg.GetMsg((s, s1) => { }, MarketType.HK, MsgType.Order, false,
                                            new object[] { obj2, so.Price, so.StockNum, "2", 2 });
                                    }
                                }
                            }
                        }
                    }
                    // As in ReceiveTos, fired orders are copied out, then saved, removed and
                    // reported as "update".
                    List<StockOrder> endOrders = ConditionOrders.Where(o => o.IsOrder == true).ToList();
                    foreach (StockOrder so2 in endOrders)
                    {
                        SqliteStorage.Instance.EditStockOrder(so2);
                        ConditionOrders.Remove(so2);
                        if (endOrders.Count > 0)
                            RefreshAction?.Invoke("update", so2);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("接收到L2信息异常！", ex);
            }
        }

        public void Dispose()
        {
            // Both subscriptions are released through HsMarket.Instance.
            HsMarket.Instance.UnsubscribMsg(tosSubscribeResult);
            HsMarket.Instance.UnsubscribMsg(l2SubscribeResult);
        }
    }
}
