using GALMEZA.Service;
using System;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 委托
    /// </summary>
    public class Entrust
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Side { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public string BuyOrSell { get; set; }

        /// <summary>
        /// 买卖方向  对应oms字段side 
        /// </summary>
        public string SideDesc { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal EntrustPrice { get; set; }

        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustVolume { get; set; }
        //合约乘数
        public string EntrustVolumeUnitStr { get; set; }
        //委托价格 委托量   格式化后用于界面展示
        public string EntrustPriceVolume => $"{EntrustPrice}/{EntrustVolumeUnitStr}";  

        /// <summary>
        /// 委托时间
        /// </summary>
        public string EntrustTime { get; set; }
        //格式化后用于界面展示
        public string EntrustTimeStr { get; set; }
        /// <summary>
        /// 委托类型
        /// </summary>
        public OrderType orderType { get; set; }
        /// <summary>
        /// 委托类型
        /// </summary>
        public string EntrustType { get; set; }

        /// <summary>
        /// 委托代码
        /// </summary>
        public string EntrustId { get; set; }
        /// <summary>
        /// Integer form of EntrustId, kept separately; nothing here keeps the two in step.
        /// </summary>
        public int EntrustIdInt { get; set; }
        /// <summary>
        /// 成交价格
        /// </summary>
        public string DeliverPrice { get; set; }
        /// <summary>
        /// 成交数量
        /// </summary>
        public Int32 DeliverVolume { get; set; }
        /// <summary>
        /// 成交金额
        /// </summary>
        public decimal DeliverBalance { get; set; }
        /// <summary>
        /// 成交时间
        /// </summary>
        public string DeliverTime { get; set; }

        /// <summary>
        /// 委托状态，int 类型
        /// </summary>
        public int EntrustStateInt { get; set; }

        /// <summary>
        /// 查询参数，当日委托查询时不为空
        /// </summary>
        public string QueryParamStr { get; set; }


      
        /// <summary>
        /// Typed OMS status, held next to the int and string state fields; each is set on its own.
        /// </summary>
        public GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus ordStatus { get; set; }

        public string EntrustState { get; set; }
        public decimal DeliverFee { get; set; }

        #region 止损止盈自动委托
        /// <summary>
        /// 委托的暂停状态
        /// </summary>
        public TradeModel.Hs.Oms.AutoSellStatus AutoSellStatus { get; set; }
        /// <summary>
        /// 委托止损止盈的价格，仅自动时有效
        /// </summary>
        public decimal AutoSellPrice { get; set; }
        /// <summary>
        /// Display text for the stop-loss or take-profit price.
        /// </summary>
        public string AutoSellShowStr { get; set; }
        /// <summary>
        /// 委托是否是触价单状态
        /// </summary>
        public GALMEZA.Service.TradeModel.Hs.Oms.TriggerStatus TriggerStatus { get; set; }
        #endregion


        #region 移动止损委托

        /// <summary>
        /// Int flag for whether the trailing-stop sell was reported.
        /// </summary>
        public int isAutoSellReported { get; set; }

        /// <summary>
        /// Untyped value for the auto-sell price input; callers must cast it.
        /// </summary>
        public object txtAutoSellPrice { get; set; }

        public DateTime reportTime { get; set; }  //委托终端时间
        #endregion
    }
}
