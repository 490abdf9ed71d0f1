/*
 * Plain value holders for price bars, minute points, indicator results and indicator period
 * settings. AlgorithmFun reads lists of KPt, and both KPt and MinPt implement IDateTime. Every
 * type except DMA is a struct, so assigning one copies it, while DMA instances are shared by
 * reference.
 */
using System;

namespace GALMEZA.StockLibrary
{
    /// <summary>
    /// One AR/BR reading for the bar at Time.
    /// </summary>
    public struct ARBR
    {
        public DateTime Time { get; set; }
        public float Ar { get; set; }
        public float Br { get; set; }
    }
    /// <summary>
    /// One band reading for the bar at Time: a middle value with an upper and a lower value.
    /// </summary>
    public struct BOLL
    {
        public DateTime Time { get; set; }
        public float Mid { get; set; }
        public float Upper { get; set; }
        public float Lower { get; set; }
    }
    /// <summary>
    /// DMA is a class, unlike its sibling result types, so editing a DMA through any variable
    /// changes the one shared object.
    /// </summary>
    public class DMA
    {
        public DateTime Time { get; set; }
        public float DDD { get; set; }
        public float AMA { get; set; }
    }
    /// <summary>
    /// Only the period fields are stored here, so default(MACDParms) leaves all three at 0 and
    /// callers must fill them before use.
    /// </summary>
    public struct MACDParms
    {
        /// <summary>
        /// 12
        /// </summary>
        public int ShortN { get; set; }
        /// <summary>
        /// 26
        /// </summary>
        public int LongN { get; set; }
        /// <summary>
        /// 9
        /// </summary>
        public int M { get; set; }
    }
    /// <summary>
    /// A period left at 0 cannot be passed to AlgorithmFun.MAFun, which needs N of at least 1.
    /// </summary>
    public struct MAParms
    {
        /// <summary>
        /// 5
        /// </summary>
        public int Ma1 { get; set; }
        /// <summary>
        /// 10
        /// </summary>
        public int Ma2 { get; set; }
        /// <summary>
        /// 20
        /// </summary>
        public int Ma3 { get; set; }
        /// <summary>
        /// 30
        /// </summary>
        public int Ma4 { get; set; }
        /// <summary>
        /// 60
        /// </summary>
        public int Ma5 { get; set; }
    }
    public struct KDJParms
    {
        public int N { get; set; }
        public int M1 { get; set; }
        public int M2 { get; set; }
    }
    public struct BOLLParms
    {
        public int N { get; set; }
        public int P { get; set; }

    }
    public struct RSIParms
    {
        public int N1 { get; set; }
        public int N2 { get; set; }
        public int N3 { get; set; }

    }
    public struct ARBRParms
    {
        public int M1 { get; set; }
        public int M2 { get; set; }
        public int M3 { get; set; }
        /// <summary>
        /// Returns the preset periods 26, 70 and 150, whereas new ARBRParms() leaves all three at
        /// 0.
        /// </summary>
        public static ARBRParms NewDefault()
        {
            return new ARBRParms()
            {
                M1 = 26,
                M2 = 70,
                M3 = 150
            };
        }
    }
    public struct DMAParms
    {
        public int M1 { get; set; }
        public int M2 { get; set; }
        public int M3 { get; set; }

    }
    public struct KDJ
    {
        public DateTime Time { get; set; }
        public float K { get; set; }
        public float D { get; set; }
        public float J { get; set; }
    }
    /// <summary>
    /// K线数据
    /// </summary>
    public struct KPt : IDateTime
    {
        /// <summary>
        /// Time satisfies the IDateTime contract.
        /// </summary>
        public DateTime Time { get; set; }
        public float Open { get; set; }
        /// <summary>
        /// 收
        /// </summary>
        public float Close { get; set; }
        public float High { get; set; }
        public float Low { get; set; }

        /// <summary>
        /// 成交量，单位："股"
        /// </summary>
        public long Vol { get; set; }

        /// <summary>
        /// 昨收
        /// </summary>
        public float PreClose { get; set; }
        /// <summary>
        /// 成交额
        /// </summary>
        public double TurnOver { get; set; }
        /// <summary>
        /// Assigns every property, so no field keeps its default. The argument order is time, open,
        /// close, high, low, which puts close before high and low, and callers must match it.
        /// </summary>
        public KPt(DateTime time, float open, float close, float high, float low, long vol, float preClose, double turnOver)
        {
            this.Time = time;
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Vol = vol;
            this.PreClose = preClose;
            this.TurnOver = turnOver;
        }
    }
    /// <summary>
    /// One moving-average row for the bar at Time, holding five averaged values.
    /// </summary>
    public struct MA
    {
        public DateTime Time { get; set; }
        public float Ma1 { get; set; }
        public float Ma2 { get; set; }
        public float Ma3 { get; set; }
        public float Ma4 { get; set; }
        public float Ma5 { get; set; }
    }
    /// <summary>
    /// One MACD reading for the bar at Time, with Diff, Dea and Macd values.
    /// </summary>
    public struct MACD
    {
        public DateTime Time { get; set; }
        public float Diff { get; set; }
        public float Dea { get; set; }
        public float Macd { get; set; }
    }
    /// <summary>
    /// Minute-level point holding only close, volume and turnover. Its TurnOver is float, while
    /// KPt.TurnOver is double.
    /// </summary>
    public struct MinPt : IDateTime
    {
        public DateTime Time { get; set; }
        public float Close { get; set; }
        public long Vol { get; set; }
        public float TurnOver { get; set; }
        /// <summary>
        /// The trunOver argument fills TurnOver.
        /// </summary>
        public MinPt(DateTime time, float close, long vol, float trunOver)
        {
            this.Time = time;
            this.Close = close;
            this.Vol = vol;
            this.TurnOver = trunOver;
        }
    }
    public struct RSI
    {
        public DateTime Time { get; set; }
        public float Rsi1 { get; set; }
        public float Rsi2 { get; set; }
        public float Rsi3 { get; set; }
    }
}
