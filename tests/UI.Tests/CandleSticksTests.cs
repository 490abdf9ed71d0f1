using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using GALMEZA.Control.Charts.CandleSticks;
using GALMEZA.Control.Charts.CandleSticks.Model;
using GALMEZA.StockLibrary;
using Xunit;

namespace UI.Tests
{
    public class CandleSticksTests
    {
        private static KPt Day(int day, float open, float close, float high, float low, long vol)
        {
            return new KPt { Time = new DateTime(2024, 1, day), Open = open, Close = close, High = high, Low = low, Vol = vol };
        }

        /// <summary>
        /// Selects the tab of the given period as its tab click does.
        /// </summary>
        internal static void SelectTab(CandleSticksChart chart, Tab.DataProcess process)
        {
            var times = (ModTab)typeof(CandleSticksChart).GetField("modTab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
            times.CurrentTab = ((List<Tab>)typeof(ModTab).GetField("lstTabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(times)).First(t => t.Process == process);
            typeof(CandleSticksChart).GetMethod("ModTab_TabChange", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chart, new object[] { times.CurrentTab, null });
        }

        [Fact]
        public void WeekTabMergesDailyBarsAndRangeIndexesFollowTheData()
        {
            using (var chart = new CandleSticksChart())
            {
                // 2024-01-01 is a Monday: five days of one week, then two of the next
                var days = new List<KPt>
                {
                    Day(1, 10, 11, 12, 9, 100), Day(2, 11, 12, 13, 10, 100), Day(3, 12, 11, 15, 11, 100),
                    Day(4, 11, 10, 12, 8, 100), Day(5, 10, 13, 14, 10, 100), Day(8, 13, 14, 15, 12, 50), Day(9, 14, 12, 14, 11, 50),
                };
                chart.Render(null, 0, days, null, "00700");
                var weekTab = new Tab(new ModTab(chart, TabType.Times), Tab.ChartDataType.Kline, Tab.DataProcess.WeekK);

                var weeks = weekTab.KPts.Data;
                Assert.Equal(2, weeks.Count);
                Assert.Equal(new DateTime(2024, 1, 1), weeks[0].Time);
                Assert.Equal(10, weeks[0].Open);
                Assert.Equal(13, weeks[0].Close);
                Assert.Equal(15, weeks[0].High);
                Assert.Equal(8, weeks[0].Low);
                Assert.Equal(500, weeks[0].Vol);
                Assert.Equal(new DateTime(2024, 1, 8), weeks[1].Time);
                Assert.Equal(12, weeks[1].Close);

                var range = new ChartData<KPt>(days, 3);
                Assert.Equal(6, range.RIndex);
                Assert.Equal(3, range.LIndex);
                range.Data = weeks;
                Assert.Equal(1, range.RIndex);
            }
        }

        [Fact]
        public void DayTabShowsDayBarsAgainAfterAMinuteTab()
        {
            using (var chart = new CandleSticksChart())
            {
                var days = new List<KPt> { Day(1, 10, 11, 12, 9, 100), Day(2, 11, 12, 13, 10, 100) };
                var minutes = Enumerable.Range(0, 5).Select(i => new KPt { Time = new DateTime(2024, 1, 2, 9, 30, 0).AddMinutes(i), Open = 20, Close = 21, High = 22, Low = 19, Vol = 10 }).ToList();
                chart.Render(null, 0, days, minutes, "00700");

                // each period as its tab click selects it: 日K, 1分, 日K
                foreach (var process in new[] { Tab.DataProcess.DayK, Tab.DataProcess.MinK1, Tab.DataProcess.DayK })
                {
                    SelectTab(chart, process);
                }

                Assert.Equal(days.Select(k => k.Time), chart.modChartMajor.KPts.Data.Select(k => k.Time));
            }
        }

        /// <summary>
        /// A day chart whose view ends on the latest bar draws the overview strip with its shade.
        /// </summary>
        [Fact]
        public void DayChartEndingOnTheLastBarDrawsTheOverviewShade()
        {
            using (var chart = new CandleSticksChart { Size = new Size(800, 600) })
            {
                var days = Enumerable.Range(1, 20).Select(d => Day(d, 10, 10 + d % 4, 15, 9, 100)).ToList();
                chart.Render(new List<MinPt>(), 10, days, null, "00700");
                SelectTab(chart, Tab.DataProcess.DayK);

                // trade-signal marks off: they need the market services, which this test host does not start
                typeof(ModChartMajor).GetField("_SignalDrawer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(typeof(CandleSticksShowDeliverSignal), true));
                using (var bmp = new Bitmap(800, 600))
                using (var g = Graphics.FromImage(bmp))
                {
                    chart.Draw(g, new Rectangle(0, 0, 799, 600));
                }

                Assert.Equal(days.Count - 1, chart.modChartMajor.RightIndex);
                var overview = (ModTimeAxis)typeof(CandleSticksChart).GetField("modTimeAxis", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
                Assert.True(overview.ShadeArea.Width > 0);
            }
        }

        /// <summary>
        /// The time share is drawn on its own tab even when there are no bars at all.
        /// </summary>
        [Fact]
        public void TimeShareIsDrawnWithoutAnyBars()
        {
            using (var chart = new CandleSticksChart { Size = new Size(800, 600) })
            {
                var minutes = Enumerable.Range(0, 5).Select(i => new MinPt(new DateTime(2024, 3, 1, 9, 30, 0).AddMinutes(i), 11 + i % 2, 10, 110)).ToList();
                chart.Render(minutes, 10, null, new List<KPt>(), "00700");

                using (var bmp = new Bitmap(800, 600))
                using (var g = Graphics.FromImage(bmp))
                {
                    chart.Draw(g, new Rectangle(0, 0, 799, 600));
                }

                Assert.NotNull(chart.modChartMajor.ptArr);
                Assert.Equal(minutes.Count + chart.modChartMajor.ptArrCount, chart.modChartMajor.ptArr.Length);
            }
        }

        /// <summary>
        /// The week tab of an empty day series shows no candle.
        /// </summary>
        [Fact]
        public void WeekTabOfAnEmptyDaySeriesShowsNoCandle()
        {
            using (var chart = new CandleSticksChart())
            {
                chart.Render(null, 0, new List<KPt>(), null, "00700");
                SelectTab(chart, Tab.DataProcess.WeekK);

                Assert.Empty(chart.modChartMajor.KPts.Data);
            }
        }

        /// <summary>
        /// With a session table set, a five-minute tab that has no minute bars yet takes day bars.
        /// </summary>
        [Fact]
        public void FiveMinuteTabWithASessionTableTakesDayBarsBeforeAnyMinuteBar()
        {
            using (var chart = new CandleSticksChart { TimeShareType = new TimeShareType() })
            {
                SelectTab(chart, Tab.DataProcess.MinK5);
                chart.Render(null, 0, new List<KPt> { Day(1, 10, 11, 12, 9, 100) }, null, "00700");

                Assert.Empty(chart.modChartMajor.KPts.Data);
            }
        }

        /// <summary>
        /// KDJ values inside 0..100 get the 0..100 band, so their lines have a range to be drawn in.
        /// </summary>
        [Fact]
        public void KdjValuesInsideTheBandGetTheWholeBand()
        {
            using (var chart = new CandleSticksChart())
            {
                var major = chart.modChartMajor;
                major.KdjData = new ChartData<KDJ> { Data = new List<KDJ> { new KDJ { K = 40, D = 50, J = 60 }, new KDJ { K = 45, D = 48, J = 70 } } };
                major.LeftIndex = 0;
                major.RightIndex = 1;
                var kdj = new ModTechIndex(chart, ModTechIndex.TechType.KDJ) { ModChart = major };

                kdj.CalcMaxMinVal();

                Assert.Equal((100f, 0f), (kdj.MaxVal, kdj.MinVal));
            }
        }

        /// <summary>
        /// A MACD bar whose Diff is above its Dea is red above the axis, the other one green below it, as the candles.
        /// </summary>
        [Fact]
        public void MacdBarsAreRedWhereDiffIsAboveDeaAndGreenBelow()
        {
            using (var chart = new CandleSticksChart())
            {
                var major = chart.modChartMajor;
                major.MacdData = new ChartData<MACD> { Data = new List<MACD> { new MACD { Diff = 1, Dea = 0.5f, Macd = 1 }, new MACD { Diff = -1, Dea = -0.5f, Macd = -1 } } };
                major.LeftIndex = 0;
                major.RightIndex = 1;
                var macd = new ModTechIndex(chart, ModTechIndex.TechType.MACD) { ModChart = major, Visable = true };
                macd.CalcMaxMinVal();
                using (var bmp = new Bitmap(110, 100))
                using (var g = Graphics.FromImage(bmp))
                {
                    macd.Draw(g, new Rectangle(0, 0, 110, 100));
                    // two 50 px slots right of a 10 px gap each, on an axis at y 50
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(30, 45).ToArgb());
                    Assert.Equal(Color.FromArgb(0, 200, 0).ToArgb(), bmp.GetPixel(80, 55).ToArgb());
                }
            }
        }
    }
}
