using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.FutureMarket.Protubuf;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.App_Code.UI.Component.CmptL2;
using VTradePro.FrmStock;
using Xunit;

namespace App.Tests
{
    public class L2WindowTests
    {
        [Fact]
        public void ClosedL2WindowLetsGoOfTheTradeEvents()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                var provider = SessionJobsTests.Initialize();
                SessionJobsTests.LogInToHk();
                var l2 = provider.GetRequiredService<FrmL2>();
                l2.Show();
                var main = l2.cmptStockMain;
                l2.Close();

                foreach (string name in new[] { "CancelListDataChange", "PostionDataChange", "PostionPriceDataChange" })
                {
                    var handlers = (Delegate)typeof(CurrentInfo).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CurrentInfo.Instance);
                    Assert.DoesNotContain(handlers?.GetInvocationList() ?? new Delegate[0], h => h.Target == main);
                }
            });
        }

        [Fact]
        public void L2SwitchedToFuturesLetsGoOfTheAutoSellEvents()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                var provider = SessionJobsTests.Initialize();
                SessionJobsTests.LogInToHk();
                var symbols = provider.GetRequiredService<ISymbolDataService>();
                symbols.GetType().GetProperty("SymbolInfos").SetValue(symbols, new List<SymbolInfo> { new SymbolInfo { Symbol = "HSI2612", Name = "HSI2612", SymbolType = new SymbolType { Code = 11000 } } });
                var l2 = provider.GetRequiredService<FrmL2>();
                l2.Show();
                var cancelList = l2.cmptStockMain.cmptL2TbCancelList;
                var search = l2.SearchAsync("HSI2612");
                while (!search.IsCompleted) Application.DoEvents();

                Assert.True(l2.IsDisposed);
                foreach (string name in new[] { "SubAutoSellChange", "AutoSellDataChange" })
                {
                    var handlers = (Delegate)typeof(CurrentInfo).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CurrentInfo.Instance);
                    Assert.DoesNotContain(handlers?.GetInvocationList() ?? new Delegate[0], h => h.Target == cancelList);
                }
                var commits = (Delegate)typeof(AppEvent).GetField("CommitAutoSellEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.DoesNotContain(commits?.GetInvocationList() ?? new Delegate[0], h => h.Target == cancelList.cmptAutoSellPriceTextBox);
            });
        }

        [Fact]
        public void L2SearchOfAStockInsideAnEarlierFuturesSymbolKeepsTheStockWindow()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // The stock 00700 takes its own type, not that of the futures MHI00700 listed before it.
                var provider = SessionJobsTests.Initialize();
                SessionJobsTests.LogInToHk();
                var symbols = provider.GetRequiredService<ISymbolDataService>();
                symbols.GetType().GetProperty("SymbolInfos").SetValue(symbols, new List<SymbolInfo>
                {
                    new SymbolInfo { Symbol = "MHI00700", Name = "MHI00700", SymbolType = new SymbolType { Code = 11000 } },
                    new SymbolInfo { Symbol = "00700", Name = "腾讯控股", SymbolType = new SymbolType { Code = 10000 } }
                });
                var l2 = provider.GetRequiredService<FrmL2>();
                l2.Show();
                var search = l2.SearchAsync("00700");
                while (!search.IsCompleted) Application.DoEvents();

                Assert.False(l2.IsDisposed);
            });
        }

        [Fact]
        public void FuturesL2PriceClickKeepsAOneDigitVolume()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // Three lots typed in the futures L2 order box stay three lots when an L2 price is clicked.
                var l2 = SessionJobsTests.Initialize().GetRequiredService<FrmL2Futures>();
                l2.Show();
                var main = typeof(FrmL2Futures).GetField("cmptFuturesMain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l2);
                var box = (CmptL2TextBox)main.GetType().GetField("cmptL2TextBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                box.lotSize = 1;
                box.txtOrderVolume.Text = "3";
                box.IsOrder = true;

                Assert.Equal("3", box.txtOrderVolume.Text);
            });
        }

        [Fact]
        public void FuturesDepthPushFiveLevelsDeepShowsItsFifthLevel()
        {
            SessionJobsTests.OnUiThread(() =>
            {
                // A depth push of five levels a side shows the fifth bid and ask, not 0.
                var l2 = SessionJobsTests.Initialize().GetRequiredService<FrmL2Futures>();
                l2.Show();
                var main = typeof(FrmL2Futures).GetField("cmptFuturesMain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l2);
                var push = new PushLevel2();
                push.Items.AddRange(Enumerable.Range(1, 5).SelectMany(r => new[]
                {
                    new Level2 { Rank = r, Side = SideType.Buy, Price = 100 - r, Number = 1 },
                    new Level2 { Rank = r, Side = SideType.Sell, Price = 100 + r, Number = 1 }
                }));
                main.GetType().GetMethod("L2DataSubUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { push });

                var rows = (List<L2>)main.GetType().GetField("L2DataSource", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                Assert.Equal(new[] { "95", "105" }, new[] { rows[4].BidPrice, rows[4].AskPrice });
            });
        }
    }
}
