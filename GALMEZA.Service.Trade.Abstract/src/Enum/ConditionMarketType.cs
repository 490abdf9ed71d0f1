/*
 * The market a condition belongs to. AddConditions keeps only conditions whose value equals the
 * service's own MarketType.
 */
using System;
using System.ComponentModel;

namespace GALMEZA.Service.Trade.Abstract.Enum
{
    /// <summary>
    /// 条件单市场类型
    /// </summary>
    public enum ConditionMarketType
    {
        [Description("期货")]
        FUTURES = 0,
        [Description("港股")]
        STOCK = 1
    }
}
