using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using UI.Style.Common;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.FrmCommon;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The watch-list and the main bar's account label as the program shows them.
    /// </summary>
    public class OrderListsTests
    {
        [Fact]
        public void WatchListRemovesTheClickedSymbolAfterAHeaderSort()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                SessionJobsTests.Initialize();
                var symbols = CurrentInfo.SymbolDataService;
                symbols.GetType().GetProperty("SymbolInfos").SetValue(symbols, new[] { "00700.HK", "03888.HK", "09988.HK" }
                    .Select(s => new SymbolInfo { Symbol = s, Name = s, LotSize = 100, SymbolType = new SymbolType { Code = 10000 } }).ToList());
                CurrentInfo.Instance.BatchAddSelfSelctedStock("00700.HK,03888.HK,09988.HK");
                var watch = new FrmSelfSelect(symbols) { ClientSize = new Size(1154, 270) };
                watch.Show();
                watch.Refresh();

                Press(watch, 204, 72);   // 代码/合约 header: 09988, 03888, 00700
                watch.Refresh();
                Press(watch, 20, 99);    // the remove mark of row 1
                Assert.False(CurrentInfo.Instance.SelfSelectedStock.ContainsKey("09988.HK"));
                Assert.True(CurrentInfo.Instance.SelfSelectedStock.ContainsKey("00700.HK"));
            });
        }

        [Fact]
        public void BarAccountLabelIsAsWideAsTheIdInItsFont()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                var provider = SessionJobsTests.Initialize();
                SessionJobsTests.LogInToHk();
                var monit = provider.GetService<IProLoginManageClient>().loginMonit;
                monit.platform = 1;
                monit.environment = "product";
                // The trade login the bar opens is closed as soon as it shows.
                var closer = new Timer { Interval = 200 };
                closer.Tick += (s, e) => Application.OpenForms.OfType<FrmStockLogin>().Where(f => f.Visible).ToList().ForEach(f => f.Close());
                closer.Start();
                var bar = provider.GetRequiredService<FrmBarv4>();
                bar.Show();
                typeof(FrmBarv4).GetField("StockId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bar, "S1001");
                bar.Refresh();

                var label = (Rectangle)typeof(FrmBarv4).GetField("idRect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar);
                using (var g = bar.CreateGraphics())
                {
                    Assert.True(label.Width >= g.MeasureString("S1001", FontCommon.CaptionTitleFont).Width);
                }
            });
        }

        private static void Press(Form form, int x, int y)
        {
            var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
            {
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { e });
            }
        }
    }
}
