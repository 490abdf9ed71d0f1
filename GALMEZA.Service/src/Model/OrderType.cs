using System.ComponentModel;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 外部系统通用订单类型枚举值
    /// </summary>
    public enum OrderType : int
    {
        /// <summary>
        /// 竞价限价单
        /// </summary>
        [Description("竞价限价单")]
        BiddingAndLimited = 0,
        /// <summary>
        /// 竞价单
        /// </summary>
        [Description("竞价单")]
        Bidding = 1,
        /// <summary>
        /// 增强限价单
        /// </summary>
        [Description("限价单")]
        EnhanceLimited = 2,
        /// <summary>
        /// 限价单
        /// </summary>
        [Description("限价单")]
        Limited = 3,
        /// <summary>
        /// 特别限价单
        /// </summary>
        [Description("特别限价单")]
        SpecialLimited = 4,
        /// <summary>
        /// 市价单
        /// </summary>
        [Description("市价单")]
        Market = 5,
        /// <summary>
        /// 条件单
        /// </summary>
        [Description("条件单")]
        Conditional = 6,
        /// <summary>
        /// 二选一条件单
        /// </summary>
        [Description("二选一条件单")]
        OcoCondition = 7,
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")]
        CancelOrder = 8,
    }
}
