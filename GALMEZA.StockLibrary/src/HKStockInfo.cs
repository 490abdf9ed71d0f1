/*
 * Quote record for a Hong Kong stock. Price fields are decimal, while several other fields are
 * held as preformatted strings. Setting NewestPrice moves the old value into PreNewestPrice, and
 * ChangePrice and ChangePercent are derived on every read from NewestPrice and PreClose. The same
 * file declares IDateTime, which the bar types KPt and MinPt implement, and IndexTypeEnum.
 */
using System;
using System.ComponentModel;

namespace GALMEZA.StockLibrary
{
    /// <summary>
    /// 香港股票信息
    /// </summary>
    public class HKStockInfo
    {
        #region 成员
        /// <summary>
        /// 股票代码
        /// </summary>
        [DisplayName("股票代码")]
        public string Symbol { get; set; }
        /// <summary>
        /// 股票名称
        /// </summary>
        [DisplayName("股票名称")]
        public string Name { get; set; }

        public string Pinyin { get; set; }

        public string PyInitials { get; set; }


        private decimal _newestPrice;
        /// <summary>
        /// 最新价
        /// </summary>
        [DisplayName("最新价")]
        public decimal NewestPrice
        {
            get { return _newestPrice; }
            // Every assignment, even of the same value, first moves the current price into
            // PreNewestPrice. After the first set, PreNewestPrice is 0.
            set
            {
                this.PreNewestPrice = this._newestPrice;
                this._newestPrice = value;
            }
        }
        /// <summary>
        /// 涨跌额
        /// </summary>
        [DisplayName("涨跌额")]
        public decimal ChangePrice
        {
            get
            {
                // Derived on each read, so it goes negative when the latest price is below the
                // previous close.
                return this.NewestPrice - this.PreClose;
            }
        }
        /// <summary>
        /// 涨跌幅
        /// </summary>
        [DisplayName("涨跌幅")]
        public string ChangePercent
        {
            get
            {
                var value = string.Empty;

                // A PreClose of 0 or less returns an empty string instead of dividing by zero.
                // Newest 10.5 over PreClose 10 gives "+5%", and 9.8 gives "-2%" because the minus
                // comes from the number itself. An unchanged price gives "+0%".
                if (this.PreClose > 0)
                    value = string.Format("{0}{1:0.##}%", this.NewestPrice >= this.PreClose ? "+" : "", (this.NewestPrice - this.PreClose) / this.PreClose * 100);
                return value;
            }
        }

        /// <summary>
        /// 今开
        /// </summary>
        [DisplayName("今开")]
        public string Open { get; set; }
        /// <summary>
        /// 成交量
        /// </summary>
        [DisplayName("成交量")]
        public string Volume { get; set; }
        /// <summary>
        /// 成交金额
        /// </summary>
        [DisplayName("成交额")]
        public string TurnOver { get; set; }

        /// <summary>
        /// 昨收
        /// </summary>
        [DisplayName("昨收")]
        public decimal PreClose { get; set; }
        /// <summary>
        /// 最高
        /// </summary>
        [DisplayName("最高")]
        public string High { get; set; }
        /// <summary>
        /// 最低
        /// </summary>
        [DisplayName("最低")]
        public string Low { get; set; }

        private string _totalShr;
        /// <summary>
        /// 总股本
        /// </summary>
        [DisplayName("总股本")]
        public string TotalShr
        {
            get
            {
                var value = string.Empty;
                decimal m;
                // A null or unparsable value leaves m at 0, which falls through both branches and
                // yields an empty string.
                decimal.TryParse(this._totalShr, out m);
                // 250000000 gives "2.5亿" and 35000 gives "3.5万". Both tests are strict, so exactly
                // 100000000 gives "10000万" and anything up to 10000 gives an empty string.
                if (m > 100000000)
                {
                    value = string.Format("{0:0.##}亿", m / 100000000);
                }
                else if (m > 10000)
                {
                    value = string.Format("{0:0.##}万", m / 10000);
                }
                return value;
            }
            // The raw text is stored as given, and formatting happens only when the value is read.
            set
            {
                this._totalShr = value;
            }
        }

        /// <summary>
        /// 上一次的报价
        /// </summary>
        public decimal PreNewestPrice { get; set; }

        public int StockType { get; set; }

        /// <summary>
        /// 价差档位
        /// </summary>
        [DisplayName("价差")]
        public decimal SpreadLevel { get; set; }
        /// <summary>
        /// 最小交易价位
        /// </summary>
        public int LotSize { get; set; }

        /// <summary>
        /// 52周最高
        /// </summary>
        public string High52 { get; set; }

        public string Low52 { get; set; }

        public string Highest { get; set; }

        public string Lowest { get; set; }
        public string QuantityRelativeRatio { get; set; }
        #endregion
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public enum IndexTypeEnum
    {
        RSI, ARBR, EMV
    }

    /// <summary>
    /// Time-stamp contract shared by KPt and MinPt.
    /// </summary>
    public interface IDateTime
    {
        DateTime Time { get; set; }
    }
}
