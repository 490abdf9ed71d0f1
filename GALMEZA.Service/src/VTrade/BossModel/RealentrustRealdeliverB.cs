using System;

namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// 委托单 与 B端成交单 合表
    /// </summary>
    [Serializable]
    public class RealentrustRealdeliverB
    {
        /// <summary>
        /// Order status as text.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 操盘手姓名
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 姓名（账号）
        /// </summary>
        public string AliasAccount
        {
            // Alias with the account in brackets, e.g. "Li(8001)".
            get
            {
                return Alias + "(" + Account + ")";
            }
        }

        /// <summary>
        /// 委托单号
        /// </summary>
        public string EntrustId { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string Symbol { get; set; }

        private string _stockName;

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return DataConversion.ToDBC(_stockName); }
            set { this._stockName = value; }
        }

        /// <summary>
        /// 交易方向
        /// </summary>
        public string EntrustSide { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal EntrustPrice { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public DateTime EntrustTime { get; set; }

        /// <summary>
        /// Month, day and time with no year, e.g. "03-07 14:05:09"; the default DateTime gives
        /// "01-01 00:00:00".
        /// </summary>
        public string EntrustString
        {
            get
            {
                return EntrustTime.ToString("MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public decimal DeliverPrice { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int DeliverAmount { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        public decimal DeliverBalance { get; set; }

        /// <summary>
        /// 成交时间
        /// </summary>
        public string DeliverTime { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public string EntrustType { get; set; }

        /// <summary>
        /// B端佣金比例
        /// </summary>
        public decimal Commission2B { get; set; }

        /// <summary>
        /// C端佣金比例
        /// </summary>
        public decimal Commission2C { get; set; }

        /// <summary>
        /// 印花税
        /// </summary>
        public decimal FeeStampTax { get; set; }

        /// <summary>
        /// 交易征费
        /// </summary>
        public decimal FeeSecurity { get; set; }

        /// <summary>
        /// 交易费
        /// </summary>
        public decimal FeeDeliver { get; set; }

        /// <summary>
        /// 港交所交收费
        /// </summary>
        public decimal FeeExchange { get; set; }

        /// <summary>
        /// 华盛交收费
        /// </summary>
        public decimal FeePlatform { get; set; }

        /// <summary>
        /// 平台使用费（月）
        /// </summary>
        public decimal ChargePlatformUse { get; set; }

        /// <summary>
        /// B端总费用
        /// </summary>
        public decimal FeeTotal2B { get; set; }

        /// <summary>
        /// C端总费用
        /// </summary>
        public decimal FeeTotal2C { get; set; }

        /// <summary>
        /// Cash for the trader: a buy ("买") adds the C side total fee to the fill amount, any other
        /// side subtracts it, e.g. 10000 + 25 = 10025 or 10000 - 25 = 9975.
        /// </summary>
        public decimal TotalBalance 
        {
            get
            {
                // Any side text other than exactly "买", including null, is treated as a sell.
                if (this.EntrustSide == "买")
                {
                    return this.DeliverBalance + this.FeeTotal2C;
                }
                else 
                {
                    return this.DeliverBalance - this.FeeTotal2C;
                }
            }
        }
    }
}
