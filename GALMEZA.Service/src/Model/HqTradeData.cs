/*
 * Defines market trade-print records. Tos is a single print with price, size, market-maker id,
 * time, side and trade type, and HqTradeData bundles a list of them with the previous close.
 * Ticker is the same print with its symbol attached. TickerLastPrice keeps the last pushed time,
 * price, side and flag for one code. Tos and Ticker keep prices, sizes and times as strings, so
 * parsing them is left to their users.
 */
using System;
using System.Collections.Generic;

namespace GALMEZA.Service.Model
{
    public class Tos
    {
        /// <summary>
        /// A public field rather than a property, and the constructor does not set it, so callers
        /// assign it separately.
        /// </summary>
        public byte Flag;
        public string Price { get; set; }
        public string Size { get; set; }
        public string Mmid { get; set; }
        public string Time { get; set; }
        public Side Side { get; set; }
        public string TrdType { get; set; }


        public Tos(string price, string size, string mmid, string time, Side side, string trdType)
        {
            Price = price;
            Size = size;
            Mmid = mmid;
            Time = time;
            Side = side;
            TrdType = trdType;
        }

        public Tos(){ }
    }
    /// <summary>
    /// 行情成交信息
    /// </summary>
    public class HqTradeData
    {
        public List<Tos> tos { get; set; }
        public string PreClosePrice { get; set; }
    }


    public class Ticker
    {
        public string Symbol { get; set; }
        public string Price { get; set; }
        public string Size { get; set; }
        public string Mmid { get; set; }
        public string Time { get; set; }
        public Side Side { get; set; }
        public string TrdType { get; set; }
        /// <summary>
        /// An int here, unlike the byte Tos.Flag; the constructor likewise leaves it at 0.
        /// </summary>
        public int Flag;

        public Ticker(string symbol, string price, string size, string mmid, string time, Side side, string trdType)
        {
            Symbol = symbol;
            Price = price;
            Size = size;
            Mmid = mmid;
            Time = time;
            Side = side;
            TrdType = trdType;
        }

        public Ticker(){ }
    }

    /// <summary>
    /// 记录当前某个代码的最后一次tos推送的价格
    /// </summary>
	public class TickerLastPrice
	{
        /// <summary>
        /// 最后推送的tos时间
        /// </summary>
        public DateTime lastTime { get; set; }
        /// <summary>
        /// 最后推送的tos价格
        /// </summary>
        public float lastPrice { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public Side side { get; set; }
        /// <summary>
        /// 数据类型，用于快速判断是否推送或分笔
        /// </summary>
        public int flag { get; set; }
    }
}
