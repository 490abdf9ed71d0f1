/*
 * Holds one symbol's conditions and, for a price tick, picks out the untriggered ones whose
 * trigger price has been reached. Additions go straight into ListConditions without taking a lock.
 * Only the matching query takes the lock, and because that lock is static, every instance shares
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Service.Trade.Abstract.Interface;

namespace GALMEZA.Service.Trade.Abstract
{
    public class ConditionModel : IConditionModel
    {
        /// <summary>
        /// 止盈止损单集合
        /// </summary>
        public List<Condition> ListConditions { get; set; } = new List<Condition>();
        /// <summary>
        /// Static, so trigger matching is serialized across the models of all symbols.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Always returns true. Duplicates are kept as separate entries.
        /// </summary>
        public bool AddCondition(Condition condition)
        {
            ListConditions.Add(condition);
            return true;
        }

        /// <summary>
        /// 批量添加条件单
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public bool AddConditions(IEnumerable<Condition> conditions)
        {
            // A null sequence throws here. Otherwise every element is appended and the method
            // returns true.
            foreach (var condition in conditions)
            {
                ListConditions.Add(condition);
            }
            return true;
        }


        /// <summary>
        /// 获取符合触发条件的止盈止损单
        /// </summary>
        /// <param name="tosTrigger"></param>
        /// <returns></returns>
        public IEnumerable<Condition> GetTosTrrigerCondition(MarketTriggerEventArgs tosTrigger)
        {
            // The query is built and evaluated under the lock. The returned sequence is a snapshot
            // and does not read ListConditions later.
            lock (locker)
            {
                //止盈 买方向
                var takeProfitBuyConditions = ListConditions.Where(m => m.Direction == TradeDirection.BUY && m.Status == ConditionStatus.UnTrigger && m.Name == "止盈单" && m.TriggerPrice >= tosTrigger.Price).OrderByDescending(m => m.TriggerPrice);
                //止盈 卖方向
                var takeProfitSellConditions = ListConditions.Where(m => m.Direction == TradeDirection.SELL && m.Status == ConditionStatus.UnTrigger && m.Name == "止盈单" && m.TriggerPrice <= tosTrigger.Price).OrderBy(m => m.TriggerPrice);

                //止损 买方向
                var stopLossBuyConditions = ListConditions.Where(m => m.Direction == TradeDirection.BUY && m.Status == ConditionStatus.UnTrigger && m.Name == "止损单" && m.TriggerPrice <= tosTrigger.Price).OrderBy(m => m.TriggerPrice);
                //止损 卖方向
                var stopLossSellConditions = ListConditions.Where(m => m.Direction == TradeDirection.SELL && m.Status == ConditionStatus.UnTrigger && m.Name == "止损单" && m.TriggerPrice >= tosTrigger.Price).OrderByDescending(m => m.TriggerPrice);

                // A match needs status UnTrigger and a Name exactly equal to the strings
                // SetCondition writes, and a null TriggerPrice never compares true. Example at
                // tick price 100: a BUY take-profit at 101 and a SELL stop-loss at 100 both match,
                // but a BUY stop-loss at 101 does not. Results come grouped as take-profit buy,
                // take-profit sell, stop-loss buy, then stop-loss sell, each group ordered by
                // trigger price.
                return takeProfitBuyConditions.Concat(takeProfitSellConditions).Concat(stopLossBuyConditions).Concat(stopLossSellConditions).ToList();//触发条件单
            }
        }
    }
}
