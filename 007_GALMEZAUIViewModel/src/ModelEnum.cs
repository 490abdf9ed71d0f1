using System;

namespace GALMEZA.UI.ViewModel
{
    public class ModelEnum
    {
        /// <summary>
        /// 窗体标志
        /// </summary>
        [Flags]
        public enum FormType
        {
            /// <summary>
            /// The values are sequential, not powers of two, so despite Flags they cannot be
            /// combined; for example TRADE_INFO_S | TRADE_INFO_F equals TOS_HK_S, and
            /// HasFlag(SELF_SELECT) is always true.
            /// </summary>
            NULL = -1,
            /// <summary>
            /// 自选
            /// </summary>
            SELF_SELECT = 0,

            /// <summary>
            /// the trade bar  子
            /// </summary>
            TRADE_INFO_S = 1,
            /// <summary>
            /// the trade bar  父
            /// </summary>
            TRADE_INFO_F = 2,
            /// <summary>
            /// TosGrid 子
            /// </summary>
            TOS_HK_S = 3,
            /// <summary>
            /// TosGrid 父
            /// </summary>
            TOS_HK_F = 4,
            /// <summary>
            /// lv2Grid 子
            /// </summary>
            LV2_HK_S = 5,
            /// <summary>
            /// lv2Grid 父
            /// </summary>
            LV2_HK_F = 6,
            /// <summary>
            /// KlindGrid 子
            /// </summary>
            KLINE_HK_S = 7,
            /// <summary>
            /// KlindGrid 父
            /// </summary>
            KLINE_HK_F = 8,
            /// <summary>
            /// OrderGrid 子
            /// </summary>
            ORDER_HK_S = 9,
            /// <summary>
            /// OrderGrid 父
            /// </summary>
            ORDER_HK_F = 10,
            /// <summary>
            /// ConditionGrid 子
            /// </summary>
            CONDITION_INFO_S = 11,
            /// <summary>
            /// 笔记明细表
            /// </summary>
            TICKER_HK = 12,
        }
        /// <summary>
        /// 类型
        /// </summary>
        [Flags]
        public enum FormMsgType
        {
            /// <summary>
            /// 退出
            /// </summary>
            exit = 0,
            /// <summary>
            /// 踢下线
            /// </summary>
            kittoff = 1,
            /// <summary>
            /// 普通消息
            /// </summary>
            info=2,
        }
    }
}
