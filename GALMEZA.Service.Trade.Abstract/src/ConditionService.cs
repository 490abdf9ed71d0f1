/*
 * Abstract base for one market's condition service. Each symbol's conditions live in a
 * ConditionModel inside a concurrent dictionary. The service creates take-profit and stop-loss
 * conditions, asks the market monitor to subscribe to their symbols, and passes changes to
 * IConditionOperate for saving. The constructor wires the monitor's Triggered event to
 * Monitor_TriggeredAsync, which subclasses implement. The protected MarketType stamps new
 * conditions and filters loaded ones. Listeners learn of changes through ConditionChange, raised
 * with a condition ID or an empty string.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.Trade.Abstract.Enum;
using GALMEZA.Service.Trade.Abstract.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Service.Trade.Abstract
{
    public abstract class ConditionService : IConditionService
    {
        #region MyRegion

        /// <summary>
        /// 返回所有条件单
        /// </summary>
        public IEnumerable<Condition> AllCondition
        {
            get
            {
                // Lazy: the SelectMany runs when the caller enumerates, so the result reflects the
                // dictionary and lists at that moment.
                return DicConditions.Values.SelectMany(conditions => conditions.ListConditions);
            }
        }

        /// <summary>
        /// Stamped on each new condition, and used by AddConditions to keep only conditions of this
        /// market.
        /// </summary>
        protected ConditionMarketType MarketType { get; set; }

        /// <summary>
        /// 条件字典表
        /// </summary>
        protected ConcurrentDictionary<string, ConditionModel> DicConditions = new ConcurrentDictionary<string, ConditionModel>();

        /// <summary>
        /// 条件添加会触发该事件
        /// </summary>
        public event EventHandler<string> ConditionChange;
        #endregion

        #region 构造方法
        private IMarketMonitor monitor;

        private readonly IConditionOperate conditionOperate;

        public ConditionService(IMarketMonitor monitor, IConditionOperate conditionOperate)
        {
            this.monitor = monitor;
            // Ticks for every symbol the monitor subscribes to are delivered to the subclass
            // handler.
            this.monitor.Triggered += Monitor_TriggeredAsync;
            this.conditionOperate = conditionOperate;
        }

        protected abstract void Monitor_TriggeredAsync(object sender, MarketTriggerEventArgs e);

        protected abstract void InvalidTriggering();

        #endregion
        /// <summary>
        /// 条件单添加锁
        /// </summary>
        private static readonly object _conditionLock = new object();


        #region Methods
        /// <summary>
        /// 取消所有的止盈止损单
        /// </summary>
        /// <returns></returns>
        public bool CancleAll()
        {
            try
            {
                foreach (var conditionModel in DicConditions.Values)
                {
                    foreach (var condition in conditionModel.ListConditions)
                    {
                        // Conditions are marked Invalid rather than removed. Every
                        // SetConditionStatus call raises ConditionChange and saves, so N
                        // conditions cause N saves.
                        SetConditionStatus(condition, ConditionStatus.Invalid);
                    }
                }
                Logger.Singleton.Info("止盈止损|所有合约主动失效");
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 取消某个合约的止盈止损单
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public bool CancleAllBySymbol(string symbol)
        {
            // Unlike CancleAll, this removes the whole symbol entry. A missing symbol throws
            // KeyNotFoundException, and a remove that fails throws MethodAccessException.
            if (DicConditions.TryGetValue(symbol, out var dic))
            {
                var isSuccess = DicConditions.TryRemove(symbol, out var conditionModel);
                if (!isSuccess)
                {
                    throw new MethodAccessException($"无法移除合约:{symbol}的条件单");
                }
            }
            else
            {
                throw new KeyNotFoundException($"找不到合约:{symbol}相关的条件单");
            }
            Logger.Singleton.Info("止盈止损|合约主动失效|合约：" + symbol);
            ConditionChange?.Invoke(this, "");
            conditionOperate.SaveCondition();
            return true;
        }

        /// <summary>
        /// 取消单个条件委托
        /// </summary>
        /// <returns></returns>
        public bool CancleOne(string id)
        {
            foreach (var futuresConditionModel in DicConditions.Values)
            {
                var conditions = futuresConditionModel.ListConditions;
                var condition = conditions.FirstOrDefault(m => m.ID == id);
                // Only the first condition with this ID is invalidated, searching the symbols in
                // dictionary order. ConditionChange fires from SetConditionStatus with the ID and
                // again below with an empty string. The method returns false when no ID matches.
                if (condition != null)
                {
                    SetConditionStatus(condition, ConditionStatus.Invalid);
                    Logger.Singleton.Info("止盈止损|单个主动失效|合约：" + condition.Symbol + "|ID:" + id);
                    ConditionChange?.Invoke(this, "");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 添加止损单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="volume"></param>
        /// <param name="costPrice"></param>
        /// <param name="direction"></param>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public string StopLoss(string symbol, int volume, int size, decimal costPrice, TradeDirection direction, ITosTrigger trigger, decimal? profitLossRadio = null)
        {
            // StopLoss and TakeProfit differ only in the Name they pass, and ConditionModel uses
            // that Name to choose the trigger rule.
            return SetCondition(symbol, volume, size, "止损单", costPrice, direction, trigger, profitLossRadio);
        }

        /// <summary>
        /// 添加止盈单
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="volume"></param>
        /// <param name="costPrice"></param>
        /// <param name="direction"></param>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public string TakeProfit(string symbol, int volume, int size, decimal costPrice, TradeDirection direction, ITosTrigger trigger, decimal? profitLossRadio = null)
        {
            return SetCondition(symbol, volume, size, "止盈单", costPrice, direction, trigger, profitLossRadio);
        }

        /// <summary>
        /// Builds a new UnTrigger condition, stores it under its symbol, subscribes to the symbol's
        /// ticks and persists. Returns the existing ID when the condition is merged into one.
        /// </summary>
        private string SetCondition(string symbol, int volume, int size, string conditionName, decimal costPrice, TradeDirection direction, ITosTrigger trigger, decimal? profitLossRadio = null)
        {
            // Static lock, so creation is serialized across every service instance.
            lock (_conditionLock)
            {
                var conditionID = Guid.NewGuid().ToString("N");
                // OrderPrice starts equal to the trigger price. ProfitLossRadio becomes "0" when
                // no ratio is given; otherwise it is the ratio plus a percent sign, so 5.5 becomes
                // "5.5%".
                var condition = new Condition()
                {
                    ID = conditionID,
                    Name = conditionName,
                    Symbol = symbol,
                    Volume = volume,
                    TriggerPrice = trigger.TriggerPrice,
                    OrderPrice = trigger.TriggerPrice,
                    ConditionType = trigger.Type,
                    Direction = direction,
                    CostPrice = costPrice,
                    Count = size,
                    Status = ConditionStatus.UnTrigger,
                    AddTime = DateTime.Now,
                    TriggerTime = DateTime.Now,
                    MarketType =MarketType,
                    ProfitLossRadio = profitLossRadio == null ? "0" : profitLossRadio.ToString() + "%"
                };


                Logger.Singleton.Info("下止盈止损单：" + Newtonsoft.Json.JsonConvert.SerializeObject(condition).ToString());
                //2.保存条件单字典值
                DicConditions.AddOrUpdate(symbol, (key) =>
                {
                    // Inserting the empty model here makes AddOrUpdate's own insert fail, so it
                    // retries and runs the update branch below, and that branch is what adds the
                    // condition.
                    var isSuccess = DicConditions.TryAdd(symbol, new ConditionModel());
                    if (!isSuccess)
                        throw new System.MethodAccessException("添加" + conditionName + "失败");
                    return DicConditions[symbol];
                }, (key, val) =>
                {
                    // When InvalidCondition finds an UnTrigger condition with the same direction
                    // and trigger price, the new object is not stored and that condition's ID is
                    // returned instead.
                    if (InvalidCondition(val, condition))
                        val.AddCondition(condition);
                    else
                        conditionID = val.ListConditions.First(m => m.Status == ConditionStatus.UnTrigger && m.Direction == condition.Direction && m.TriggerPrice == condition.TriggerPrice).ID;
                    return val;
                });

                // The stock and futures monitors subscribe only once per symbol, so repeat calls
                // for a known symbol add no new subscription.
                monitor.SetTriggerAsync(symbol, trigger);

                // Raised with the existing ID when the condition was merged into an existing one.
                ConditionChange?.Invoke(this, conditionID);
                // The save runs inside the lock, so the file includes this condition before
                // another one can be created.
                conditionOperate.SaveCondition();
                return conditionID;
            }
        }

        /// <summary>
        /// 验证条件单是否合法
        /// </summary>
        /// <param name="futuresConditionModel">字典值</param>
        /// <param name="condition"></param>
        private bool InvalidCondition(ConditionModel futuresConditionModel, Condition condition)
        {

            //1.有相同触发点位的条件单修改数量
            var sameTriggerCondition = futuresConditionModel.ListConditions.FirstOrDefault(m => m.Status == ConditionStatus.UnTrigger && m.Direction == condition.Direction && m.TriggerPrice == condition.TriggerPrice);
            // The match ignores Name, so a take-profit and a stop-loss with equal price and
            // direction merge. Example: an UnTrigger BUY at 100 with Count 2, followed by a new
            // BUY at 100 with size 5, leaves one condition with Count 5 and returns false.
            if (sameTriggerCondition != null)
            {
                sameTriggerCondition.Count = condition.Count;
                return false;
            }

            //2.接近触发点位的条件单失效
            var isExists = futuresConditionModel.ListConditions.Exists(m => m.Status == ConditionStatus.Triggering && m.Direction == condition.Direction && m.TriggerPrice == condition.TriggerPrice);
            // A Triggering condition at the same price and direction makes the new one Invalid.
            // The new condition is still added and true is returned, so it appears in lists but
            // never matches a tick.
            if (isExists)
            {
                condition.Status = ConditionStatus.Invalid;
                //条件单输出
                Logger.Singleton.Info($"止盈止损|验证失效");
            }

            return true;
        }

        /// <summary>
        /// 添加条件单
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public bool AddConditions(IEnumerable<Condition> conditions)
        {
            // Keeping only this market's conditions lets LoadCondition pass the whole saved list
            // to both services. Grouping by Symbol gives one dictionary write per symbol.
            var dicConditions = conditions.Where(m => m.MarketType == MarketType).GroupBy(x => x.Symbol);
            foreach (var item in dicConditions)
            {
                var symbol = item.Key;
                DicConditions.AddOrUpdate(symbol, (key) =>
                {
                    var isSuccess = DicConditions.TryAdd(symbol, new ConditionModel());
                    if (!isSuccess)
                    {
                        throw new System.MethodAccessException("添加" + symbol + "失败");
                    }

                    // The empty model is inserted here, so AddOrUpdate's own add fails and it
                    // runs the update branch below, which adds the group's conditions.
                    return DicConditions[symbol];
                }, (key, val) =>
                {
                    // Appended without the merge check that SetCondition applies.
                    val.AddConditions(item.ToList());
                    return val;
                });

                // Subscribes the symbol with a null trigger, since the stock and futures monitors
                // read only the symbol.
                monitor.SetTriggerAsync(symbol, null);
            }

            return true;
        }

        /// <summary>
        /// 清空所有条件单
        /// </summary>
        /// <returns></returns>
        public bool Clear()
        {
            // Shares _lock with SetConditionStatus, so a clear cannot interleave with a status
            // change. Clear itself does not save.
            lock (_lock)
            {
                DicConditions.Clear();
                ConditionChange?.Invoke(this, "");
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Static, so every service instance shares it.
        /// </summary>
        private static readonly object _lock = new object();

        protected void SetConditionStatus(Condition condition, ConditionStatus conditionStatus)
        {
            lock (_lock)
            {
                // The status change, notification and save all happen under one lock, so listeners
                // and the file observe status changes in order.
                condition.Status = conditionStatus;
                ConditionChange?.Invoke(this, condition.ID);
                conditionOperate.SaveCondition();
                condition.TriggerTime = DateTime.Now;
            }
        }

        /// <summary>
        /// These setters only change the object. The change reaches the file at the next save, such
        /// as the one SetConditionStatus performs.
        /// </summary>
        protected void SetConditionOrderNumber(Condition condition, string number)
        {
            condition.OrderNumber = number;
        }

        protected void SetConditionOrderPrice(Condition condition, decimal price)
        {
            condition.OrderPrice = price;
        }

        protected void SetConditionTriggerTime(Condition condition, DateTime dt)
        {
            condition.TriggerTime = dt;
        }
    }
}
