using System.Collections.Generic;

namespace GALMEZA.Service.Trade.Abstract.Interface
{
    /// <summary>
    /// Per-symbol condition store used by ConditionService.
    /// </summary>
    interface IConditionModel
    {
        /// <summary>
        /// 止盈止损单集合
        /// </summary>
        List<Condition> ListConditions { get; set; }

        /// <summary>
        /// 添加一笔条件单
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        bool AddCondition(Condition condition);

        /// <summary>
        /// 添加一批条件单
        /// </summary>
        /// <param name="conditions">条件单</param>
        /// <returns></returns>
        bool AddConditions(IEnumerable<Condition> conditions);


        /// <summary>
        /// 获取目前需要触发的条件单
        /// </summary>
        /// <param name="tosTrigger"></param>
        /// <returns></returns>
        IEnumerable<Condition> GetTosTrrigerCondition(MarketTriggerEventArgs tosTrigger);
    }
}
