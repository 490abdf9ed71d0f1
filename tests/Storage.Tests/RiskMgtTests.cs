using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALMEZA.Common;
using GALMEZA.Service.RiskMgt;
using GALMEZA.Service.RiskMgt.HsRiskServer;
using GALMEZA.Service.RiskMgt.ServerImp;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.TradeModel.Hs.Risk;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Storage.Tests
{
    /// <summary>
    /// The risk clients against listeners on 127.0.0.1: the test config's appSettings point
    /// ConfigHelper's risk hosts there and give the 3DES key and IV.
    /// </summary>
    public class RiskMgtTests
    {
        static RiskMgtTests()
        {
            TempAppData.Use();
            ConfigHelper.InitConfigService();
        }

        private static string Key => ConfigHelper.GetConfigByAppset("AppSetData", "riskmgtdeskey");

        private static string Iv => ConfigHelper.GetConfigByAppset("AppSetData", "riskmgtdesiv");

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                offset += stream.Read(buffer, offset, count - offset);
            }
            return buffer;
        }

        [Fact]
        public void RiskMgtServerSendsAndReceivesEncryptedPackFrames()
        {
            var listener = new TcpListener(IPAddress.Loopback, 65096);
            listener.Start();
            try
            {
                RiskMgtServer server = RiskMgtServer.Instance;
                using (System.Net.Sockets.TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    stream.ReadTimeout = 5000;
                    SpinWait.SpinUntil(() => server.IsConnected, 5000);
                    var reply = new TaskCompletionSource<object>();
                    Assert.True(server.SendMessage((result, content) => reply.TrySetResult(content), "SelectMyStock", "{\"Key\":\"SelectMyStock\",\"Account\":\"A1\"}"));

                    uint header = BitConverter.ToUInt32(ReadExactly(stream, 4), 0);
                    Assert.Equal(0xFFu, header >> 22);
                    byte[] body = ReadExactly(stream, (int)(header & 0x3FFFFF));
                    string request = RiskMgtDataEncryption.Decrypt3Des(Encoding.Unicode.GetString(body), Key, CipherMode.CBC, Iv);
                    Assert.Equal("{\"Key\":\"SelectMyStock\",\"Account\":\"A1\"}", request);

                    byte[] answer = Encoding.Unicode.GetBytes(RiskMgtDataEncryption.Encrypt3Des("{\"Key\":\"SelectMyStock\",\"Result\":true,\"Content\":\"00700.HK,03888.HK\"}", Key, CipherMode.CBC, Iv));
                    stream.Write(BitConverter.GetBytes((0xFFu << 22) | (uint)answer.Length), 0, 4);
                    stream.Write(answer, 0, answer.Length);

                    Assert.True(reply.Task.Wait(5000));
                    Assert.Equal("00700.HK,03888.HK", reply.Task.Result);
                }
                SpinWait.SpinUntil(() => !server.IsConnected, 5000);
                Assert.False(server.IsConnected);
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// The watch list is saved (CurrentInfo.WriteSelf) without a reply handler.
        /// </summary>
        [Fact]
        public void WatchListSaveWithoutReplyHandlerReachesTheServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 65096);
            listener.Start();
            try
            {
                RiskMgtServer server = RiskMgtServer.Instance;
                const string save = "{\"Key\":\"InsertMyStock\",\"Account\":\"A1\",\"Content\":\"00700.HK,00005.HK\"}";
                Task<System.Net.Sockets.TcpClient> accept = listener.AcceptTcpClientAsync();
                if (!accept.Wait(1000))
                {
                    // Connected once already: a send while not connected connects again.
                    server.SendMessage(null, "InsertMyStock", save);
                    Assert.True(accept.Wait(5000));
                }
                using (System.Net.Sockets.TcpClient peer = accept.Result)
                {
                    NetworkStream stream = peer.GetStream();
                    stream.ReadTimeout = 5000;
                    SpinWait.SpinUntil(() => server.IsConnected, 5000);
                    Assert.True(server.SendMessage(null, "InsertMyStock", save));

                    uint header = BitConverter.ToUInt32(ReadExactly(stream, 4), 0);
                    byte[] body = ReadExactly(stream, (int)(header & 0x3FFFFF));
                    Assert.Equal(save, RiskMgtDataEncryption.Decrypt3Des(Encoding.Unicode.GetString(body), Key, CipherMode.CBC, Iv));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// A risk login answered with success but an empty token fails, also while credentials are stored.
        /// </summary>
        [Fact]
        public void RiskLoginWithEmptyTokenFailsWhileCredentialsAreStored()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:7024/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    using (var w = new StreamWriter(ctx.Response.OutputStream)) w.Write("{\"success\":true,\"model\":{\"token\":\"\"}}");
                }
            });
            RiskLogin login = RiskLogin.Instance;
            string url = RiskLogin.url;
            try
            {
                RiskLogin.url = "http://127.0.0.1:7024/";
                login.Platform = "0";
                login.channelInfo = new ChannelInfo { channelCodePro = 1 };
                login.Account = "A1";
                login.Password = "P1";
                Assert.False(login.LoginTradeAsync("A1", "P1").Result);
            }
            finally
            {
                login.Account = login.Password = string.Empty;
                RiskLogin.url = url;
                listener.Stop();
            }
        }

        [Fact]
        public void HsRiskPushesReachTheRiskEvents()
        {
            var listener = new TcpListener(IPAddress.Loopback, 7023);
            listener.Start();
            RiskLogin.Instance.Platform = "0";
            var client = new HsRiskClient();
            try
            {
                var io = new HsRiskServerIo(client);
                var status = new TaskCompletionSource<RiskStatus>();
                var riskSet = new TaskCompletionSource<List<HsRiskParam>>();
                io.riskStatusEvert += (s, e) => status.TrySetResult(s as RiskStatus);
                io.riskSetEvert += (s, e) => riskSet.TrySetResult(s as List<HsRiskParam>);
                using (System.Net.Sockets.TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    foreach (string json in new[]
                    {
                        "{\"RequestType\":0,\"ResponseCode\":0,\"ResponseType\":" + (int)EnResponseRiskType.GetRiskStatus + ",\"Payload\":{\"riskStatus\":{\"index\":3,\"description\":\"危险\"},\"riskType\":" + (int)HsRiskType.weekAmountModel + "}}",
                        "{\"RequestType\":0,\"ResponseCode\":0,\"ResponseType\":" + (int)EnResponseRiskType.GetRiskSet + ",\"Payload\":{\"todayAmountModel\":{\"liquidationValue\":\"-5000\",\"warnLineValue\":\"-3000\"},\"weekAmountModel\":{\"liquidationValue\":\"-9000\",\"warnLineValue\":\"-6000\"},\"topDownModel\":{\"liquidationValue\":\"-4000\",\"warnLineValue\":\"-2000\"},\"singlePositionLimit\":\"0.05\"}}",
                    })
                    {
                        byte[] body = Encoding.UTF8.GetBytes(json);
                        stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
                        stream.Write(body, 0, body.Length);
                    }

                    Assert.True(status.Task.Wait(5000));
                    Assert.Equal(3, status.Task.Result.index);
                    Assert.Equal(HsRiskType.weekAmountModel, status.Task.Result.hsRiskType);

                    Assert.True(riskSet.Task.Wait(5000));
                    List<HsRiskParam> hsRiskParams = riskSet.Task.Result;
                    Assert.Equal(new[] { HsRiskParamType.todayAmountModel, HsRiskParamType.weekAmountModel, HsRiskParamType.topDownModel, HsRiskParamType.singlePositionLimit }, hsRiskParams.ConvertAll(p => p.riskType).ToArray());
                    Assert.Equal("-3000", hsRiskParams[0].warnLine);
                    Assert.Equal("本周亏损", hsRiskParams[1].riskTypeDesc);
                    Assert.Equal("5.00%", hsRiskParams[3].liquidationLine);
                }
            }
            finally
            {
                client.CloseVTrade();
                listener.Stop();
            }
        }
    }
}
