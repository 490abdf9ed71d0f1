/*
 * New conditions start as UnTrigger, cancels set them to Invalid, and only UnTrigger conditions
 * are matched against ticks.
 */
using System.ComponentModel;

namespace GALMEZA.Service.Trade.Abstract
{
    /// <summary>
    /// 条件单状态
    /// </summary>
    public enum ConditionStatus
    {
        [Description("未触发")]
        UnTrigger = 0,
        [Description("触发中")]
        Triggering = 1,
        [Description("已触发")]
        Tirggered = 2,
        [Description("已失效")]
        Invalid = 3
    }
}
