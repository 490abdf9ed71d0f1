/*
 * Risk parameter kinds numbered from 0; todayAmountModel is 0 here but 2 in HsRiskType.
 */
using System.ComponentModel;

namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    public enum HsRiskParamType
    {
        [Description("今日亏损")]
        todayAmountModel = 0,
        [Description("本周亏损")]
        weekAmountModel,
        [Description("顶部回落")]
        topDownModel,
        [Description("单一持仓限制")]
        singlePositionLimit
    }
}
