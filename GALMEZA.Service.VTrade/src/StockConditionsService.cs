/*
 * Runs take-profit and stop-loss conditions for Hong Kong stocks over the HsTradeClient trading
 * connection and the HsMarket quote feed. On connect it subscribes to trading pushes and asks for
 * entrust, fill and cancel-list messages. The first position push starts a reconciliation that
 * lines stored conditions up with open entrusts and today's fills, and market triggers are ignored
 * until that has run. Afterwards each triggered condition is checked against the held position
 * before an order is sent. Order, entrust and fill callbacks then move the condition to
 * Triggering, Triggered or Invalid.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.Trade.Abstract.Enum;
using GALMEZA.Service.Trade.Abstract.Interface;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// 证券止盈止损（香港股票）
    /// </summary>
    public class StockConditionsService : ConditionService
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this service.
        /// </summary>
        private static readonly object lockInvalidateOrder = new object();
        private static readonly object lockMonitorTriggered = new object();

        private Market.IMarketMsg market;
        private IMarketMonitor marketMonitor;
        /// <summary>
        /// Caches filled by push and query callbacks; InvaliOrder refuses every order while
        /// positionLst or entrustsLst is still null.
        /// </summary>
        private IEnumerable<Position> positionLst;
        private IEnumerable<Entrust> entrustsLst;
        private IEnumerable<Deliver> deliversLst;
        /// <summary>
        /// Today's date in UTC+8, computed once in the constructor, so a service left running past
        /// midnight keeps asking for fills of its start date.
        /// </summary>
        private readonly string NowTime;

        public StockConditionsService(IMarketMonitor monitor, IConditionOperate conditionOperate) : base(monitor, conditionOperate)
        {

            // Adding eight hours to UTC gives the Hong Kong calendar date without depending on the
            // server's time zone.
            var dtNow = DateTime.UtcNow;
            dtNow = dtNow.AddHours(8);
            NowTime = dtNow.ToString("yyyy-MM-dd");
            marketMonitor = monitor;
            MarketType = ConditionMarketType.STOCK;
            market = Market.StockMarket.HsMarket.Instance;
            // Everything else is wired up in the connect handler, so no trading pushes are
            // processed before the first connection.
            HsTradeClient.Instance.ConnectedEvent += Instance_ConnectedEvent;

        }

        /// <summary>
        /// Only Open allows orders; any other single state listed here blocks them, and
        /// SendOrderAsync then marks triggered conditions Invalid instead of sending.
        /// </summary>
        private void Instance_StateChange(object sender, ConnectionState e)
        {
            switch (e)
            {
                case ConnectionState.Open:
                    AllowTrade = true;
                    break;
                case ConnectionState.Closed:
                case ConnectionState.Connecting:
                case ConnectionState.Executing:
                case ConnectionState.Fetching:
                case ConnectionState.Broken:
                    AllowTrade = false;
                    break;
            }
        }

        /// <summary>
        /// Inited stops handlers from being attached twice on reconnect; InvalidateCancel becomes
        /// true once reconciliation has run and gates both trigger handling and further
        /// reconciliation.
        /// </summary>
        private bool Inited;
        private bool InvalidateCancel;
        private bool AllowTrade;

        private void Instance_ConnectedEvent(object sender, EventArgs e)
        {
            // Handlers are attached on the first connect only, while the message requests below
            // are repeated on every connect.
            if (!Inited)
            {
                HsTradeClient.Instance.ConditionErrorMsg += HsTradePBFutures_ConditionErrorMsg;
                HsTradeClient.Instance.PositionPush += (_, positions) =>
                {
                    // Keeps the pushed positions for InvaliOrder; until reconciliation has run,
                    // each position push starts it again.
                    positionLst = positions.Select(b => b);
                    if (!InvalidateCancel) InvalidTriggering();
                };
                HsTradeClient.Instance.StateChange += Instance_StateChange;
            }

            HsTradeClient.Instance.GetMsg(DealEntrust, Model.MarketType.HK, MsgType.NotifyEntrust, true);
            HsTradeClient.Instance.GetMsg(DealDeliver, Model.MarketType.HK, MsgType.Trade, true);
            HsTradeClient.Instance.GetMsg(GetStockCancelList, Model.MarketType.HK, MsgType.CancelList, false);
            Inited = true;
        }

        protected override void Monitor_TriggeredAsync(object sender, MarketTriggerEventArgs e)
        {
            lock (lockMonitorTriggered)
            {
                // Triggers that arrive before reconciliation are dropped, not queued.
                if (!InvalidateCancel) return;
                if (this.DicConditions.TryGetValue(e.Symbol, out ConditionModel cenditionModel))
                {
                    var conditions = cenditionModel.GetTosTrrigerCondition(e);
                    foreach (var condition in conditions)
                    {
                        // Conditions the position cannot cover are marked Invalid without sending
                        // anything.
                        if (InvaliOrder(e.Symbol, condition))
                            SendOrderAsync(condition);
                        else
                            base.SetConditionStatus(condition, ConditionStatus.Invalid);

                    }
                }
            }
        }
        private void SendOrderAsync(Condition condition)
        {
            string symbol;
            switch (condition.ConditionType)
            {
                //市价
                case ConditionEntrustType.LIMIT_PRICE:
                    {
                        if (!AllowTrade)
                        {
                            base.SetConditionStatus(condition, ConditionStatus.Invalid);
                            break;
                        }
                        base.SetConditionStatus(condition, ConditionStatus.Triggering);
                        symbol = condition.Symbol;
                        // Positive Volume gives trade side 2, otherwise 3; the same mapping is
                        // used for rival-price orders.
                        var tradeSide = condition.Volume > 0 ? 2 : 3;
                        // Sends TriggerPrice with OrderType.Market and the condition ID;
                        // OrderResponseAct later reads that ID back out of the response's
                        // RequestId.
                        HsTradeClient.Instance.GetMsg(OrderResponseAct,
                            Model.MarketType.HK, MsgType.Order, false, symbol, condition.TriggerPrice, condition.Count, tradeSide, OrderType.Market, condition.ID);
                    }
                    break;
                //对手价
                case ConditionEntrustType.RIVAL_PRICE:
                    {
                        if (!AllowTrade)
                        {
                            base.SetConditionStatus(condition, ConditionStatus.Invalid);
                            break;
                        }
                        base.SetConditionStatus(condition, ConditionStatus.Triggering);


                        symbol = condition.Symbol;
                        // The order is sent only from the L2 quote callback; if the list comes
                        // back empty nothing is sent and the condition stays Triggering until
                        // reconciliation or an error push changes it.
                        market.GetMsg((obj, obj2) =>
                        {
                            var l2 = obj as List<L2>;
                            if (l2.Count > 0)
                            {
                                decimal counterPrice = 0;
                                // A buy takes the first ask; if that is missing, unparsable or
                                // negative, and for every sell, the first bid is used.
                                if (condition.Direction == TradeDirection.BUY && l2[0].AskPrice != null && float.TryParse(l2[0].AskPrice, out float askPrice) && askPrice >= 0)
                                    counterPrice = decimal.Parse(l2[0].AskPrice);
                                else if (l2[0].BidPrice != null && float.TryParse(l2[0].BidPrice, out float bidPrice) && bidPrice >= 0)
                                    counterPrice = decimal.Parse(l2[0].BidPrice);
                                // Zero means no usable quote, so the condition is made Invalid
                                // rather than sent at zero.
                                if (counterPrice != 0)
                                {
                                    SetConditionOrderPrice(condition, counterPrice);
                                    var tradeSide = condition.Volume > 0 ? 2 : 3;
                                    HsTradeClient.Instance.GetMsg(OrderResponseAct, Model.MarketType.HK, MsgType.Order, false, symbol, counterPrice, condition.Count, tradeSide, OrderType.Market, condition.ID);
                                    Logger.Singleton.Info($"止盈止损挂单|合约：{condition.Symbol}|方向:{tradeSide}|价格:{counterPrice}|数量:{condition.Count}");
                                }
                                else
                                {
                                    Logger.Singleton.Info("止盈止损挂单|Lv2为null……" + condition.ID);
                                    SetConditionStatus(condition, ConditionStatus.Invalid);
                                }
                            }
                        }, Model.MarketType.HK, symbol, MsgType.L2);

                    }
                    break;
            }
        }
        /// <summary>
        /// 下单后回调填充挂单编号
        /// </summary>
        private void OrderResponseAct(object obj1, object a)
        {
            lock (PushLock)
            {
                var orderResponse = (OrderResponse)obj1;
                if (orderResponse != null)
                {
                    // RequestId is split on '-'; part 1 plus ".HK" is the condition key and part 3
                    // the condition ID, e.g. "x-00700-y-42" looks up "00700.HK" and ID "42".
                    var conditionRefs = orderResponse.RequestId.Split('-');
                    if (conditionRefs.Length >= 4)
                    {
                        var conditionID = conditionRefs[3];
                        if (DicConditions.TryGetValue(conditionRefs[1] + ".HK", out ConditionModel model))
                        {
                            var condition = model.ListConditions.FirstOrDefault(m => m.ID == conditionID);
                            if (condition != null)
                            {
                                SetConditionOrderNumber(condition, orderResponse.EntrustId);
                            }
                        }
                    }
                }
            }
        }
        private void HsTradePBFutures_ConditionErrorMsg(object sender, string conditionID)
        {
            // Error pushes carry only the condition ID, so every condition is searched, whatever
            // its symbol.
            var condition = AllCondition.FirstOrDefault(m => m.ID == conditionID);
            if (condition != null)
                base.SetConditionStatus(condition, ConditionStatus.Invalid);
        }

        private bool InvaliOrder(string symbol, Condition condition)
        {
            // No order is allowed until both positions and open entrusts have arrived.
            if (positionLst == null || entrustsLst == null) return false;
            lock (lockInvalidateOrder)
            {
                var position = positionLst.FirstOrDefault(m => m.Symbol == symbol);
                if (position != null)
                {
                    // Sums the absolute total of open entrust volume of sides 2 and 3 for the
                    // symbol.
                    var invalidVolume = Math.Abs(entrustsLst.Where(m => m.Symbol == symbol && (m.Side == 2 || m.Side == 3)).Sum(a => a.EntrustVolume));
                    // Counts the other Triggering stock conditions on the same symbol; this is a
                    // number of conditions, not of shares.
                    var conVolume = AllCondition.Count(m => m.Status == ConditionStatus.Triggering && m != condition && m.MarketType == ConditionMarketType.STOCK && m.Symbol == condition.Symbol);
                    // Example: position 1000, 2 other Triggering conditions, Count 500, entrusts
                    // 300 gives 1000 - 2 - 500 - 300 = 198, which is not negative, so the order
                    // may go.
                    return (Math.Abs(position.Volume) - conVolume - condition.Count - invalidVolume) >= 0;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 委托推送处理
        /// </summary>
        private void DealEntrust(object entrustInfo, object a)
        {
            lock (PushLock)
            {
                if (a is bool isOrderPush)
                {
                    var entrust = entrustInfo as EntrustPush;
                    // Pushed symbols can hold spaces, which are removed before the lookup.
                    if (DicConditions.TryGetValue(entrust.Symbol.Replace(" ", ""), out ConditionModel model))
                    {
                        var side = entrust.EntrustSide;
                        // The order number may equal the entrust ID or the request ID, and only
                        // Triggering conditions are matched.
                        var condition = model.ListConditions.FirstOrDefault(m => (m.OrderNumber == entrust.EntrustId || m.OrderNumber == entrust.RequestId) && m.Status == ConditionStatus.Triggering);
                        // Any status other than reported, not reported, pending report or partly
                        // filled marks the condition Invalid; DealDeliver matches only Triggering
                        // conditions, so a later fill push no longer marks it Triggered.
                        if (condition != null && (entrust.Status != "已报" && entrust.Status != "未报" && entrust.Status != "待报" && entrust.Status != "部分成交"))
                        {
                            SetConditionStatus(condition, ConditionStatus.Invalid);
                            Logger.Singleton.Info($"止盈止损委托回报|合约：{condition.Symbol}|挂单方向:{side}|状态:{entrust?.Status}");
                        }
                        HsTradeClient.Instance.GetMsg(GetStockCancelList, Model.MarketType.HK, MsgType.CancelList, false);
                    }
                }
            }
        }
        private void DealDeliver(object deliverInfo, object a)
        {
            // The 102 fill push comes as its JSON text; the fill is matched from the DeliverPush of
            // the 101 order report.
            if (a is bool && deliverInfo is DeliverPush deliver)
            {
                if (DicConditions.TryGetValue(deliver.Symbol, out ConditionModel model))
                {
                    var condition = model.ListConditions.FirstOrDefault(m => m.OrderNumber == deliver.EntrustId && m.Status == ConditionStatus.Triggering);
                    if (condition != null)
                    {
                        // Only a complete fill marks the condition Triggered; a partial fill is
                        // just logged.
                        if (deliver.EntrustAmount == deliver.DeliverAmount)
                            base.SetConditionStatus(condition, ConditionStatus.Tirggered);
                        Logger.Singleton.Info($"止盈止损成交回报|合约：{deliver.Symbol}|挂单方向:{deliver.EntrustSide}|数量:{deliver.DeliverAmount}");
                    }
                    HsTradeClient.Instance.GetMsg(GetStockCancelList, Model.MarketType.HK, MsgType.CancelList, false);

                }
            }
        }
        protected override void InvalidTriggering()
        {
            HsTradeClient.Instance.GetMsg(InvalidateFuturesCancelList, Model.MarketType.HK, MsgType.CancelList, false);
        }
        private void InvalidateFuturesCancelList(object obj, object obj2)
        {
            try
            {
                var list = obj as List<Entrust>;
                if (list == null) return;
                // Unreported entrusts are dropped so that they count neither toward position usage
                // nor as live orders.
                list?.RemoveAll(m => m.EntrustState == "未报");
                entrustsLst = list;
                var cances = AllCondition.Where(m => m.Status == ConditionStatus.Triggering);
                if (entrustsLst != null)
                {
                    // Each Triggering condition with no matching open entrust is made Invalid;
                    // with no open entrusts at all, every one is.
                    if (entrustsLst.Count() <= 0)
                    {
                        cances.ToList().ForEach(m =>
                        {
                            SetConditionStatus(m, ConditionStatus.Invalid);
                        });
                    }
                    else
                    {
                        foreach (var item in cances)
                        {
                            if (!entrustsLst.Any(m => m.EntrustId == item.OrderNumber))
                            {
                                SetConditionStatus(item, ConditionStatus.Invalid);
                            }
                        }
                    }
                    // Today's fills then restore Invalid conditions whose order did trade: a full
                    // fill gives Triggered, a partial one Triggering, and the fill time is stored
                    // when it parses.
                    HsTradeClient.Instance.GetMsg((deliverObj, _) =>
                    {
                        deliversLst = deliverObj as List<Deliver>;
                        var cancesf = AllCondition.Where(m => m.Status == ConditionStatus.Invalid);
                        if (deliversLst != null)
                        {
                            foreach (var item in cancesf)
                            {
                                var deliver = deliversLst.FirstOrDefault(m => m.EntrustId == item.OrderNumber && item.OrderNumber != null && m.EntrustId != null);
                                if (deliver != null)
                                {
                                    if (deliver.EntrustAmount == deliver.DeliverVolume)
                                        SetConditionStatus(item, ConditionStatus.Tirggered);
                                    else
                                        SetConditionStatus(item, ConditionStatus.Triggering);

                                    if (DateTime.TryParse(deliver.DeliverTime, out DateTime dtTime))
                                        SetConditionTriggerTime(item, dtTime);
                                }
                            }
                        }
                    }, Model.MarketType.HK, MsgType.RealDeliver, false, NowTime, NowTime);
                    // Set here and again in finally, so triggers are accepted even if the entrust
                    // list is null or an exception was logged, and possibly before the fill
                    // callback has run.
                    InvalidateCancel = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("止盈止损验证挂单|期货|失败:" + ex.Message); ;
            }
            finally
            {
                InvalidateCancel = true;
            }
        }
        /// <summary>
        /// Refreshes entrustsLst after entrust and fill pushes with the same unreported filter,
        /// without changing any condition.
        /// </summary>
        private void GetStockCancelList(object obj, object obj2)
        {
            var list = obj as List<Entrust>;
            if (list == null) return;
            list?.RemoveAll(m => m.EntrustState == "未报");
            entrustsLst = list;
        }

        /// <summary>
        /// Serialises OrderResponseAct and DealEntrust so order numbers and statuses are not
        /// updated at the same time.
        /// </summary>
        private static object PushLock = new object();
    }
}
