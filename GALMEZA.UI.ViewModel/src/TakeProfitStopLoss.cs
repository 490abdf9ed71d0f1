/*
 * Holds one take-profit/stop-loss conditional order and derives the strings shown for it. Setting
 * CommodityTickSize fixes Radis, the number of decimal places. TriggerPriceString uses Radis to
 * cut the trigger price to tick precision. ProfitAmount parses that string back and combines it
 * with CostPrice, ContractSize, Lots and the sign from caculateSide. The two ratio properties in
 * turn re-parse ProfitAmount, so CommodityTickSize must be set before any of these are read, or
 * Radis stays 0.
 */
namespace GALMEZA.UI.ViewModel
{
    using Newtonsoft.Json;
    using GALMEZA.Service.Model;
    using System;

    /// <summary>
    /// 止盈止损条件单
    /// </summary>
    public class TakeProfitStopLoss
    {
        /// <summary>
        /// 条件单名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 合约代码
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public string BuyOrSell { get; set; }

        /// <summary>
        /// 相反方向
        /// </summary>
        public string TriggerSide
        {
            get
            {
                // Any BuyOrSell other than exactly "买", null included, yields "买".
                return BuyOrSell == "买" ? "卖" : "买";
            }
        }
        /// <summary>
        /// 条件类型
        /// </summary>
        public string ConditionType { get; set; }
        /// <summary>
        /// 条件单状态
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 条件单Id
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 触发价
        /// </summary>

        public decimal TriggerPrice { get; set; }
        /// <summary>
        /// 止盈止损条件名称
        /// </summary>
        public string ConditionName { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int Volume { get; set; }
        /// <summary>
        /// 合约分类方向
        /// </summary>
        public CategoryDirectionType categoryDirectionType { get; set; }
        /// <summary>
        /// Sign multiplier applied in ProfitAmount.
        /// </summary>
        public int caculateSide
        {
            get
            {
                // Any category other than Put (bear) counts as long, giving +1.
                switch (categoryDirectionType)
                {
                    case CategoryDirectionType.Call:
                        return 1;
                    case CategoryDirectionType.Put:
                        return -1;
                    default:
                        return 1;
                }
            }
        }

        private string CallOrPut { get; set; }
        /// <summary>
        /// 触发价格刷新
        /// </summary>
        public string TriggerPriceString
        {
            get
            {

                //当条件单为止盈止损单时，精确到tick
                if (TriggerPrice.ToString().IndexOf(".") == -1)
                {
                    return TriggerPrice.ToString();
                }

                // Counts the digits after the point once trailing zeros are trimmed. For example,
                // 12.3400 with Radis 2 gives 5 - 2 - 1 = 2, so the untrimmed "12.3400" is returned
                // as is.
                if (TriggerPrice.ToString().TrimEnd('0').Length - TriggerPrice.ToString().IndexOf(".") - 1 <= Radis)
                {
                    return TriggerPrice.ToString();
                }

                if (BuyOrSell == "买")//买上一档，强平时同向+trigger,
                {
                    // Buy rounds up one tick. For example, 12.345 with Radis 2 is truncated to
                    // 12.34, then 0.01 is added, giving "12.35".
                    return ((Math.Truncate(TriggerPrice * (decimal)Math.Pow(10, Radis)) / (decimal)Math.Pow(10, Radis)) + (decimal)Math.Pow(0.1, Radis)).ToString(string.Format("f{0}", Radis));
                    //trigger+tick 避免漂浮
                }
                else//卖下一档，强平时同向-trigger
                {
                    // Sell only truncates, so 12.345 with Radis 2 becomes "12.34".
                    return ((Math.Truncate(TriggerPrice * (decimal)Math.Pow(10, Radis)) / (decimal)Math.Pow(10, Radis))).ToString(string.Format("f{0}", Radis));
                }

            }
        }
        /// <summary>
        /// 建仓均价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 下单手数
        /// </summary>
        public int Lots { get; set; }
        /// <summary>
        /// 委托变化单位
        /// </summary>
        public int StepLots { get; set; }
        /// <summary>
        /// 合约乘数ContractSize
        /// </summary>
        public double ContractSize { get; set; }

        /// <summary>
        /// 合约最小变动价位
        /// </summary>
        private double commodityTickSize { get; set; }
        /// <summary>
        /// 合约最小变动价位
        /// </summary>
        public double CommodityTickSize
        {
            get { return commodityTickSize; }
            set
            {
                commodityTickSize = value;
                // Radis is derived from the double's text. For example, 0.01 gives 4 - 1 - 1 = 2,
                // and 5 gives 0. A value printed in exponent form, such as 0.00001 shown as 1E-05,
                // has no '.' and also gives 0.
                if (commodityTickSize.ToString().LastIndexOf('.') > 0)
                {
                    Radis = commodityTickSize.ToString().Length - commodityTickSize.ToString().IndexOf('.') - 1;
                }
                else
                {
                    Radis = 0;
                }
            }
        }
        /// <summary>
        /// 合约价格小数点位数
        /// </summary>
        public int Radis { get; private set; }
        /// <summary>
        /// 初始保证金
        /// </summary>
        private double _initMargin = 0;
        /// <summary>
        /// 初始保证金
        /// </summary>
        public double InitMargin
        {
            get
            {
                // An unset or zero margin reads back as 1, so divisions by InitMargin * Lots do
                // not see a zero margin.
                return _initMargin == 0 ? 1 : _initMargin;
            }
            set { _initMargin = value; }
        }
        /// <summary>
        /// 期货盈亏，期权为权利金盈亏
        /// </summary>
        public string ProfitAmount
        {
            get
            {
                if (BuyOrSell == "买")
                {
                    decimal result;
                    if (decimal.TryParse(TriggerPriceString, out result))
                    {
                        // For example, a buy with side +1, trigger "12.35", cost 12.00,
                        // ContractSize 100 and Lots 2 gives 0.35 * 100 * 2 = "70.00".
                        return string.Format("{0:N2}", (caculateSide * (result - CostPrice) * (decimal)ContractSize * (decimal)Lots));
                    }
                    else
                    {
                        // Used only when the rounded string fails to parse; it falls back to the
                        // raw TriggerPrice.
                        return string.Format("{0:N2}", (caculateSide * (TriggerPrice - CostPrice) * (decimal)ContractSize * (decimal)Lots));
                    }
                }
                else
                {
                    decimal result;
                    if (decimal.TryParse(TriggerPriceString, out result))
                    {
                        // Sell reverses the difference, so profit comes from the trigger falling
                        // below cost.
                        return string.Format("{0:N2}", (caculateSide * (CostPrice - result) * (decimal)ContractSize * (decimal)Lots));
                    }
                    else
                    {
                        return string.Format("{0:N2}", (caculateSide * (CostPrice - TriggerPrice) * (decimal)ContractSize * (decimal)Lots));

                    }

                }
            }
        }
        public string StockProfitAmountDisplay
        {
            get
            {
                // Uses the raw TriggerPrice and Volume, with no side sign and no tick rounding.
                return string.Format("{0:N2}", ((TriggerPrice - CostPrice) * (decimal)ContractSize * (decimal)(Volume)));
            }
        }

        public string ProfitRatioFutures
        {
            get
            {
                if (InitMargin == 0 || Lots == 0)
                {
                    return string.Format("{0:N1}", 0);
                }
                else
                {
                    // Re-parses the N2 text, group separators included. For example, 70.00 / (1000
                    // * 2) * 100 gives 3.5 percent of the margin.
                    return ((decimal.Parse(this.ProfitAmount) / (decimal)(InitMargin * Lots)) * 100).ToString();
                }
            }

        }
        public string ProfitRadioStock
        {
            get
            {
                if (InitMargin == 0 || Lots == 0)
                {
                    return string.Format("{0:N1}", 0);

                }
                else
                {
                    // Profit per lot divided by cost, as a percentage. For example, 70 / 2 / 12 *
                    // 100 is about 291.67. Abs keeps a negative Lots from flipping the sign, and a
                    // zero CostPrice throws DivideByZeroException.
                    return (decimal.Parse(this.ProfitAmount) / (decimal)Math.Abs(Lots) / CostPrice * 100).ToString();
                }
            }


        }

        public string ProfitRadioDisplay { get; set; }
        public DateTime OrderTime { get; set; }

    }


}
