using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GALMEZA.Common;
using GALMEZA.Service.DataExport;
using GALMEZA.Service.Model;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using Microsoft.Extensions.DependencyInjection;
using VTradePro;
using VTradePro.FrmCommon;
using VTradePro.UI.Component;
using Xunit;
using static GALMEZA.Control.Bar.BarFactory;

// The tests share the program's singletons (logins, trade clients), so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Trading jobs reached from the main bar as the program joins them: the futures order panel and its
    /// futures login, the futures tab of 交易信息, the condition window from the toolbox.
    /// </summary>
    public class TradingJobsTests
    {
        [Fact]
        public void FuturesBuyWithoutPermissionOffersTheFuturesLoginAndGoesOnAfterAGoodOne()
        {
            OnUiThread(provider =>
            {
                ServeFuturesLogin(new Uri($"http://127.0.0.1:{ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_LoginPort_Sim")}/"));
                VTradeLogin.GetInstance().Account = "88001234";
                Bar(provider);
                var order = Field(provider.GetRequiredService<FrmTradeFutures>(), "cmptOrder");
                var buy = (GALMEZA.UI.Core.Controls.DrwButton)Field(order, "cmpt_Futures_TradeBtn_Buy");

                // A closed futures login leaves the order with the futures permission error.
                WhenShown<FrmFuturesLogin>(login => login.Close());
                buy.OnClick(EventArgs.Empty);
                Assert.Equal("您没有期货交易权限,请先开通权限！", SqliteStorage.Instance.GetErrorMsg("88001234", "1", 1, 1)[0].Msg);

                // A good login lets the same click go on to the order's own checks. The dialog's login is awaited
                // here: Mono runs WinForms continuations only on the first UI thread of the process.
                WhenShown<FrmFuturesLogin>(login => login.DialogResult = Task.Run(() => VTradeFuturesLogin.Instance.LoginTradeAsync("88001234", "Fut1234")).Result ? DialogResult.OK : DialogResult.Cancel);
                buy.OnClick(EventArgs.Empty);
                Assert.True(VTradeFuturesLogin.FuturesPermission);
                Assert.Equal("合约不存在", order.GetType().GetProperty("ErrorText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(order));
            });
        }

        [Fact]
        public void FuturesLoginWithAWrongPasswordAfterAGoodOneIsRefusedAndKeepsTheGoodPassword()
        {
            OnUiThread(provider =>
            {
                // With the futures trade client listening to logins, a wrong password after a good one is refused.
                ServeFuturesLogin(new Uri($"http://127.0.0.1:{ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_LoginPort_Sim")}/"));
                Assert.NotNull(HsTradeFuturesClient.Instance);
                Assert.True(Task.Run(() => VTradeFuturesLogin.Instance.LoginTradeAsync("88001234", "Fut1234")).Result);
                Assert.False(Task.Run(() => VTradeFuturesLogin.Instance.LoginTradeAsync("88001234", "bad")).Result);
                Assert.Equal("Fut1234", VTradeFuturesLogin.Instance.Password);
            });
        }

        [Fact]
        public void TradeInfoFuturesTabShowsTheFuturesTablesWithoutTheStockEditBoxes()
        {
            OnUiThread(provider =>
            {
                using (var position = provider.GetRequiredService<FrmPosition>())
                {
                    position.Show();
                    position.Refresh();
                    // 港股 → 当前挂单 with one pending order draws its price and volume boxes.
                    SessionJobsTests.Click(position, 169, 74);
                    CurrentInfo.Instance.CancelList = new List<Entrust> { new Entrust { EntrustId = "1", Symbol = "00700.HK", Side = 1, EntrustPrice = 500, EntrustVolume = 100, EntrustType = "限价单", ordStatus = OrdStatus.REPORTED } };
                    var listChanged = (EventHandler)typeof(CurrentInfo).GetField("CancelListDataChange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CurrentInfo.Instance);
                    var stock = typeof(FrmPosition).GetField("cmptTradeInfoStock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(position);
                    listChanged.GetInvocationList().Where(h => h.Target.GetType().GetField("<>4__this")?.GetValue(h.Target) == stock).ToList().ForEach(h => h.DynamicInvoke(CurrentInfo.Instance.CancelList, null));
                    typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(position, new object[] { EventArgs.Empty });  // the pointer over the list
                    position.Refresh();
                    position.Refresh();
                    Assert.Contains(position.Controls.OfType<CmptAddTextbox>(), box => box.Visible);

                    SessionJobsTests.Click(position, 160, 48);
                    Assert.Equal(BarType.FUTURES_HK, position.BarType);
                    Assert.DoesNotContain(position.Controls.OfType<CmptAddTextbox>(), box => box.Visible);
                }
            });
        }

        [Fact]
        public void ToolboxConditionEntryOpensTheConditionWindow()
        {
            OnUiThread(provider =>
            {
                Bar(provider);
                VTradeLogin.GetInstance().HKStockPermission = true;
                using (var tools = provider.GetRequiredService<FrmToolManage>())
                {
                    tools.Show();
                    tools.Refresh();
                    SessionJobsTests.Click(tools, 40, 330);
                    Assert.Single(Application.OpenForms.OfType<FrmCondition>());
                }
            });
        }

        /// <summary>
        /// The program's services as Program builds them, on a UI thread, after a simulation-platform login.
        /// </summary>
        private static void OnUiThread(Action<IServiceProvider> body)
        {
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    var provider = SessionJobsTests.Initialize();
                    SessionJobsTests.LogInToHk();
                    var loginManage = provider.GetService<IProLoginManageClient>();
                    loginManage.loginMonit.platform = 1;
                    loginManage.loginMonit.environment = "product";
                    body(provider);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    Application.OpenForms.OfType<Form>().ToList().ForEach(f => f.Dispose());
                    VTradeFuturesLogin.FuturesPermission = false;
                    VTradeFuturesLogin.Instance.Password = string.Empty;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            Assert.Null(failure);
        }

        /// <summary>
        /// The main bar shown, its trade login dialog closed as soon as it shows.
        /// </summary>
        private static FrmBarv4 Bar(IServiceProvider provider)
        {
            WhenShown<FrmStockLogin>(login => login.Close());
            var bar = provider.GetRequiredService<FrmBarv4>();
            bar.Show();
            return bar;
        }

        private static void WhenShown<T>(Action<T> act) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// The futures login (H19): a token for account 88001234 with its futures password.
        /// </summary>
        private static void ServeFuturesLogin(Uri url)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url.ToString());
            try
            {
                listener.Start();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is System.Net.Sockets.SocketException)
            {
                return; // the stand-in H19 is already running
            }
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    string form = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] json = Encoding.UTF8.GetBytes(form.Contains("account=88001234&password=Fut1234&") ? "{\"token\":\"FT9\"}" : "{\"token\":\"\"}");
                    context.Response.OutputStream.Write(json, 0, json.Length);
                    context.Response.Close();
                }
            });
        }
    }
}
