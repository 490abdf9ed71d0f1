using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Control.Charts.CandleSticks;
using GALMEZA.Control.Charts.CandleSticks.Model;
using GALMEZA.StockLibrary;
using Xunit;

namespace UI.Tests
{
    public class KLineVolTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void DayBarsDrawTheirVolumeBesideAShortTimeShare()
        {
            using (var chart = new CandleSticksChart { Size = new Size(800, 600) })
            {
                // 60 day bars, while the time share holds only the first five minutes of the session
                var days = Enumerable.Range(0, 60).Select(i => new KPt { Time = new DateTime(2024, 1, 1).AddDays(i), Open = 10, Close = 11, High = 12, Low = 9, Vol = 1000 + i }).ToList();
                var minutes = Enumerable.Range(0, 5).Select(i => new MinPt(new DateTime(2024, 3, 1, 9, 30, 0).AddMinutes(i), 11, 10, 110)).ToList();
                chart.Render(minutes, 10, days, null, "00700");

                // 日K as its tab click selects it; the click also puts the VOL pane under the K-lines
                CandleSticksTests.SelectTab(chart, Tab.DataProcess.DayK);
                typeof(Control).GetMethod("OnMouseClick", Private).Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });

                using (var bmp = new Bitmap(800, 600))
                using (var g = Graphics.FromImage(bmp))
                {
                    // the chart lays out the day bars, then the VOL pane draws beneath them
                    chart.Draw(g, new Rectangle(0, 0, 799, 600));
                    Assert.Single(chart.ChartTIndexManager.QueueKlineCmptChartMinor).Draw(g, new Rectangle(0, 420, 799, 150));
                }

                var vol = chart.ChartTIndexManager.QueueKlineCmptChartMinor[0].ModChartMinor;
                Assert.Equal(chart.modChartMajor.RightIndex, vol.RightIndex);
                Assert.Equal(days.Count - 1, vol.RightIndex);
                Assert.True(vol.MaxVal >= 1059);
            }
        }
    }
}
