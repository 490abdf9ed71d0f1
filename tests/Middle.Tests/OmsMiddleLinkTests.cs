using GALMEZA.Common;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.ProLoginManage.ProLoginManageServer;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.ProOmsMiddle.ServerImp;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Middle.Tests
{
    /// <summary>
    /// The middle office (H14) and the login manager (H15) stood in by a local listener: 4-byte
    /// length + UTF-8 JSON both ways.
    /// </summary>
    public class OmsMiddleLinkTests
    {
        static OmsMiddleLinkTests()
        {
            ConfigHelper.InitConfigService();
            VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
            vTradeLogin.Platform = "0";
            vTradeLogin.Account = "A1";
            vTradeLogin.Password = "pwd";
            vTradeLogin.LoginToken = "T";
            vTradeLogin.lastLoginTime = DateTime.Now;
            vTradeLogin.channelInfo = new ChannelInfo { channelName = "hk_nz" };
            HsLogin.Instance.Account = "A1";
            HsLogin.Instance.loginSidValue = "S";
            HsLogin.Instance.LoginSid = "S";
        }

        internal static JObject ReadFrame(NetworkStream stream)
        {
            byte[] head = ReadBytes(stream, 4);
            return JObject.Parse(Encoding.UTF8.GetString(ReadBytes(stream, BitConverter.ToInt32(head, 0))));
        }

        internal static JObject ReadFrameUntil(NetworkStream stream, Func<JObject, bool> predicate)
        {
            JObject frame;
            do
            {
                frame = ReadFrame(stream);
            }
            while (!predicate(frame));
            return frame;
        }

        internal static void WriteFrame(NetworkStream stream, object obj)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
            stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
            stream.Write(body, 0, body.Length);
        }

        static byte[] ReadBytes(NetworkStream stream, int count)
        {
            byte[] bytes = new byte[count];
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(bytes, total, count - total);
                if (read == 0)
                {
                    throw new InvalidOperationException("closed");
                }
                total += read;
            }
            return bytes;
        }

        static TcpClient Accept(TcpListener listener)
        {
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(10000), "client did not connect");
            accept.Result.GetStream().ReadTimeout = 10000;
            return accept.Result;
        }

        [Fact]
        public void OmsMiddle_LoginThenHeartbeatThenBossPositionPush()
        {
            var listener = new TcpListener(IPAddress.Loopback, 47306);
            listener.Start();
            var client = new ProOmsMiddleClient();
            client.isLogined = true;
            var cache = new ProOmsMiddleDataCacheServer();
            var io = new ProOmsMiddleServerIo(client, cache, null);
            var events = new BlockingCollection<int>();
            io.omsMiddleResponseEvent += (s, e) => events.Add((int)s);
            try
            {
                using (TcpClient peer = Accept(listener))
                {
                    NetworkStream stream = peer.GetStream();
                    JObject login = ReadFrame(stream);
                    Assert.Equal("1", (string)login["Item1"]);
                    Assert.Equal(1, (int)login["Item2"]);
                    Assert.Equal("A1", (string)login["Item3"]["Item1"]);
                    Assert.Equal("oms-pass", (string)login["Item3"]["Item2"]);
                    Assert.Equal("hk_nz", (string)login["Item3"]["Item3"]);

                    WriteFrame(stream, new { RequestType = 1, ResponseCode = 0, ResponseType = 1, Resoult = true, Token = "OT", HaveAnnualBill = true });
                    // After the login answer the 5 s tick asks for the price table with the token, then beats.
                    JObject priceUnit = ReadFrameUntil(stream, f => f["Item4"] != null);
                    Assert.Equal((int)OmsMiddleRequestType.priceUnitInfo, (int)priceUnit["Item2"]);
                    Assert.Equal("OT", (string)priceUnit["Item4"]);
                    ReadFrameUntil(stream, f => f.Count == 1 && (int)f["Item1"] == -1);
                    Assert.True(client.isInited);
                    Assert.True(io.haveAnnualBill);

                    WriteFrame(stream, new { RequestType = 0, ResponseCode = 0, ResponseType = 3, Payload = new[] { new { stockCode = "00700.HK", longQty = 100 } } });
                    Assert.True(events.TryTake(out int responseType, 10000));
                    Assert.Equal((int)OmsMiddleResponseType.BossPosition, responseType);
                    Assert.Equal(100, cache.bossPositionStockCache.GetBossPositionStocksDic()["00700.HK"].longQty);
                }
            }
            finally
            {
                client.CloseVTrade();
                listener.Stop();
            }
        }

        [Fact]
        public void LoginManage_LoginThenHeartbeatThenKickOff()
        {
            var listener = new TcpListener(IPAddress.Loopback, 47307);
            listener.Start();
            var client = new ProLoginManageClient();
            client.loginMonit.environment = "";
            client.isLogined = true;
            var io = new ProLoginManageServerIo(client);
            var events = new BlockingCollection<int>();
            io.proLoginManageResponseEvent += (s, e) => events.Add((int)s);
            try
            {
                using (TcpClient peer = Accept(listener))
                {
                    NetworkStream stream = peer.GetStream();
                    JObject login = ReadFrameUntil(stream, f => (int)f["RequestType"] == 1);
                    Assert.Equal("1", (string)login["BrokerId"]);
                    Assert.Equal("A1", (string)login["Data"]["AccountId"]);

                    WriteFrame(stream, new { RequestType = 1, ResponseCode = 0, ResponseType = 1, Resoult = true, Token = "LT" });
                    ReadFrameUntil(stream, f => (int)f["RequestType"] == -1 && client.isInited);

                    WriteFrame(stream, new { RequestType = 0, ResponseCode = 0, ResponseType = 104 });
                    Assert.True(events.TryTake(out int responseType, 10000));
                    Assert.Equal((int)OmsMiddleResponseType.KickOffLine, responseType);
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
