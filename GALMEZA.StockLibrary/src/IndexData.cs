using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.StockLibrary
{
    /// <summary>
    /// 技术指标计算：每根K线一个结果，Time取自该K线。
    /// 窗口未满时与AlgorithmFun.MAFun相同，取已有的全部K线。
    /// </summary>
    public class IndexData
    {
        /// <summary>
        /// MA：收盘价的Ma1~Ma5日均线
        /// </summary>
        public static List<MA> GetMA(List<KPt> KPtData, MAParms parms)
        {
            float[] ma1 = AlgorithmFun.MAFun(KPtData, parms.Ma1);
            float[] ma2 = AlgorithmFun.MAFun(KPtData, parms.Ma2);
            float[] ma3 = AlgorithmFun.MAFun(KPtData, parms.Ma3);
            float[] ma4 = AlgorithmFun.MAFun(KPtData, parms.Ma4);
            float[] ma5 = AlgorithmFun.MAFun(KPtData, parms.Ma5);
            return KPtData.Select((kpt, i) => new MA
            {
                Time = kpt.Time,
                Ma1 = ma1[i],
                Ma2 = ma2[i],
                Ma3 = ma3[i],
                Ma4 = ma4[i],
                Ma5 = ma5[i]
            }).ToList();
        }

        /// <summary>
        /// MACD：DIFF=EMA(C,ShortN)-EMA(C,LongN)，DEA=EMA(DIFF,M)，MACD=2*(DIFF-DEA)。
        /// 两条EMA都从第一根K线的收盘价起算，所以第一根的DIFF、DEA、MACD都为0。
        /// </summary>
        public static List<MACD> GetMACD(List<KPt> KPtData, MACDParms parms)
        {
            var list = new List<MACD>(KPtData.Count);
            float shortEma = 0, longEma = 0, dea = 0;
            for (int i = 0; i < KPtData.Count; i++)
            {
                float close = KPtData[i].Close;
                if (i == 0)
                {
                    shortEma = close;
                    longEma = close;
                }
                else
                {
                    shortEma = AlgorithmFun.EmaFun(close, parms.ShortN, shortEma);
                    longEma = AlgorithmFun.EmaFun(close, parms.LongN, longEma);
                }
                float diff = shortEma - longEma;
                dea = i == 0 ? diff : AlgorithmFun.EmaFun(diff, parms.M, dea);
                list.Add(new MACD { Time = KPtData[i].Time, Diff = diff, Dea = dea, Macd = 2 * (diff - dea) });
            }
            return list;
        }

        /// <summary>
        /// BOLL：中轨=MA(C,N)，上轨=中轨+P*STD(C,N)，下轨=中轨-P*STD(C,N)
        /// </summary>
        public static List<BOLL> GetBOLL(List<KPt> KPtData, BOLLParms parms)
        {
            float[] mid = AlgorithmFun.MAFun(KPtData, parms.N);
            float[] std = AlgorithmFun.STDFun(KPtData, parms.N);
            return KPtData.Select((kpt, i) => new BOLL
            {
                Time = kpt.Time,
                Mid = mid[i],
                Upper = mid[i] + parms.P * std[i],
                Lower = mid[i] - parms.P * std[i]
            }).ToList();
        }

        /// <summary>
        /// KDJ：RSV=(C-LLV(L,N))/(HHV(H,N)-LLV(L,N))*100，K=SMA(RSV,M1,1)，D=SMA(K,M2,1)，J=3K-2D；K、D从50起算。
        /// </summary>
        public static List<KDJ> GetKDJ(List<KPt> KPtData, KDJParms parms)
        {
            float[] rsv = AlgorithmFun.RSVFun(KPtData, parms.N);
            var list = new List<KDJ>(KPtData.Count);
            float k = 50, d = 50;
            for (int i = 0; i < KPtData.Count; i++)
            {
                k = AlgorithmFun.SMAFun(rsv[i], parms.M1, 1, k);
                d = AlgorithmFun.SMAFun(k, parms.M2, 1, d);
                list.Add(new KDJ { Time = KPtData[i].Time, K = k, D = d, J = 3 * k - 2 * d });
            }
            return list;
        }

        /// <summary>
        /// RSI：LC=REF(C,1)，RSI=SMA(MAX(C-LC,0),N,1)/SMA(ABS(C-LC),N,1)*100，分别取N1、N2、N3
        /// </summary>
        public static List<RSI> GetRSI(List<KPt> KPtData, RSIParms parms)
        {
            float[] rsi1 = RSIFun(KPtData, parms.N1);
            float[] rsi2 = RSIFun(KPtData, parms.N2);
            float[] rsi3 = RSIFun(KPtData, parms.N3);
            return KPtData.Select((kpt, i) => new RSI { Time = kpt.Time, Rsi1 = rsi1[i], Rsi2 = rsi2[i], Rsi3 = rsi3[i] }).ToList();
        }

        /// <summary>
        /// ARBR：AR=SUM(H-O,M1)/SUM(O-L,M1)*100，BR=SUM(MAX(0,H-REF(C,1)),M1)/SUM(MAX(0,REF(C,1)-L),M1)*100。
        /// M2、M3是参考线，不参与计算。
        /// </summary>
        public static List<ARBR> GetARBR(List<KPt> KPtData, ARBRParms parms)
        {
            float[] lc = AlgorithmFun.REFFun(KPtData, 1);
            float[] ho = WindowSumFun(KPtData.Select(a => a.High - a.Open).ToArray(), parms.M1);
            float[] ol = WindowSumFun(KPtData.Select(a => a.Open - a.Low).ToArray(), parms.M1);
            float[] hc = WindowSumFun(KPtData.Select((a, i) => Math.Max(0, a.High - lc[i])).ToArray(), parms.M1);
            float[] cl = WindowSumFun(KPtData.Select((a, i) => Math.Max(0, lc[i] - a.Low)).ToArray(), parms.M1);
            return KPtData.Select((kpt, i) => new ARBR
            {
                Time = kpt.Time,
                Ar = ol[i] == 0 ? 0 : ho[i] / ol[i] * 100f,
                Br = cl[i] == 0 ? 0 : hc[i] / cl[i] * 100f
            }).ToList();
        }

        /// <summary>
        /// DMA：DDD=MA(C,M1)-MA(C,M2)，AMA=MA(DDD,M3)
        /// </summary>
        public static List<DMA> GetDMA(List<KPt> KPtData, DMAParms parms)
        {
            float[] ma1 = AlgorithmFun.MAFun(KPtData, parms.M1);
            float[] ma2 = AlgorithmFun.MAFun(KPtData, parms.M2);
            float[] ddd = ma1.Select((v, i) => v - ma2[i]).ToArray();
            float[] sum = WindowSumFun(ddd, parms.M3);
            return KPtData.Select((kpt, i) => new DMA
            {
                Time = kpt.Time,
                DDD = ddd[i],
                AMA = sum[i] / Math.Min(i + 1, parms.M3)
            }).ToList();
        }

        private static float[] RSIFun(List<KPt> KPtData, int N)
        {
            float[] lc = AlgorithmFun.REFFun(KPtData, 1);
            var rsi = new float[KPtData.Count];
            float up = 0, all = 0;
            for (int i = 0; i < KPtData.Count; i++)
            {
                float change = KPtData[i].Close - lc[i];
                up = AlgorithmFun.SMAFun(Math.Max(change, 0), N, 1, up);
                all = AlgorithmFun.SMAFun(Math.Abs(change), N, 1, all);
                // 没有涨跌时分母为0，记为0
                rsi[i] = all == 0 ? 0 : up / all * 100f;
            }
            return rsi;
        }

        /// <summary>
        /// 最近N个值之和（不足N个时取已有的全部）
        /// </summary>
        private static float[] WindowSumFun(float[] values, int N)
        {
            var sums = new float[values.Length];
            float sum = 0;
            for (int i = 0; i < values.Length; i++)
            {
                sum += values[i];
                if (i >= N)
                {
                    sum -= values[i - N];
                }
                sums[i] = sum;
            }
            return sums;
        }
    }
}
