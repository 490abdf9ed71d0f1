using System;
using System.ComponentModel;

namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// Fill record with its order details and per-side fees; DisplayName gives the column headers.
    /// </summary>
    [Serializable]
    public class RealdeliverB
    {
        /// <summary>
        /// 委托单号
        /// </summary>
        [DisplayName("委托单号")]
        public string EntrustId { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        [DisplayName("股票代码")]
        public string Symbol { get; set; }

        /// <summary>
        /// Kept raw; the getter converts it with DataConversion.ToDBC on every read.
        /// </summary>
        private string _stockName;

        /// <summary>
        /// 股票名称
        /// </summary>
        [DisplayName("股票名称")]
        public string StockName
        {
            get { return DataConversion.ToDBC(_stockName); }
            set { this._stockName = value; }
        }

        /// <summary>
        /// 交易方向
        /// </summary>
        [DisplayName("交易方向")]
        public string EntrustSide { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        [DisplayName("委托价格")]
        public decimal EntrustPrice { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        [DisplayName("委托数量")]
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        [DisplayName("委托时间")]
        public string EntrustTime { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        [DisplayName("成交价格")]
        public decimal DeliverPrice { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        [DisplayName("成交数量")]
        public int DeliverAmount { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        [DisplayName("成交金额")]
        public decimal DeliverBalance { get; set; }

        /// <summary>
        /// 成交时间
        /// </summary>
        [DisplayName("成交时间")]
        public string DeliverTime { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        [DisplayName("订单类型")]
        public string EntrustType { get; set; }

        /// <summary>
        /// B端佣金比例
        /// </summary>
        [DisplayName("B端佣金比例")]
        public decimal Commission2B { get; set; }

        /// <summary>
        /// C端佣金比例
        /// </summary>
        [DisplayName("C端佣金比例")]
        public decimal Commission2C { get; set; }

        /// <summary>
        /// 印花税
        /// </summary>
        [DisplayName("印花税")]
        public decimal FeeStampTax { get; set; }

        /// <summary>
        /// 交易征费
        /// </summary>
        [DisplayName("交易征费")]
        public decimal FeeSecurity { get; set; }

        /// <summary>
        /// 交易费
        /// </summary>
        [DisplayName("交易费")]
        public decimal FeeDeliver { get; set; }

        /// <summary>
        /// 港交所交收费
        /// </summary>
        [DisplayName("港交所交收费")]
        public decimal FeeExchange { get; set; }

        /// <summary>
        /// 华盛交收费
        /// </summary>
        [DisplayName("华盛交收费")]
        public decimal FeePlatform { get; set; }

        /// <summary>
        /// 平台使用费（月）
        /// </summary>
        [DisplayName("平台使用费")]
        public decimal ChargePlatformUse { get; set; }

        /// <summary>
        /// B端总费用
        /// </summary>
        [DisplayName("B端总费用")]
        public decimal FeeTotal2B { get; set; }

        /// <summary>
        /// C端总费用
        /// </summary>
        [DisplayName("C端总费用")]
        public decimal FeeTotal2C { get; set; }
        
        /// <summary>
        /// Trader account and name, used by TurnoverRecord_His to build its label.
        /// </summary>
        [DisplayName("账号")]
        public string Account { get; set; }

        [DisplayName("姓名")]
        public string Alias { get; set; }
    }   
}
