using System;
using System.Collections.Generic;

namespace GALMEZA.Service.Trade.Abstract
{
    /// <summary>
    /// 条件服务接口
    /// </summary>
    public interface IConditionService
    {
        /// <summary>
        /// 止盈委托
        /// </summary>
        /// <returns>条件单ID</returns>
        string TakeProfit(string symbol, int volume, int size, decimal costPrice, TradeDirection direction, ITosTrigger trigger, decimal? profitLossRadio = null);

        /// <summary>
        /// 止损委托
        /// </summary>
        /// <returns> 条件单ID</returns>
        string StopLoss(string symbol, int volume, int size, decimal costPrice, TradeDirection direction, ITosTrigger trigger, decimal? profitLossRadio = null);

        /// <summary>
        /// 返回所有条件单
        /// </summary>
        IEnumerable<Condition> AllCondition { get; }

        /// <summary>
        /// 添加一批条件单
        /// </summary>
        /// <param name="conditions">条件单</param>
        /// <returns></returns>
        bool AddConditions(IEnumerable<Condition> conditions);

        /// <summary>
        /// 清空所有条件单
        /// </summary>
        /// <returns></returns>
        bool Clear();

        /// <summary>
        /// 取消单个条件委托
        /// </summary>
        /// <returns></returns>
        bool CancleOne(string id);

        /// <summary>
        /// 取消某个合约的止盈止损单
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        bool CancleAllBySymbol(string symbol);

        /// <summary>
        /// 取消所有的止盈止损单
        /// </summary>
        /// <returns></returns>
        bool CancleAll();

        /// <summary>
        /// 条件单添加会触发该事件
        /// </summary>
        event EventHandler<string> ConditionChange;
    }
}
