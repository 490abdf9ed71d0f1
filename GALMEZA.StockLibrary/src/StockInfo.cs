/*
 * Wraps either an HKStockInfo or a FutureInfo quote behind one row object keyed by symbol for
 * tabular display. Instances come from New and join a static symbol registry the first time Data
 * is assigned, after which New returns that same object. Each display property checks the runtime
 * type of Data, reads the matching source field, and shows "--" where a column does not apply to
 * that kind of quote or an empty value when Data is unset. DicType reflects over the InfoAttribute
 * markers to decide, per data type, which columns appear and with what caption and width. The
 * NewestPrice setter and UpdateZhangdie together track price direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace GALMEZA.StockLibrary
{
    public class StockInfo
    {
        /// <summary>
        /// Cache behind DicType. It is built on the first read and never rebuilt.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, InfoAttribute>> _dicInner;
        public static Dictionary<Type, Dictionary<string, InfoAttribute>> DicType
        {
            get
            {
                if (_dicInner == null)
                {
                    _dicInner = new Dictionary<Type, Dictionary<string, InfoAttribute>>();
                    foreach (var pi in typeof(StockInfo).GetProperties())
                    {
                        var infos = pi.GetCustomAttributes<InfoAttribute>();
                        foreach (var a in infos)
                        {
                            Dictionary<string, InfoAttribute> dic;
                            // One inner dictionary is created per DataType, the first time an
                            // attribute names that type.
                            if (!_dicInner.TryGetValue(a.DataType, out dic))
                            {
                                dic = new Dictionary<string, InfoAttribute>();
                                _dicInner.Add(a.DataType, dic);
                            }
                            // The attribute objects are changed in place and kept in the cache, so
                            // the filled PiName and ColName persist for later reads.
                            a.PiName = pi.Name;
                            // If one property names the same data type twice, the later attribute
                            // replaces the earlier one.
                            if (dic.ContainsKey(pi.Name))
                                dic[pi.Name] = a;
                            else
                                dic.Add(pi.Name, a);
                            // Symbol keeps its explicit "代码" or "合约" caption, while Name gets "名称"
                            // from its DisplayName. As a result, the HKStockInfo entry lacks
                            // OpenInterest and SettlePrice, and the FutureInfo entry lacks
                            // TotalShr.
                            if (string.IsNullOrEmpty(a.ColName))
                            {
                                var attr = pi.GetCustomAttribute<DisplayNameAttribute>();
                                if (attr != null)
                                    a.ColName = attr.DisplayName;
                            }
                        }
                    }
                }
                return _dicInner;
            }
        }

        #region 实例方法
        /// <summary>
        /// Symbol-to-instance registry. Entries are added only by the Data setter and are never
        /// removed.
        /// </summary>
        private static readonly Dictionary<string, StockInfo> _dicInfo = new Dictionary<string, StockInfo>();

        /// <summary>
        /// A null symbol throws from TryGetValue. Two calls for a symbol not yet registered return
        /// two separate objects, and only the one that assigns Data first is registered.
        /// </summary>
        public static StockInfo New(string symbol)
        {
            StockInfo info;
            if (_dicInfo.TryGetValue(symbol, out info))
            {
                return info;
            }
            return new StockInfo() { _flag = symbol };
        }

        /// <summary>
        /// The private constructor forces creation through New.
        /// </summary>
        private StockInfo() { }

        private object _Data;
        public object Data
        {
            get { return _Data; }
            set
            {
                // When the symbol is already held by another instance, this one is not added and
                // stays outside the registry.
                if (!_dicInfo.ContainsKey(_flag))//先把标记记了
                    _dicInfo.Add(_flag, this);
                _Data = value;
            }
        }

        /// <summary>
        /// Symbol given to New. It serves both as the registry key and as the Symbol value.
        /// </summary>
        private string _flag;
        /// <summary>
        /// 名称
        /// </summary>
        [DisplayName("名称")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 120)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 120)]
        public string Name
        {
            // Futures show their Alias, and with no data the name is empty.
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null) return hKStockInfo.Name;
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null) return pb.Alias;
                return string.Empty;
            }
        }
        /// <summary>
        /// 合约
        /// </summary>
        [DisplayName("合约/代码")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColName = "代码", ColLength = 105)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColName = "合约", ColLength = 105)]
        public string Symbol { get { return _flag; } }
        private decimal _NewestPrice;
        /// <summary>
        /// 最新价
        /// </summary>
        [DisplayName("最新价")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public decimal NewestPrice
        {
            // Prefers the stock quote's price. For futures or no data, it returns the last value
            // given to this setter, 0 at first.
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null) return hKStockInfo.NewestPrice;
                return _NewestPrice;
            }
            set
            {
                // The field is always written, so UpdateZhangdie sees the new price for either
                // kind. For stocks the value is also forwarded, which shifts
                // HKStockInfo.PreNewestPrice.
                _NewestPrice = value;
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                {
                    hKStockInfo.NewestPrice = value;
                    return;
                }
            }
        }
        /// <summary>
        /// 涨跌额
        /// </summary>
        [DisplayName("涨跌额")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 70)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 70)]
        public decimal ChangePrice
        {
            get
            {
                // Outside stocks, PreClose is 0 when Data is unset, so the result equals the last
                // price set.
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.ChangePrice;
                return this.NewestPrice - this.PreClose;
            }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        [DisplayName("涨跌幅")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 70)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 70)]
        public string ChangePercent
        {
            get
            {
                // With no data the result is empty even if a price was set.
                if (Data == null) return string.Empty;
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                {
                    return hKStockInfo.ChangePercent;
                }
                var value = string.Empty;
                // Uses the same rule as HKStockInfo: newest 98 over PreClose 100 gives "-2%".
                if (this.PreClose > 0)
                    value = string.Format("{0}{1:0.##}%", this.NewestPrice >= this.PreClose ? "+" : "", (this.NewestPrice - this.PreClose) / this.PreClose * 100);
                return value;
            }
        }
        /// <summary>
        /// 成交量
        /// </summary>
        [DisplayName("成交量")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string Volume
        {
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.Volume;
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                // A future's numeric volume is turned into text.
                if (pb != null)
                    return pb.Volume.ToString();
                return string.Empty;
            }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        [DisplayName("成交额")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string TurnOver
        {
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.TurnOver;
                // Turnover does not apply to futures, so "--" is shown.
                if (Data is GALMEZA.FutureMarket.Protubuf.FutureInfo)
                    return "--";
                return string.Empty;
            }
        }

        /// <summary>
        /// 持仓量
        /// </summary>
        [DisplayName("持仓量")]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string OpenInterest
        {
            get
            {
                // Open interest comes from the future's TotalShr field, and stocks show "--".
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return pb.TotalShr;
                if (Data is HKStockInfo)
                    return "--";
                return string.Empty;
            }
        }
        /// <summary>
        /// 今开
        /// </summary>
        [DisplayName("今开")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string Open
        {
            get
            {
                // Checking futures before stocks changes nothing, since Data is only ever one
                // type.
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return pb.OpenPrice.ToString();
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.Open;
                return string.Empty;
            }
        }
        /// <summary>
        /// 昨收
        /// </summary>
        [DisplayName("昨收")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public decimal PreClose
        {
            get
            {
                // Returns 0 with no data, which in turn makes ChangePercent empty.
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.PreClose;
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return (decimal)pb.PreClosePrice;
                return 0;
            }
        }
        /// <summary>
        /// 最高
        /// </summary>
        [DisplayName("最高")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string High
        {
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.High;
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return pb.HighPrice.ToString();
                return string.Empty;
            }
        }
        /// <summary>
        /// 最低
        /// </summary>
        [DisplayName("最低")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string Low
        {
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.Low;
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return pb.LowPrice.ToString();
                return string.Empty;
            }
        }
        /// <summary>
        /// 股本
        /// </summary>
        [DisplayName("股本")]
        [InfoAttribute(DataType = typeof(HKStockInfo), ColLength = 80)]
        public string TotalShr
        {
            // The stock's value arrives already scaled to 亿 or 万 by HKStockInfo.
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.TotalShr;
                if (Data is GALMEZA.FutureMarket.Protubuf.FutureInfo)
                    return "--";
                return string.Empty;
            }
        }
        /// <summary>
        /// 结算价
        /// </summary>
        [DisplayName("结算价")]
        [InfoAttribute(DataType = typeof(GALMEZA.FutureMarket.Protubuf.FutureInfo), ColLength = 80)]
        public string SettlePrice
        {
            // Shows the future's PreClosePrice with two decimals, for example 3512.5 becomes
            // "3512.50". Stocks show "--".
            get
            {
                if (Data is HKStockInfo)
                    return "--";
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return pb.PreClosePrice.ToString("f2");
                return string.Empty;
            }
        }

        /// <summary>
        /// 更新报价时，保存上一次价格
        /// </summary>
        public decimal PreNewestPrice { get { return _PreNewestPrice; } set { _PreNewestPrice = value; } }
        /// <summary>
        /// Futures trade in lots of 1, and with no data the value is 0.
        /// </summary>
        public int LotSize
        {
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.LotSize;
                else if (Data is GALMEZA.FutureMarket.Protubuf.FutureInfo)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// 价差档位
        /// </summary>
        public decimal SpreadLevel {
            // For futures, the contract's tick size is converted to decimal.
            get
            {
                var hKStockInfo = Data as StockLibrary.HKStockInfo;
                if (hKStockInfo != null)
                    return hKStockInfo.SpreadLevel;
                var pb = Data as GALMEZA.FutureMarket.Protubuf.FutureInfo;
                if (pb != null)
                    return (decimal)pb.CommodityTickSize;
                return 0;
            }
        }
        /// <summary>
        /// Baseline that UpdateZhangdie compares against. It is separate from
        /// HKStockInfo.PreNewestPrice.
        /// </summary>
        private decimal _PreNewestPrice;
        /// <summary>
        /// 1 when the last update rose, -1 when it fell and 0 when unchanged.
        /// </summary>
        public int Zhangdie { get; private set; }
        public void UpdateZhangdie()
        {
            // Compares against the backing fields, not the stock's forwarded price. A baseline of
            // 10 and a new price of 10.2 give 1.
            this.Zhangdie = this._PreNewestPrice < this._NewestPrice ? 1 : (this._PreNewestPrice > this._NewestPrice ? -1 : 0);
            // Advancing the baseline means a second call without a new price gives 0.
            this._PreNewestPrice = this._NewestPrice;
        }
        /// <summary>
        /// AllowMultiple lets one property carry one marker per data type, each with its own width
        /// and caption.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
        public sealed class InfoAttribute : Attribute
        {
            public MethodInfo MetGet, MetSet;
            /// <summary>
            /// 列宽
            /// </summary>
            public int ColLength;
            /// <summary>
            /// 表头显示时的名称，如果不设置，则使用DisplayName的名称
            /// </summary>
            public string ColName;
            /// <summary>
            /// 类中的PropertyInfo的名称
            /// </summary>
            public string PiName;
            /// <summary>
            /// 所属于的数据类型
            /// </summary>
            public Type DataType;
        }
        #endregion
    }
}
