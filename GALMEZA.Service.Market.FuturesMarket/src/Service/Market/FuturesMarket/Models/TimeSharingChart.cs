using GALMEZA.FutureMarket.Protubuf;
using System;
using System.Collections.Generic;

namespace GALMEZA.Service.Market.FuturesMarket.Models
{
    /// <summary>
    /// 分时图
    /// </summary>
    public class TimeSharingChart
    {
        /// <summary>
        /// 商品代码
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 分时周期
        /// </summary>
        public IEnumerable<(DateTime, DateTime)> TimeBuckets { get; set; }

        /// <summary>
        /// 分时数据
        /// </summary>
        public IEnumerable<MinuteKLine> Datas { get; set; }

        /// <summary>
        /// 昨日收盘价
        /// </summary>
        public decimal PerClosePrice { get; set; }
    }
}
