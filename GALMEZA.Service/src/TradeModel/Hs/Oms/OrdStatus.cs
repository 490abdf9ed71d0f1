/*
 * Order states, each with display text in a Description attribute. The numbers are explicit and do
 * not follow declaration order: ALL_CANCELING (6) comes after PART_CANCELED (9).
 */
using System.ComponentModel;

namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 订单状态
    /// </summary>
    public  enum OrdStatus
    {
        /// <summary>
        /// OMS没有此枚举,订单未报(自动卖出)
        /// </summary>
        [Description("未报")]
        NOT_REPORT=0,
        /// <summary>
        /// This member has the same Description as NOT_REPORT, so the text alone cannot be mapped
        /// back to one value.
        /// </summary>
        [Description("未报")]
        NOT_REPORT1 = 1,
        [Description("待报")]
        REPORTING = 2,
        [Description("已报")]
        REPORTED = 3,
        /// <summary>
        /// 部分成交
        /// </summary>
        [Description("部分成交")]
        PART_FINISHED = 4,
        [Description("已成")]
        ALL_FINISHED = 5,
        [Description("部分待撤")]
        PART_CANCELING = 8,
        [Description("部分撤单")]
        PART_CANCELED=9,
        [Description("撤销中")]
        ALL_CANCELING = 6,
        [Description("已撤销")]
        ALL_CANCELED = 7,
        /// <summary>
        /// (自动卖出专用)，
        /// </summary>
        [Description("拒绝")]
        REJECTED = 10,
        /// <summary>
        /// (自动卖出专用)，
        /// </summary>
        [Description("已作废")]
        DISABLED = 11,
        /// <summary>
        /// This member has the same Description as ALL_CANCELED (7), so display text cannot tell
        /// the two states apart.
        /// </summary>
        [Description("已撤销")]
        CALL_CANCELED=12,
        /// <summary>
        /// (自动卖出专用)，跳空新股会出现此状态，只有当港/美交易时段内获取到此状态则可以理解为跳空，同时配合”提交原因”进行处理：注：取消原因或拒绝原因
        /// </summary>
        [Description("撤单拒绝")]
        CALL_REJECT=13,
        /// <summary>
        /// 改单中
        /// </summary>
        [Description("改单中")]
        CHANGEORDING=14,
        [Description("改单拒绝")]
        CHANGEORDER_REJECTED=15,
    }
}
