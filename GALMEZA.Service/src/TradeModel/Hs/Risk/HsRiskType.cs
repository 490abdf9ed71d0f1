/*
 * Risk monitor kinds start at 1; weekAmountModel and topDownModel implicitly become 3 and 4.
 */
using System.ComponentModel;

namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    public enum HsRiskType
    {
        [Description("亏损额监控")]
        largeLoss=1,
        [Description("今日亏损")]
        todayAmountModel=2,
        [Description("本周亏损")]
        weekAmountModel,
        [Description("顶部回落")]
        topDownModel,
    }
}
