using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
        // The market node directory (H1) answers with one node whose servers are a closed local port: the stock
        // market clients keep retrying in the background instead of holding up the login window.
        private const string Nodes = "{\"data\":{\"hqConfig\":{\"clientEndpointList\":[{\"endpointId\":1,\"endpointName\":\"test\",\"serverList\":["
            + "{\"serverCode\":\"pc-platform-socket\",\"urls\":[{\"host\":\"127.0.0.1\",\"port\":\"9\",\"ip\":\"127.0.0.1\"}]},"
            + "{\"serverCode\":\"pro-pc-hq-socket\",\"urls\":[{\"host\":\"127.0.0.1\",\"port\":\"9\",\"ip\":\"127.0.0.1\"}]},"
            + "{\"serverCode\":\"pro-pc-hq-push-socket\",\"urls\":[{\"host\":\"127.0.0.1\",\"port\":\"9\",\"ip\":\"127.0.0.1\"}]}]}]}}}";

        [Fact]
        public void ProgramBuildsTheServicesOfTheLoginAndTheMainBar()
        {
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    ConfigHelper.InitConfigService();
                    ServeNodeDirectory(new Uri(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Update_URL")));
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
                    SessionJobsTests.LogInToHk();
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

                        // The bar's open-API server serves one caller at a time: a second caller closes the first.
                        Func<TcpClient> connect = () =>
                        {
                            for (int i = 0; ; i++)
                            {
                                try { return new TcpClient("127.0.0.1", 8080) { ReceiveTimeout = 5000 }; }
                                catch (SocketException) when (i < 50) { Thread.Sleep(100); }
                            }
                        };
                        using (TcpClient first = connect())
                        using (TcpClient second = connect())
                        {
                            Assert.Equal(0, first.GetStream().Read(new byte[4], 0, 4));
                            Assert.False(second.Client.Poll(200000, SelectMode.SelectRead));
                        }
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

        internal static void ServeNodeDirectory(Uri url)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
            try
            {
                listener.Start();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is System.Net.Sockets.SocketException)
            {
                return; // the stand-in H1 is already running
            }
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    byte[] json = Encoding.UTF8.GetBytes(Nodes);
                    context.Response.OutputStream.Write(json, 0, json.Length);
                    context.Response.Close();
                }
            });
        }
    }
}
