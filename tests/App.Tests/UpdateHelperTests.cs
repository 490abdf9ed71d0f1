using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using VTradeUpdater;
using Xunit;

namespace App.Tests
{
    public class UpdateHelperTests
    {
        [Fact]
        public void ANewerVersionIsOfferedButWithoutAnInstallerNothingStarts()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            string root = $"http://127.0.0.1:{port}/vtradeProDownload/";
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    byte[] xml = Encoding.UTF8.GetBytes("<AutoUpdateService><Version>2.1.0.0</Version><Files><File Name=\"ReleaseNotes.txt\" /></Files></AutoUpdateService>");
                    context.Response.OutputStream.Write(xml, 0, xml.Length);
                    context.Response.Close();
                }
            });
            try
            {
                var newer = new UpdateHelper(root + "AutoUpdateService.xml", root, new Version(2, 0, 5, 0));
                Assert.True(newer.CheckUpdate());
                Assert.False(newer.StartUpdate());
                Assert.False(new UpdateHelper(root + "AutoUpdateService.xml", root, new Version(2, 1, 0, 0)).CheckUpdate());
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
