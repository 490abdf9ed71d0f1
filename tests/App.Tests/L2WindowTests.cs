using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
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
    }
}
