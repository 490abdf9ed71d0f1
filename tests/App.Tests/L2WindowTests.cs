using System;
using System.Reflection;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.FrmCommon;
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
                VTradeLogin.GetInstance().Platform = FrmLogin.PlatForm = RiskLogin.Instance.Platform = VTradeFuturesLogin.Instance.Platform = "1";
                VTradeLogin.GetInstance().channelInfo = RiskLogin.Instance.channelInfo = new ChannelInfo { channelName = "hk", channelCodePro = 4 };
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
    }
}
