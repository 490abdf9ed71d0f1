/*
 * Runs take-profit/stop-loss conditions for futures through a trading client singleton and a
 * market data service. Each connection registers push handlers, and position pushes start a
 * reconciliation that rebuilds condition statuses from the pending-order and fill lists; only then
 * does InvalidateCancel let market triggers through. A trigger is checked against held volume,
 * pending orders and other in-flight conditions, then sent as a limit order whose reply, order
 * push and fill push move the condition from Triggering to Tirggered or Invalid. Per-symbol rank-1
 * prices and tick size are cached in SymbolInfoDic, kept current by level-2 subscriptions, and
 * used to price RIVAL_PRICE orders.
 */
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using GALMEZA.Service.Model;
using GALMEZA.Service.Trade.Abstract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// 条件单服务
    /// </summary>
    public class FuturesConditionsService : ConditionService
    {
        /// <summary>
        /// Folder under the user's roaming application data; GetSlipPoint creates it when absent.
        /// </summary>
        static readonly string fileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VTradePro";
        /// <summary>
        /// Besides hot keys, GetSlipPoint reads the close-position slip point from this file.
        /// </summary>
        static readonly string configPath = fileDirectory + "\\HotKeys.Setup"; //用于储存热键配置

        /// <summary>
        /// Keyed by the condition symbol as given, before ConvertToTradeSymbol; entries are only
        /// added by InitSymbolInfo and never removed here.
        /// </summary>
        private ConcurrentDictionary<string, SymbolInfo> SymbolInfoDic { get; set; } = new ConcurrentDictionary<string, SymbolInfo>();
        static List<string> ConsoleLogLst = new List<string>();
        /// <summary>
        /// Serializes DealEntrust and DealDeliver, so an order push and a fill push for the same
        /// condition are handled one after the other.
        /// </summary>
        static object PushLock = new object();
        /// <summary>
        /// Guards only OrderResponseAct.
        /// </summary>
        static object OrderLock = new object();
        #region private member

        /// <summary>
        /// 当前时间 yyyy-MM-dd
        /// </summary>
        private string NowTime
        {
            // Shifts UTC by eight hours before formatting, so from 16:00 UTC onward the result is
            // already the next calendar date.
            get
            {
                DateTime dateTime = DateTime.UtcNow;
                dateTime = dateTime.AddHours(+8.0);
                return dateTime.ToString("yyyy-MM-dd");
            }
        }

        private readonly IFuturesMarketService futuresMarketService;
        private readonly IMarketMonitor marketMonitor;

        /// <summary>
        /// Only ConnectedEvent is hooked here; every other client handler is attached when a
        /// connection arrives.
        /// </summary>
        public FuturesConditionsService(IFuturesMarketService futuresMarketService, IMarketMonitor monitor,
            Trade.Abstract.Interface.IConditionOperate conditionOperate) : base(monitor, conditionOperate)
        {
            this.futuresMarketService = futuresMarketService;
            marketMonitor = monitor;
            MarketType = Trade.Abstract.Enum.ConditionMarketType.FUTURES;

            HsTradeFuturesClient.Instance.ConnectedEvent += Instance_ConnectedEvent;
        }

        /// <summary>
        /// These lists stay null until a push or query fills them; InvaliOrder refuses every order
        /// while positionLst or entrustsLst is null.
        /// </summary>
        private IEnumerable<Position> positionLst = null;
        private IEnumerable<Entrust> entrustsLst = null;
        private IEnumerable<Deliver> deliversLst = null;

        /// <summary>
        /// Static, so InvaliOrder checks are serialized across all instances of this service.
        /// </summary>
        private readonly static object lockObj = new object();
        private readonly static object lockMonitorTriggered = new object();
        /// <summary>
        /// Stays false until the startup reconciliation finishes; while false, market triggers are
        /// ignored and each position push restarts the reconciliation.
        /// </summary>
        private bool InvalidateCancel = false;
        private bool Inited = false;
        /// <summary>
        /// Starts false and follows the client connection state; SendOrderAsync invalidates a
        /// triggered condition while it is false.
        /// </summary>
        private bool AllowTrade = false;

        private void Instance_StateChange(object sender, ConnectionState e)
        {
            // Only Open enables trading; every other System.Data.ConnectionState value disables
            // it.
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

        private void Instance_ConnectedEvent(object sender, EventArgs e)
        {
            // Inited keeps these handlers from being attached again on a reconnect, which would
            // run each push handler twice.
            if (!Inited)
            {
                HsTradeFuturesClient.Instance.ConditionErrorMsg += HsTradePBFutures_ConditionErrorMsg;
                HsTradeFuturesClient.Instance.PositionPush += (_, positions) =>
                {
                    positionLst = positions.Select(b => b); ;

                    // Before InvalidateCancel is set, every position push asks for the
                    // pending-order list again, so reconciliation retries until one pass
                    // completes.
                    if (!InvalidateCancel)
                        InvalidTriggering();
                };
                HsTradeFuturesClient.Instance.StateChange += Instance_StateChange;
            }

            // These registrations run on every connection, and the cancel-list request refreshes
            // entrustsLst before any trigger needs it.
            HsTradeFuturesClient.Instance.GetMsg(DealEntrust, Model.MarketType.Futures, MsgType.NotifyEntrust, true);
            HsTradeFuturesClient.Instance.GetMsg(DealDeliver, Model.MarketType.Futures, MsgType.Trade, true);
            HsTradeFuturesClient.Instance.GetMsg(GetFuturesCancelList, Model.MarketType.Futures, MsgType.CancelList, false);

            Inited = true;
        }


        /// <summary>
        /// 行情引擎 触发事件通知 基类的AllCondition控制不可修改
        /// </summary>
        protected override void Monitor_TriggeredAsync(object sender, MarketTriggerEventArgs e)
        {
            // Triggers are handled one at a time, so the volume check for one condition sees the
            // Triggering status that SendOrderAsync set for the previous one.
            lock (lockMonitorTriggered)
            {
                // No order is sent until reconciliation has settled the statuses left from before
                // the connection.
                if (!InvalidateCancel) return;

                if (DicConditions.TryGetValue(e.Symbol, out ConditionModel conditionModel))
                {
                    // Loads the price snapshot before SendOrderAsync, which needs it to price
                    // RIVAL_PRICE orders.
                    if (!SymbolInfoDic.TryGetValue(e.Symbol, out _))
                        InitSymbolInfo(e.Symbol);

                    foreach (var condition in conditionModel.GetTosTrrigerCondition(e))
                    {
                        if (InvaliOrder(e.Symbol, condition))
                            SendOrderAsync(condition);
                        else
                        {
                            // A condition failing the volume check is invalidated, not retried.
                            SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Invalid);
                            Logger.Singleton.Info("止盈止损验证下单|期货|合约：" + condition.Symbol + "|ID:" + condition.ID);
                        }
                    }
                }
            }
        }

        private void SendOrderAsync(Trade.Abstract.Condition condition)
        {
            // Any other ConditionType is left as it is, keeping its current status.
            switch (condition.ConditionType)
            {
                case Trade.Abstract.ConditionEntrustType.LIMIT_PRICE://市价止盈或者止损时 判断可交易时间和交易权限
                    if (!AllowTrade)
                    {
                        SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Invalid);
                        return;
                    }
                    // The order goes out at TriggerPrice, with direction 1 for BUY and 2
                    // otherwise, and carries the condition ID so OrderResponseAct can match the
                    // reply.
                    var symbol = SymbolConvert.ConvertToTradeSymbol(condition.Symbol);

                    // Set before sending because OrderResponseAct only writes the entrust number
                    // into a condition that is still Triggering.
                    SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Triggering);

                    //用于回写委托单编号
                    HsTradeFuturesClient.Instance.GetMsg(OrderResponseAct, Model.MarketType.Futures, MsgType.Order, false,
                   symbol, condition.TriggerPrice, condition.Count, condition.Direction == Trade.Abstract.TradeDirection.BUY ? 1 : 2, OrderType.Limited, condition.ID);

                    break;
                case Trade.Abstract.ConditionEntrustType.RIVAL_PRICE://限价止盈或者止损时 判断可交易时间和交易权限 计算开仓方向和滑点 设置相应的价格委托
                    if (!AllowTrade)
                    {
                        SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Invalid);
                        return;
                    }

                    // Set before the price lookup; if the symbol has no cached info the condition
                    // only logs and stays Triggering without an order.
                    SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Triggering);

                    if (SymbolInfoDic.TryGetValue(condition.Symbol, out var symbolInfo))
                    {
                        var symbol2 = SymbolConvert.ConvertToTradeSymbol(condition.Symbol);
                        // Rereads the config file on every RIVAL_PRICE order and yields 0 when no
                        // setting is found.
                        decimal slipPoint = GetSlipPoint();
                        // Example: slip point 2 and tick size 0.5 give a slip price of 1.0; a BUY
                        // then bids the rank-1 sell price 3500 plus 1.0 = 3501, a SELL offers the
                        // rank-1 buy price 3499 minus 1.0 = 3498.
                        decimal slipPrice = slipPoint * symbolInfo.CommidityTickSize;
                        decimal price = condition.Direction == Trade.Abstract.TradeDirection.BUY ? ((decimal)symbolInfo.SellPrice + slipPrice) : ((decimal)symbolInfo.BuyPrice - slipPrice);

                        SetConditionOrderPrice(condition, price);

                        //用于回写委托单编号
                        HsTradeFuturesClient.Instance.GetMsg(OrderResponseAct, Model.MarketType.Futures, MsgType.Order, false,
                            symbol2, price, condition.Count, condition.Direction == Trade.Abstract.TradeDirection.BUY ? 1 : 2, OrderType.Limited, condition.ID);

                        var buysell = condition.Direction == Trade.Abstract.TradeDirection.BUY ? 1 : 2;
                        Logger.Singleton.Info($"止盈止损挂单|期货|合约：{condition.Symbol}|ID:{condition.ID}|方向:{buysell}|价格:{price}|" +
                            $"数量:{condition.Count}|当前买一价:{symbolInfo.BuyPrice}|当前卖一价:{symbolInfo.SellPrice}|滑点价格:{slipPoint * symbolInfo.CommidityTickSize}");
                    }
                    else
                        Logger.Singleton.Info("止盈止损挂单|期货|获取合约……" + condition.ID);

                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 用于回写委托单编号
        /// </summary>
        private void OrderResponseAct(object obj1, object a)
        {
            lock (OrderLock)
            {
                if (obj1 is OrderResponse response)
                {
                    // The request ID is split on '|': field 1 holds the symbol, stripped of spaces
                    // to match DicConditions keys, and field 3 the condition ID; replies with
                    // fewer than four fields are ignored.
                    var msgLst = response.RequestId.Split('|');
                    if (msgLst.Length >= 4)
                    {
                        var conditionID = msgLst[3];
                        if (DicConditions.TryGetValue(msgLst[1].Replace(" ", ""), out ConditionModel model))
                        {
                            // Only a condition still Triggering takes the number, so a late reply
                            // does not touch one already ended.
                            var condition = model.ListConditions.FirstOrDefault(m => m.ID == conditionID && m.Status == Trade.Abstract.ConditionStatus.Triggering);
                            if (condition != null)
                                SetConditionOrderNumber(condition, response.EntrustId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 监听错误信息并设置状态
        /// </summary>
        private void HsTradePBFutures_ConditionErrorMsg(object sender, string conditionID)
        {
            // Searches every condition regardless of status or symbol; an unknown ID is ignored.
            var condition = AllCondition.FirstOrDefault(m => m.ID == conditionID);
            if (condition != null)
                SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Invalid);
        }

        /// <summary>
        /// 验证是否可以下单
        /// </summary>
        private bool InvaliOrder(string symbol, Trade.Abstract.Condition condition)
        {
            lock (lockObj)
            {
                var tempSymbol = SymbolConvert.ConvertToTradeSymbol(symbol);
                // A BUY condition is checked against positions with Side 2 and pending orders
                // marked 买, a SELL against Side 1 and 卖.
                int Side = condition.Direction == Trade.Abstract.TradeDirection.BUY ? 2 : 1;
                string SideDesc = condition.Direction == Trade.Abstract.TradeDirection.BUY ? "买" : "卖";

                // No position or pending-order data yet means the order is refused.
                if (positionLst == null || entrustsLst == null) return false;
                var position = positionLst.FirstOrDefault(m => m.Symbol == tempSymbol && m.Side == Side);
                if (position != null)
                {
                    int entrushCount = entrustsLst.Count(m => m.Symbol == tempSymbol && m.BuyOrSell == SideDesc);

                    // Counts in-flight conditions of the same direction on this futures symbol.
                    int triggerCount = AllCondition.Count(m => m.Status == Trade.Abstract.ConditionStatus.Triggering && m != condition && m.Direction == condition.Direction
                               && m.MarketType == Trade.Abstract.Enum.ConditionMarketType.FUTURES && m.Symbol == condition.Symbol);

                    Logger.Singleton.Info($"止盈止损挂验证是否能下单|期货|ID:{condition.ID}|持仓:{position.Volume}|挂单数:{entrushCount}|触发中的数量:{triggerCount}");

                    // Example: volume 10, three other Triggering conditions, count 5 and two
                    // pending orders give 10 - 3 - 5 - 2 = 0, so the order is allowed; a count of
                    // 6 gives -1 and is refused.
                    return position.Volume - triggerCount - condition.Count - entrushCount >= 0;
                }
                else
                {
                    // Without a position on the checked side the order is refused.
                    return false;
                }
            }
        }

        private void DealEntrust(object entrustInfo, object a)
        {
            lock (PushLock)
            {
                // Handled only when the second argument is a bool and the first an EntrustPush.
                if (a is bool boolReturn && (entrustInfo is EntrustPush entrust))
                {
                    if (DicConditions.TryGetValue(entrust.Symbol.Replace(" ", ""), out ConditionModel conditionModel))
                    {
                        // Every push on a tracked symbol refreshes entrustsLst, so InvaliOrder
                        // counts current pending orders.
                        HsTradeFuturesClient.Instance.GetMsg(GetFuturesCancelList, Model.MarketType.Futures, MsgType.CancelList, false);

                        var EntrustSide = ((EntrustPush)entrust).EntrustSide;

                        // A condition matches when its order number equals either the entrust ID
                        // or the request ID of the push, and only while it is Triggering.
                        var condition = conditionModel.ListConditions.FirstOrDefault(m => (m.OrderNumber == entrust.EntrustId || m.OrderNumber == entrust.RequestId) && m.Status == Trade.Abstract.ConditionStatus.Triggering);
                        if (condition != null)
                        {
                            var status = entrust.Status;

                            // A fill is left to DealDeliver, which marks the condition Triggered;
                            // any other status than reported ends the condition as Invalid.
                            if (status != "已报" && status != "已成")
                            {
                                SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Invalid);
                                Logger.Singleton.Info($"止盈止损委托未报|合约：{condition.Symbol}|ID:{condition.ID}|挂单方向:{EntrustSide}|状态:{status}");
                                return;
                            }

                            // On 已报 or 已成 the stored number becomes the entrust ID, which
                            // DealDeliver matches fills against.
                            SetConditionOrderNumber(condition, entrust.EntrustId);
                        }
                    }
                }
            }
        }

        private void DealDeliver(object deliverInfo, object a)
        {
            lock (PushLock)
            {
                if (a is bool boolReturn && (deliverInfo is DeliverPush deliver))
                {
                    if (DicConditions.TryGetValue(deliver.Symbol.Replace(" ", ""), out ConditionModel conditionModel))
                    {
                        HsTradeFuturesClient.Instance.GetMsg(GetFuturesCancelList, Model.MarketType.Futures, MsgType.CancelList, false);

                        var condition = conditionModel.ListConditions.FirstOrDefault(m => m.OrderNumber == deliver.EntrustId && m.Status == Trade.Abstract.ConditionStatus.Triggering);
                        if (condition != null)
                        {
                            // Only a full fill marks the condition Tirggered; a partial fill
                            // leaves it Triggering and only logs.
                            if (deliver.EntrustAmount == deliver.DeliverAmount)
                            {
                                SetConditionStatus(condition, Trade.Abstract.ConditionStatus.Tirggered);
                                Logger.Singleton.Info($"止盈止损设置触发状态|期货|ID:{condition.ID}|合约：{deliver.Symbol}|挂单方向:{deliver.EntrustSide}|成交数量:{deliver.DeliverAmount}");
                            }
                            Logger.Singleton.Info($"止盈止损成交回报|期货|合约：{deliver.Symbol}|挂单方向:{deliver.EntrustSide}|成交数量:{deliver.DeliverAmount}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The list arrives asynchronously in InvalidateFuturesCancelList, which does the actual
        /// reconciliation.
        /// </summary>
        protected override void InvalidTriggering()
        {
            HsTradeFuturesClient.Instance.GetMsg(InvalidateFuturesCancelList, Model.MarketType.Futures, MsgType.CancelList, false);
        }

        private void InvalidateFuturesCancelList(object obj, object obj2)
        {
            try
            {
                // A payload that is not a List<Entrust> skips the pending-order check, but the
                // finally block still runs the fill check and sets InvalidateCancel.
                if (!(obj is List<Entrust> data))
                    return;

                // Entries in state 未报 are dropped, so they neither count as pending orders nor
                // keep a Triggering condition alive.
                data?.RemoveAll(m => m.EntrustState == "未报");
                entrustsLst = data;

                var allCondition = AllCondition.Where(m => m.Status == Trade.Abstract.ConditionStatus.Triggering);

                if (entrustsLst != null)
                {
                    // With no pending orders at all every Triggering condition is invalidated;
                    // otherwise only those whose OrderNumber is absent from the list, while the
                    // rest get their price cache and subscription.
                    if (entrustsLst.Count() <= 0)
                        allCondition.ToList().ForEach(m =>
                        {
                            SetConditionStatus(m, Trade.Abstract.ConditionStatus.Invalid);
                            Logger.Singleton.Info("止盈止损初始化挂单列表|期货|失效:" + m.ID);
                        });
                    else
                        foreach (var item in allCondition)
                        {
                            if (!entrustsLst.Any(m => m.EntrustId == item.OrderNumber))
                            {
                                SetConditionStatus(item, Trade.Abstract.ConditionStatus.Invalid);
                                Logger.Singleton.Info("止盈止损初始化挂单列表|期货|失效:" + item.ID);
                            }
                            else
                                InitSymbolInfo(item.Symbol);
                        }
                }

            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("止盈止损初始化挂单列表|期货|失败:" + ex.Message);
            }
            finally
            {
                // Runs even after an exception above, so the fill check and the opening of
                // InvalidateCancel do not depend on the pending-order step succeeding.
                HsTradeFuturesClient.Instance.GetMsg((deliverObj, _) =>
                {
                    try
                    {
                        deliversLst = deliverObj as List<Deliver>;
                        // Covers every Invalid condition, including those just invalidated above,
                        // so an order that filled and left the pending list gets its status back.
                        var needCloseDicOrder = AllCondition.Where(m => m.Status == Trade.Abstract.ConditionStatus.Invalid);
                        if (deliversLst != null)
                        {
                            foreach (var item in needCloseDicOrder)
                            {
                                var deliv = deliversLst.FirstOrDefault(m => m.EntrustId == item.OrderNumber && item.OrderNumber != null && m.EntrustId != null);
                                if (deliv != null)
                                {
                                    // A full fill restores Tirggered; a partial fill puts the
                                    // condition back to Triggering.
                                    if (deliv.EntrustAmount == deliv.DeliverVolume)
                                    {
                                        SetConditionStatus(item, Trade.Abstract.ConditionStatus.Tirggered);
                                        Logger.Singleton.Info("止盈止损初始化验证成交单|设置挂单已出发|合约：" + item.Name + "|ID:" + item.ID);
                                    }
                                    else
                                    {
                                        SetConditionStatus(item, Trade.Abstract.ConditionStatus.Triggering);
                                        Logger.Singleton.Info("止盈止损初始化验证成交单|设置挂单触发中|合约：" + item.Name + "|ID:" + item.ID);

                                    }

                                    // The trigger time is set only when DeliverTime parses;
                                    // otherwise it is left unchanged.
                                    if (DateTime.TryParse(deliv.DeliverTime, out var deliverTime))
                                        SetConditionTriggerTime(item, deliverTime);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Singleton.Info("止盈止损初始化验证成交单|期货|失败:" + ex.Message);
                    }
                    finally
                    {
                        // Conditions still waiting to trigger get their price cache and level-2
                        // subscription before triggers are accepted.
                        var waitSubscribe = AllCondition.Where(m => m.Status == Trade.Abstract.ConditionStatus.UnTrigger);
                        if (waitSubscribe != null)
                            waitSubscribe.ToList().ForEach(m =>
                            {
                                InitSymbolInfo(m.Symbol);
                            });

                        // Set last and even after a failed fill check, opening
                        // Monitor_TriggeredAsync and stopping position pushes from restarting
                        // reconciliation.
                        InvalidateCancel = true;
                    }
                }, Model.MarketType.Futures, MsgType.RealDeliver, false);
            }
        }

        /// <summary>
        /// Applies the same 未报 filter as InvalidateFuturesCancelList but only replaces entrustsLst,
        /// changing no statuses.
        /// </summary>
        private void GetFuturesCancelList(object obj, object obj2)
        {
            if (!(obj is List<Entrust> data))
                return;

            data?.RemoveAll(m => m.EntrustState == "未报");
            entrustsLst = data;
        }
        #endregion private member

        #region 滑点操作设置参数

        /// <summary>
        /// A config line whose first field parses to this value holds the slip point in its fourth
        /// field.
        /// </summary>
        private const int closePositionHashCode = 709771213;

        private decimal GetSlipPoint()
        {
            try
            {
                int slipPoint = 0;

                // Every read creates the directory if needed; a missing file yields 0.
                if (!Directory.Exists(fileDirectory))//判断目录是否存在
                    Directory.CreateDirectory(fileDirectory);
                if (!File.Exists(configPath))//判断文件是否存在
                    return slipPoint;

                // Fields are split on a full-width colon or a comma, with empty fields dropped.
                string[] keys = { "：", "," };
                var lines = File.ReadAllLines(configPath);
                Dictionary<int, string[]> localKeyCommands = new Dictionary<int, string[]>();
                foreach (var part in lines)
                {
                    var args = part.Split(keys, StringSplitOptions.RemoveEmptyEntries);
                    // Returns 0 at the first line with fewer than two fields, ignoring every line
                    // after it.
                    if (args.Length < 2)
                        return slipPoint;

                    if (int.TryParse(args[0], out int hashCode) && hashCode == closePositionHashCode)
                    {
                        // A matching line with only two or three fields throws here and the catch
                        // returns 0; a non-integer fourth field moves on to the next line.
                        if (int.TryParse(args[3], out int result))
                            return result;
                    }
                }
                return slipPoint;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("读取平仓滑点失败:" + ex.Message);
                return 0;
            }
        }

        #endregion

        #region Symbol Subscribe

        private void InitSymbolInfo(string symbol)
        {
            // The factory runs only for a symbol not yet cached, so a cached symbol is not
            // snapshotted or subscribed again.
            SymbolInfoDic.GetOrAdd(symbol, _symbol =>
            {
                SymbolInfo symbolInfo = new SymbolInfo();

                // Only rank-1 levels are used: the buy side sets BuyPrice and the sell side
                // SellPrice, and a side missing from the snapshot stays 0.
                var initData = futuresMarketService.RequestLevel2(_symbol).Where(m => m.Rank == 1);
                if (initData != null)
                {
                    foreach (var part in initData)
                    {
                        if (part.Side == SideType.Buy)
                            symbolInfo.BuyPrice = part.Price;
                        else if (part.Side == SideType.Sell)
                            symbolInfo.SellPrice = part.Price;
                    }
                }

                var futuresInfo = futuresMarketService.RequestFutureInfo(_symbol);
                if (futuresInfo != null)
                    symbolInfo.CommidityTickSize = (decimal)futuresInfo.CommodityTickSize;

                futuresMarketService.SubscribeLevel2Async(new Level2Subscribe((_, data) =>
                {
                    var updateData = data.Items.Where(m => m.Rank == 1);
                    // Updates write into the cached entry; pushes arriving before GetOrAdd has
                    // stored it fail TryGetValue and are dropped.
                    if (updateData != null && SymbolInfoDic.TryGetValue(_symbol, out var originSymbolInfo))
                    {
                        foreach (var part in updateData)
                        {
                            if (part.Side == SideType.Buy)
                                SymbolInfoDic[_symbol].BuyPrice = part.Price;
                            else if (part.Side == SideType.Sell)
                                SymbolInfoDic[_symbol].SellPrice = part.Price;
                        }
                    }
                }, _symbol));

                return symbolInfo;
            });
        }

        #endregion
    }

    /// <summary>
    /// Mutable per-symbol cache of rank-1 buy and sell prices and tick size, written by the
    /// InitSymbolInfo subscription and read by SendOrderAsync.
    /// </summary>
    internal class SymbolInfo
    {
        public decimal CommidityTickSize { get; internal set; }
        public float BuyPrice { get; internal set; }
        public float SellPrice { get; internal set; }
    }
}
