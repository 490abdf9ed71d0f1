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
            // 以下为窗体保存到布局（Model.Type）并按此恢复的类型
            /// <summary>
            /// 股票下单
            /// </summary>
            OrderForm = 13,
            /// <summary>
            /// 期货下单
            /// </summary>
            OrderFutureForm = 14,
            /// <summary>
            /// 股票交易信息
            /// </summary>
            PositionL2Form = 15,
            /// <summary>
            /// 期货交易信息
            /// </summary>
            PositionFutureForm = 16,
            /// <summary>
            /// 股票TOS
            /// </summary>
            TosForm = 17,
            /// <summary>
            /// 期货TOS
            /// </summary>
            TosFutureForm = 18,
            /// <summary>
            /// 股票L2
            /// </summary>
            L2Form = 19,
            /// <summary>
            /// 股票L2（Sf行情）
            /// </summary>
            L2SfForm = 20,
            /// <summary>
            /// 期货L2
            /// </summary>
            L2FutureForm = 21,
            /// <summary>
            /// 股票K线
            /// </summary>
            KLine = 22,
            /// <summary>
            /// 期货K线
            /// </summary>
            KLineFuture = 23,
            /// <summary>
            /// 条件单
            /// </summary>
            ConditionForm = 24,
            /// <summary>
            /// Ticker
            /// </summary>
            TickerForm = 25,
            /// <summary>
            /// 改单输入框所在面板：交易信息
            /// </summary>
            TradeInfo = 26,
            /// <summary>
            /// 改单输入框所在面板：L2
            /// </summary>
            L2Trade = 27,
            /// <summary>
            /// 工具箱
            /// </summary>
            ToolManageForm = 28,
            /// <summary>
            /// AH异动监控
            /// </summary>
            QuantForm = 29,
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
            /// <summary>
            /// 是/否
            /// </summary>
            YesOrNo = 3,
            /// <summary>
            /// 是/否/取消
            /// </summary>
            YesNoCancel = 4,
        }
    }
}
