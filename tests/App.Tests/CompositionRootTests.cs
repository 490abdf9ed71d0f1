using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.Trade.Abstract;
using GALMEZA.Service.VTrade;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.FrmCommon;
using Xunit;

namespace App.Tests
{
    public class CompositionRootTests
    {
        [Fact]
        public void ProgramBuildsTheServicesOfTheLoginAndTheMainBar()
        {
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    ConfigHelper.InitConfigService();
                    var initialize = typeof(Startup).Assembly.GetType("VTradePro.Program").GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static);
                    var provider = (IServiceProvider)initialize.Invoke(null, null);

                    using (new FrmLogin(provider.GetService<ISymbolDataService>(), provider.GetService<IProOmsMiddleClient>(), provider.GetService<IProLoginManageClient>()))
                    {
                    }
                    var conditions = provider.GetRequiredService<Func<string, IConditionService>>();
                    Assert.IsType<StockConditionsService>(conditions("Stock"));
                    Assert.IsType<FuturesConditionsService>(conditions("Futures"));
                    Assert.Same(provider.GetService<FrmSelfSelect>(), provider.GetService<FrmSelfSelect>());

                    // What a login on the simulation platform leaves behind, which the main bar's services read.
                    VTradeLogin.GetInstance().Platform = FrmLogin.PlatForm = RiskLogin.Instance.Platform = VTradeFuturesLogin.Instance.Platform = "1";
                    VTradeLogin.GetInstance().channelInfo = RiskLogin.Instance.channelInfo = new ChannelInfo { channelName = "hk", channelCodePro = 4 };
                    var loginManage = provider.GetService<IProLoginManageClient>();
                    loginManage.loginMonit.platform = 1;
                    loginManage.loginMonit.environment = "product";
                    // The main bar asks for the trade password in its constructor: that dialog is closed as soon as it shows.
                    var closer = new System.Windows.Forms.Timer { Interval = 200 };
                    closer.Tick += (s, e) => Application.OpenForms.OfType<FrmStockLogin>().ToList().ForEach(f => f.Close());
                    closer.Start();
                    using (var bar = provider.GetRequiredService<FrmBarv4>())
                    {
                        closer.Stop();
                        Assert.NotNull(bar);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            Assert.Null(failure);
        }
    }
}
