using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.App_Code.Global;
using VTradePro.FrmCommon;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The session around the main bar as the program runs it: leaving at the login window, the terms window, the
    /// windows a restart brings back.
    /// </summary>
    public class SessionJobsTests
    {
        [Fact]
        public void ClosingTheLoginWindowStopsTheFuturesStreamSoTheProcessCanEnd()
        {
            ConfigHelper.InitConfigService();
            CompositionRootTests.ServeNodeDirectory(new Uri(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Update_URL")));
            using (new Market.Tests.FuturesServer(int.Parse(ConfigHelper.GetConfig("FutureMarket", "SUBSRIBE_PORT"))))
            {
                // The login window is closed once the futures stream is open (an open gRPC call holds the exit).
                OnUiThread(() =>
                {
                    WhenShown<FrmLogin>(login => login.Close(), () => FuturesCurrentInfo.Instance.futuresMarketService?.State == ConnectionState.Open);
                    typeof(Startup).Assembly.EntryPoint.Invoke(null, null);
                });
                Assert.Equal(ConnectionState.Closed, FuturesCurrentInfo.Instance.futuresMarketService.State);
            }
        }

        [Fact]
        public void TermsLinkOpensItsWindowAndTheLoginWindowTakesTypingAfterwards()
        {
            OnUiThread(() =>
            {
                // As Program.Main sets it up: a UI-thread exception (WebView2 has no runtime here) is caught, not fatal.
                Application.ThreadException += (s, e) => { };
                using (var login = new FrmLogin(Initialize().GetService<GALMEZA.Service.Storage.ISymbolDataService>(), null, null))
                {
                    login.Show();
                    login.Refresh();
                    // The WebView2 error box and then the terms window are closed as they show.
                    Type terms = null;
                    var closer = new System.Windows.Forms.Timer { Interval = 200 };
                    closer.Tick += (s, e) => Application.OpenForms.OfType<Form>().Where(f => f != login && f.Visible).ToList()
                        .ForEach(f => { terms = f.Text == "软件使用条款" ? f.GetType() : terms; f.Close(); });
                    closer.Start();
                    Click(login, 260, 424);
                    closer.Stop();

                    Assert.Equal("FormProvision", terms?.Name);
                    var account = (Control)typeof(FrmLogin).GetField("TxtAccount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(login);
                    account.Focus();
                    Assert.True(account.Focused);
                }
            });
        }

        [Fact]
        public void SavedToolboxAndWatchListComeBackAsThemselvesAfterARestart()
        {
            OnUiThread(() =>
            {
                UserPrm.SysLoginAccount = "T14";
                VTradeLogin.GetInstance().HKStockPermission = true;
                var first = Initialize();
                first.GetRequiredService<FrmToolManage>().Show();
                first.GetRequiredService<FrmSelfSelect>().Show();
                VTradePro.Global.Layout.SaveLayout();
                TableHeadLayout.Save();
                Application.OpenForms.OfType<Form>().ToList().ForEach(f => f.Dispose());

                // A new start: new services, and the main bar brings the saved windows back when it loads.
                var second = Initialize();
                LogInToHk();
                var loginManage = second.GetService<IProLoginManageClient>();
                loginManage.loginMonit.platform = 1;
                loginManage.loginMonit.environment = "product";
                WhenShown<FrmStockLogin>(login => login.Close());
                second.GetRequiredService<FrmBarv4>().Show();
                SpinWait.SpinUntil(() => { Application.DoEvents(); return Application.OpenForms.OfType<FrmSelfSelect>().Any(); }, 10000);
                Assert.Single(Application.OpenForms.OfType<FrmToolManage>());
                Assert.Same(second.GetService<FrmSelfSelect>(), Application.OpenForms.OfType<FrmSelfSelect>().Single());
            });
        }

        /// <summary>
        /// As Program.Main begins: the settings are loaded before any test reaches a service whose static fields read
        /// them. Test classes run in any order, and one that reached such a service first (CodTrade's trade client, the
        /// trade login) left its addresses empty for the rest of the run, so every later main bar failed to start.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void LoadSettingsFirst() => ConfigHelper.InitConfigService();

        internal static IServiceProvider Initialize()
        {
            ConfigHelper.InitConfigService();
            CompositionRootTests.ServeNodeDirectory(new Uri(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Update_URL")));
            return (IServiceProvider)typeof(Startup).Assembly.GetType("VTradePro.Program").GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>
        /// The platform and channel a login leaves for an HK strategy account, as the trade services read them.
        /// </summary>
        internal static void LogInToHk()
        {
            VTradeLogin.GetInstance().Platform = FrmLogin.PlatForm = RiskLogin.Instance.Platform = VTradeFuturesLogin.Instance.Platform = "1";
            VTradeLogin.GetInstance().channelInfo = RiskLogin.Instance.channelInfo = new ChannelInfo { channelName = "hk", channelCodePro = 4 };
        }

        internal static void OnUiThread(Action body)
        {
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    Application.OpenForms.OfType<Form>().ToList().ForEach(f => f.Dispose());
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            Assert.Null(failure);
        }

        private static void WhenShown<T>(Action<T> act, Func<bool> ready = null) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null && (ready == null || ready()))
                {
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// A left click at (x, y) of the form, as the form receives it.
        /// </summary>
        internal static void Click(Form form, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a module initializer; .NET Framework lacks the attribute, and the compiler finds it by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
