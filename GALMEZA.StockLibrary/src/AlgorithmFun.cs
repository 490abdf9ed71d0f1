/*
 * Indicator helpers over price series. Each array method returns one value per input bar, at the
 * same index as its bar. Early bars that lack a full window use the data available so far. STDFun
 * builds on MAFun, and RSVFun combines LLVFun and HHVFun. EmaFun and SMAFun compute a single step,
 * so the caller iterates them by passing the previous result back in. All methods are static and
 * keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.StockLibrary
{
    public class AlgorithmFun
    {
        /// <summary>
        /// Moving average of Close over N bars. N must be at least 1, because with 0 the first pass
        /// reads mas[-1].
        /// </summary>
        public static float[] MAFun(List<KPt> TopKPt, int N)
        {
            var mas = new float[TopKPt.Count];
            for (int i = 0; i < TopKPt.Count; i++)
            {
                if (i < N)
                {
                    // Warm-up: the plain mean of the first i+1 closes. At i = N-1 this is exactly
                    // the first full N-bar mean that the rolling update then builds on.
                    mas[i] = TopKPt.Take(i + 1).Select(a => a.Close).ToArray().Average();
                }
                else
                {
                    // Rolling update: add the entering close and drop the leaving one. Closes
                    // 1,2,3,4 with N=2 give 1, 1.5, 1.5+(3-1)/2=2.5 and 2.5+(4-2)/2=3.5.
                    mas[i] = mas[i - 1] + (TopKPt[i].Close - TopKPt[i - N].Close) / N;
                }
            }
            return mas;
        }
        /// <summary>
        /// Standard Deviation（取N日方差）
        /// </summary>
        /// <param name="KptData"></param>
        /// <param name="N">4</param>
        /// <returns></returns>
        public static float[] STDFun(List<KPt> KptData, int N)
        {
            // Deviations are measured against the moving average at the same index, not against a
            // separately computed window mean.
            float[] avageArr = MAFun(KptData, N);

            double sum = 0;
            var values = new float[KptData.Count];
            for (int i = 0; i < KptData.Count; i++)
            {
                // Before a full window exists, only closes at indices i down to 1 are summed and
                // the total is divided by i. At i=0 the inner loop is empty, so values[0] stays 0.
                if (i < N)
                {
                    sum = 0;
                    for (int j = 0; j < i; j++)
                    {
                        sum = sum + Math.Pow(KptData[i - j].Close - avageArr[i], 2);
                        // This is rewritten on every pass of the inner loop, so only the last pass
                        // decides values[i].
                        values[i] = float.Parse(Math.Sqrt(sum / i).ToString());
                    }
                }
                else
                {
                    sum = 0;
                    for (int j = 0; j < N; j++)
                    {
                        sum = sum + Math.Pow(KptData[i - j].Close - avageArr[i], 2);
                    }
                    // Population deviation over the last N closes. Closes 3 and 5 around a mean of
                    // 4 give sqrt((1+1)/2) = 1.
                    values[i] = float.Parse(Math.Sqrt(sum / N).ToString());
                }
            }
            return values;
        }
        /// <summary>
        /// Exponential average that puts weight 2/(N+1) on the new close. PreEma 10, Close 13 and N
        /// 12 give 110/13 + 26/13 ≈ 10.46. With the default PreEma of 0, the first call returns
        /// 2*Close/(N+1).
        /// </summary>
        public static float EmaFun(float Close, int N, float PreEma = 0)
        {
            return ((PreEma * (N - 1)) / (N + 1)) + ((2 * Close) / (N + 1));
        }
        /// <summary>
        /// Weighted smoothing that puts N/M on the new value and the rest on the previous one. M=3
        /// and N=1 give (RSV + 2*PreSMA)/3. M=0 divides floats by zero, giving infinity or NaN
        /// rather than an exception.
        /// </summary>
        public static float SMAFun(float RSV, int M, int N, float PreSMA)
        {
            return ((N * RSV) + ((M - N) * PreSMA)) / M;
        }
        public static float[] RSVFun(List<KPt> KptData, int N)
        {
            float[] vs = new float[KptData.Count];
            float[] llv = LLVFun(KptData.Select(a => a.Low).ToArray(), N);
            float[] hhv = HHVFun(KptData.Select(a => a.High).ToArray(), N);
            for (int i = 0; i < KptData.Count; i++)
            {
                // A flat high-low range yields 0 instead of dividing by zero. Low 8, high 12 and
                // close 11 give (11-8)/(12-8)*100 = 75.
                vs[i] = hhv[i] == llv[i] ? 0 : ((KptData[i].Close - llv[i]) / (hhv[i] - llv[i])) * 100f;
            }
            return vs;

        }

        /// <summary>
        /// Rolling minimum of the last N values, including the current one. N must be at least 1,
        /// and an empty array returns an empty result.
        /// </summary>
        public static float[] LLVFun(float[] LowPrice, int N)
        {
            float[] vs = new float[LowPrice.Length];

            for (int i = 0; i < LowPrice.Length; i++)
            {
                // Until N values exist, the result is the running minimum of the prefix.
                if (i < N)
                {
                    if (i == 0)
                    {
                        vs[0] = LowPrice[0];
                    }
                    else
                    {
                        vs[i] = Math.Min(LowPrice[i], vs[i - 1]);
                    }

                }
                else
                {
                    // If the value leaving the window could have been the minimum (ties included),
                    // the window i-N+1..i is scanned again. Otherwise the previous minimum is
                    // still inside and only the entering value is compared. Lows 5,3,4,6 with N=2
                    // give 5,3,3,4: at i=3 the leaving 3 equals the minimum, so {4,6} is rescanned
                    // and gives 4.
                    if (LowPrice[i - N] <= vs[i - 1])//窗口移出去的那个数，是不是窗口中的最小值
                    {
                        for (int j = i - N + 1; j <= i; j++)
                        {
                            if (j == i - N + 1)
                            {
                                vs[i] = LowPrice[j];
                            }
                            else
                            {
                                vs[i] = Math.Min(LowPrice[j], vs[i]);//又找了一遍
                            }
                        }
                    }
                    else
                    {
                        vs[i] = Math.Min(LowPrice[i], vs[i - 1]);
                    }

                }
            }
            return vs;
        }


        /// <summary>
        /// Mirror of LLVFun for the rolling maximum. It rescans when the leaving value is greater
        /// than or equal to the previous maximum.
        /// </summary>
        public static float[] HHVFun(float[] HighPrice, int N)
        {
            float[] vs = new float[HighPrice.Length];

            for (int i = 0; i < HighPrice.Length; i++)
            {
                if (i < N)
                {
                    if (i == 0)
                    {
                        vs[0] = HighPrice[0];
                    }
                    else
                    {
                        vs[i] = Math.Max(HighPrice[i], vs[i - 1]);
                    }

                }
                else
                {
                    if (HighPrice[i - N] >= vs[i - 1])//窗口移出去的那个数，是不是窗口中的最大值
                    {
                        for (int j = i - N + 1; j <= i; j++)
                        {
                            if (j == i - N + 1)
                            {
                                vs[i] = HighPrice[j];
                            }
                            else
                            {
                                vs[i] = Math.Max(HighPrice[j], vs[i]);//又找了一遍
                            }
                        }
                    }
                    else
                    {
                        vs[i] = Math.Max(HighPrice[i], vs[i - 1]);
                    }

                }
            }
            return vs;


        }
        /// <summary>
        /// 引用 N日前的值  REF(CLOSE,1)表示1日前的收盘价
        /// </summary>
        /// <param name="KPtData"></param>
        /// <param name="N"></param>
        /// <returns></returns>
        public static float[] REFFun(List<KPt> KPtData, int N)
        {
            var refen = new float[KPtData.Count];
            for (int i = 0; i < KPtData.Count; i++)
            {
                // The first N bars have no bar N positions earlier, so they return their own
                // close. N=0 copies every close.
                if (i < N)
                {
                    refen[i] = KPtData[i].Close;
                }
                else
                {
                    refen[i] = KPtData[i - N].Close;
                }
            }
            return refen;
        }
        /// <summary>
        /// 按时间倒序取第N根K线的收盘价
        /// </summary>
        /// <param name="TopKPt"></param>
        /// <param name="N"></param>
        public static float SUMFun(List<KPt> TopKPt, int N)
        {
            // A list of one bar forces N to 0, so its only close is returned. An empty list, or N
            // at or beyond Count, still throws when indexing.
            if (TopKPt.Count <= 1)
                N = 0;
            // Sorting works on a new list and leaves the caller's order unchanged. N=0 is the
            // newest bar and N=1 the one before it.
            return TopKPt.OrderByDescending(a => a.Time).ToList()[N].Close;
        }
    }
}
