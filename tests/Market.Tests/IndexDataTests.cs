using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.StockLibrary;
using Xunit;

namespace Market.Tests
{
    public class IndexDataTests
    {
        private static List<KPt> Bars(params float[] closes)
        {
            return closes.Select((c, i) => new KPt(new DateTime(2024, 6, 3).AddDays(i), c, c, c + 1, c - 1, 100, 0, 0)).ToList();
        }

        private static void Near(float expected, float actual) => Assert.Equal(expected, actual, 3);

        [Fact]
        public void MovingAverageAveragesWhatThereIsThenRollsNBars()
        {
            Assert.Equal(new[] { 1f, 1.5f, 2.5f, 3.5f }, AlgorithmFun.MAFun(Bars(1, 2, 3, 4), 2));
        }

        [Fact]
        public void WindowLowRescansWhenTheMinimumLeaves()
        {
            Assert.Equal(new[] { 1f, 1f, 5f, 6f, 2f }, AlgorithmFun.LLVFun(new[] { 1f, 5f, 6f, 7f, 2f }, 2));
            Assert.Equal(new[] { 9f, 9f, 5f, 4f }, AlgorithmFun.HHVFun(new[] { 9f, 5f, 4f, 3f }, 2));
        }

        [Fact]
        public void MacdStartsFromFirstCloseAndDoublesDiffMinusDea()
        {
            var macd = IndexData.GetMACD(Bars(10, 13), new MACDParms { ShortN = 12, LongN = 26, M = 9 });
            Assert.Equal((0f, 0f, 0f), (macd[0].Diff, macd[0].Dea, macd[0].Macd));
            float diff = (10f * 11 / 13 + 26f / 13) - (10f * 25 / 27 + 26f / 27);
            Near(diff, macd[1].Diff);
            Near(diff * 2 / 10, macd[1].Dea);
            Near(2 * (diff - diff * 2 / 10), macd[1].Macd);
            Assert.Equal(new DateTime(2024, 6, 4), macd[1].Time);
        }

        [Fact]
        public void BollBandsArePTimesDeviationAroundTheAverage()
        {
            var boll = IndexData.GetBOLL(Bars(2, 4, 4, 4), new BOLLParms { N = 2, P = 2 }).Last();
            Assert.Equal((4f, 4f, 4f), (boll.Mid, boll.Upper, boll.Lower));
            boll = IndexData.GetBOLL(Bars(2, 4, 6), new BOLLParms { N = 2, P = 2 }).Last();
            Assert.Equal((5f, 7f, 3f), (boll.Mid, boll.Upper, boll.Lower));
        }

        [Fact]
        public void KdjSmoothsRsvFromFifty()
        {
            // bar: low 9, high 11, close 10 -> RSV 50; then close 12 in range 9..13 -> RSV 75
            var kdj = IndexData.GetKDJ(Bars(10, 12), new KDJParms { N = 9, M1 = 3, M2 = 3 });
            Assert.Equal((50f, 50f, 50f), (kdj[0].K, kdj[0].D, kdj[0].J));
            Near((75 + 2 * 50) / 3f, kdj[1].K);
            Near((kdj[1].K + 2 * 50) / 3f, kdj[1].D);
            Near(3 * kdj[1].K - 2 * kdj[1].D, kdj[1].J);
        }

        [Fact]
        public void RsiIsHundredOnlyRisingAndZeroWhenFlat()
        {
            var rsi = IndexData.GetRSI(Bars(1, 2, 3, 3), new RSIParms { N1 = 6, N2 = 12, N3 = 24 });
            Assert.Equal(0f, rsi[0].Rsi1);
            Assert.Equal(100f, rsi[3].Rsi3);
            Assert.Equal(0f, IndexData.GetRSI(Bars(5, 5), new RSIParms { N1 = 6, N2 = 12, N3 = 24 })[1].Rsi1);
            var mixed = IndexData.GetRSI(Bars(10, 12, 11), new RSIParms { N1 = 2, N2 = 2, N3 = 2 })[2];
            Near(50f, mixed.Rsi1); // up SMA 1 -> 0.5, |change| SMA 1 -> 1.0
        }

        [Fact]
        public void ArbrSumsOverM1Bars()
        {
            // every bar: high = close + 1, open = close, low = close - 1
            var arbr = IndexData.GetARBR(Bars(10, 12, 11), ARBRParms.NewDefault());
            Assert.Equal(100f, arbr[2].Ar);
            // BR: sum max(0, H - prevC) = 1 + 3 + 0 = 4; sum max(0, prevC - L) = 1 + 0 + 2 = 3
            Near(400f / 3, arbr[2].Br);
        }

        [Fact]
        public void DmaIsShortMinusLongAverageAndItsMean()
        {
            var dma = IndexData.GetDMA(Bars(1, 3, 5), new DMAParms { M1 = 1, M2 = 3, M3 = 2 });
            Assert.Equal(new[] { 0f, 1f, 2f }, dma.Select(d => d.DDD));
            Assert.Equal(new[] { 0f, 0.5f, 1.5f }, dma.Select(d => d.AMA));
        }
    }
}
