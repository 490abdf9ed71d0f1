using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Model;
using Xunit;
using static GALMEZA.Service.Market.StockMarket.ClientImpl.ProtoBufDefinition;

namespace StockMarket.Tests
{
    public class TellezaClientTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        static TellezaClientTests()
        {
            ConfigHelper.InitConfigService();
            // A market session as HsLogin leaves it after a passport login.
            HsLogin.Instance.loginSidValue = "sid-test";
            HsLogin.Instance.LoginSid = "sid-test";
        }

        /// <summary>
        /// The node list reaches the clients, then HsLogin announces the login, which starts SOCKET_INIT.
        /// </summary>
        private static void ConnectAndLogin()
        {
            Assert.True(Task.Run(() => TellezaNodes.Publish()).Wait(Wait), "node list not loaded");
            HsLogin.Instance.LoginEvent?.Invoke(HsLogin.Instance, new StringEventArgs("sid-test"));
        }

        [Fact]
        public void FrameIsBigEndianHeaderOverZlibProtobuf()
        {
            var request = new PBRequest { RequestMsgType = RequestMsgType.HqRealTimeQueryTenLevelRequestMsgType, RequestId = "00700.HK1", Sid = "S", Payload = Any.Pack(new HqRealTimeQueryTenLevelRequest()) };
            var body = ZLibUtil.compressBytes(request.ToByteArray());
            var frame = new MessageHeader { Protocol = TELLEZAProtoclType.Protobuf, MessageType = TELLEZAMessageType.Requst, IsCompress = true, Length = body.Length }.Concat(body);

            Assert.Equal(new byte[] { 0x44, 0x00, (byte)(body.Length >> 8), (byte)body.Length }, frame.Take(4));
            Assert.Equal(request, PBRequest.Parser.ParseFrom(TellezaServer.Inflate(frame.Skip(4).ToArray())));
            // What the servers send: an uncompressed response of 16 bytes, and a heartbeat.
            var response = MessageHeader.Parse(new byte[] { 0x4A, 0x00, 0x00, 0x10 });
            Assert.Equal((TELLEZAProtoclType.Protobuf, TELLEZAMessageType.Response, false, 16), (response.Protocol, response.MessageType, response.IsCompress, response.Length));
            Assert.Equal(TELLEZAMessageType.Heartbeats, MessageHeader.Parse(new byte[] { 0x42, 0, 0, 0 }).MessageType);
        }

        [Fact]
        public async Task RequestsQueuedBeforeSocketInitAreSentAfterItAndAnsweredByRequestId()
        {
            var server = TellezaNodes.RequestServer;
            server.Reply = req => new PBResponse
            {
                ResponseMsgType = ResponseMsgType.HqQueryBasicResponseMsgType,
                RequestMsgType = req.RequestMsgType,
                RequestId = req.RequestId,
                Payload = Any.Pack(new HqQueryBasicResponse { Data = new HqBasicDataVo { SecurityCode = req.Payload.Unpack<HqBasicDataQueryBasicRequest>().SecurityCode } })
            };
            var client = new TellezaRequestClient();
            client.Start();
            var answers = new ConcurrentDictionary<string, TaskCompletionSource<PBResponse>>();
            foreach (var code in new[] { "00700.HK", "00005.HK" })
            {
                var answer = answers.GetOrAdd(code, _ => new TaskCompletionSource<PBResponse>());
                // Built as HsMarket builds and resends its request records.
                var record = new MarketRequestRecord(RequestMsgType.HqBasicDataQueryBasicRequestMsgType, code,
                    new HqBasicDataQueryBasicRequest { SecurityCode = code, DataType = "10000" }, r => answer.TrySetResult(r), code + "1");
                client.BeginSend(record.GetPbRequest(), record.callback);
            }

            ConnectAndLogin();

            foreach (var code in answers.Keys)
            {
                var answer = answers[code].Task;
                Assert.Same(answer, await Task.WhenAny(answer, Task.Delay(Wait)));
                var response = await answer;
                Assert.Equal(code + "1", response.RequestId);
                Assert.Equal(code, response.Payload.Unpack<HqQueryBasicResponse>().Data.SecurityCode);
            }
            Assert.True(server.Requests.TryTake(out var sent, Wait));
            // Requests go compressed (bit 25 clear), carry the session id, and are signed.
            Assert.Equal(0x44, sent.Header >> 24);
            Assert.Equal("sid-test", sent.Request.Sid);
            Assert.False(sent.Request.Sign.IsEmpty);
            client.Stop();
        }

        [Fact]
        public void SubscriptionsGoOutAsTopicsAndPushesReachTheSubscriber()
        {
            var server = TellezaNodes.PushServer;
            var client = new TellezaSubscribeClient();
            client.Start();
            var ticks = new BlockingCollection<IMessage>();
            var cert = client.Subscribe(new Subscribe(NotifyMsgType.TradeTickerMsgType, new[] { "00700" }, ticks.Add), MsgType.TOS);
            client.Subscribe(new Subscribe(NotifyMsgType.TradeTickerPreIpoBatchMsgType, new[] { "00700" }, m => { }), MsgType.TOSBatch);

            ConnectAndLogin();

            var topics = new ConcurrentDictionary<string, string>();
            while (topics.Count < 2)
            {
                Assert.True(server.Requests.TryTake(out var sent, Wait), "subscription not sent");
                Assert.Equal(RequestMsgType.PushsubscribeRequestMsgType, sent.Request.RequestMsgType);
                var sub = sent.Request.Payload.Unpack<PushsubscribeRequest>();
                topics[sub.TopicId] = sub.RelatedParam;
            }
            Assert.Equal(new[] { "14", "32" }, topics.Keys.OrderBy(k => k));
            Assert.Equal("{\"subscribeTickerCodes\":[{\"securityCode\":\"00700\",\"dataType\":\"10000\"}]}", topics["14"]);

            server.Push(new PBNotify { NotifyMsgType = NotifyMsgType.TradeTickerMsgType, Payload = Any.Pack(new TradeTickerNotify { StockCode = "00700", Price = "320.2" }) });
            Assert.True(ticks.TryTake(out var tick, Wait), "push not delivered");
            Assert.Equal("320.2", ((TradeTickerNotify)tick).Price);

            client.Unsubscribe(cert);
            PushunsubscribeRequest unsub = null;
            while (unsub == null)
            {
                Assert.True(server.Requests.TryTake(out var sent, Wait), "unsubscription not sent");
                if (sent.Request.RequestMsgType == RequestMsgType.PushunsubscribeRequestMsgType)
                    unsub = sent.Request.Payload.Unpack<PushunsubscribeRequest>();
            }
            Assert.Equal("14", unsub.TopicId);
            client.Stop();
        }

        private sealed class ValueAddedClient : TellezaValueAddedClient
        {
            public void Answer(PBResponse response) => HandleResponse(response);
        }

        /// <summary>
        /// A level-2 switch refused with the kicked-session code raises MemberSessionKicked.
        /// </summary>
        [Fact]
        public void Lv2SwitchRefusedForAKickedSessionRaisesTheKick()
        {
            var kicked = new System.Threading.ManualResetEventSlim();
            EventHandler onKick = (s, e) => kicked.Set();
            AppEvent.MemberSessionKicked += onKick;
            try
            {
                new ValueAddedClient().Answer(new PBResponse { RequestMsgType = RequestMsgType.Lv2SwitchRequestMsgType, ResponseCode = 10016 });
                Assert.True(kicked.Wait(Wait), "kick not raised");
            }
            finally
            {
                AppEvent.MemberSessionKicked -= onKick;
            }
        }
    }
}
