/*
 * Risk levels numbered 1–4; Danger and ClosePosition share the same Description text.
 */
using System.ComponentModel;

namespace GALMEZA.Service.TradeModel.Hs.Risk
{
    public enum HsRiskFrmType
    {
        [Description("安全")]
        Safe = 1,
        [Description("警示")]
        Warn = 2,
        [Description("危险")]
        Danger = 3,
        [Description("危险")]
        ClosePosition = 4,
    }
}
