/*
 * Keeps one TCP connection to a market platform server open, reconnecting in a loop, sending a
 * signed socket-init request once a login session exists, and sending heartbeats every 5 seconds.
 * The constructor starts the heartbeat timer and the background loop, and subscribes to login
 * events. StartHouseTradeClient connects to the shared static iPEndPoint and reads framed messages
 * through ReadMessageAsync. A pushed notify of SocketServerIpChangedMsgType calls
 * RefrashIpAndReStartServer, which swaps the endpoint and closes the client, so the pending read
 * fails and the outer loop reconnects to the new address. Setting isServerStatusRun to false, as
 * Stop does, ends the loops and the heartbeats.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.Model;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public class TellezaPlatClient : ProtoBufDefinition, ITellezaPlatClient
    {

        /// <summary>
        /// Generated once per instance, so every socket-init request this instance sends carries
        /// the same RequestId.
        /// </summary>
        private readonly string InitSocketId = Guid.NewGuid().ToString();
        /// <summary>
        /// Static, so it is shared by all instances. It stays null until RefrashIpAndReStartServer
        /// sets it, and until then the connect loop polls every 200 ms.
        /// </summary>
        static IPEndPoint iPEndPoint = null;

        private int tradePort;
        private string tradeIP = string.Empty;

        /// <summary>
        /// Read once when the instance is created; it supplies the sell client, channel, app type
        /// and the key that Packet signs with.
        /// </summary>
        private readonly TellezaTcpOption option = MarketConfigServer.Instance.tellezaTcpOption;

        private Timer timer;
        private Timer refDeOrderTimer;

        private object startLocker = new object();

        private byte[] recieveBytes = new byte[2000024];

        protected readonly Logger logger;

        public bool isIniting { get; set; }
        public ConnectionState State { get; set; }

        public event EventHandler<string> ConditionErrorMsg;
        public event EventHandler ConnectedEvent; // 链接成功事件
        public event EventHandler responseEvent;

        private DateTime lastStartTime;
        private byte[] headBytes = new byte[4];
        private TcpClient client;
        /// <summary>
        /// Only OnReLogin sets this to true, and InitSocketLink refuses to send until it is true,
        /// so no init request goes out before a LoginEvent has fired.
        /// </summary>
        bool isLogined = false;
        bool isInitSocket = false;

        public TellezaPlatClient()
        {
            logger = Logger.Singleton;

            isServerStatusRun = true;
            // The first tick comes 5000 ms after construction, then one every 5000 ms.
            timer = new Timer(TimerFunc, this, 5000, 5000);

            StartServer();


            // The loop is started before this subscription, so a login event raised in between is
            // not seen by this instance.
            HsLogin.Instance.LoginEvent += OnReLogin;
        }

        /// <summary>
        /// Reloads the node list and takes the first "pc-platform-socket" server. On the first call
        /// it only stores the endpoint. Later, if the address or port differs, it stores the new
        /// one and then closes the client. The pending read then throws and the connect loop dials
        /// again with the stored endpoint. When urls is null, nothing changes.
        /// </summary>
        public void RefrashIpAndReStartServer()
        {
            MarketConfigServer.Instance.RefrashConnectNodeList();
            Server server = MarketConfigServer.Instance.minDelayServers.Where(a => a.serverCode.Equals("pc-platform-socket")).FirstOrDefault();
            if (server.urls != null)
            {
                IPEndPoint endPoint = MarketConfig.GetIPEndPoint(server);
                if (iPEndPoint == null)
                {
                    iPEndPoint = endPoint;
                }
                else if (!iPEndPoint.Address.Equals(endPoint.Address) || iPEndPoint.Port != endPoint.Port)
                {
                    //先更新ip与端口以便下次连接时使用
                    iPEndPoint = endPoint;
                    logger.Info(string.Format("行情节点ip变化,新的ip:{0},端口:{1}", iPEndPoint.Address, iPEndPoint.Port));
                    //为了让重连后是新的ip，把这方法放到此处
                    CloseClient();
                }
            }
        }

        /// <summary>
        /// Marks the session as logged in and sends the init request on the current connection. The
        /// init also runs after each later reconnect while SID is set.
        /// </summary>
        private async void OnReLogin(object sender, StringEventArgs e)
        {
            isLogined = true;
            isInitSocket = false;
            logger.Info("检测到账户重新登陆.行情重新连接");
            InitSocketLink();
        }

        /// <summary>
        /// Heartbeats go out only while an account is logged in.
        /// </summary>
        private void TimerFunc(Object obj)
        {
            if (string.IsNullOrEmpty(HsLogin.Instance.Account) == false)
            {
                SendHeartBeat();
            }
        }

        private void SendHeartBeat()
        {
            if (isServerStatusRun == false) return;
            // A header-only frame: Length 0 and an empty body.
            var bytes = new MessageHeader()
            {
                IsCompress = false,
                Length = 0,
                MessageType = TELLEZAMessageType.Heartbeats,
                Protocol = TELLEZAProtoclType.Protobuf
            }.Concat(new byte[0]);
            // Write failures, for example on a connection that was just closed, are logged and
            // dropped; reconnection is left to the read loop.
            try
            {
                if (client.Connected)
                {
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e1)
            {
                logger.Error("发送心跳失败", e1);
            }
        }

        public bool isServerStatusRun { get; set; }

        public bool IsTradeOnline { get; set; }

        private string LastError { get; set; }

        public string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// TryEnter makes a caller that arrives while another holds the lock return without
        /// starting anything. The lock is held only while the task is queued, so each call that
        /// gets it starts one more loop.
        /// </summary>
        public void StartServer()
        {
            if (Monitor.TryEnter(startLocker))
            {
                try
                {
                    isServerStatusRun = true;
                    Task.Factory.StartNew(StartHouseTradeClient, TaskCreationOptions.LongRunning);
                }
                finally
                {
                    Monitor.Exit(startLocker);
                }
            }
        }

        /// <summary>
        /// The outer loop makes a new TcpClient and connects. The inner loop reads frames until the
        /// connection breaks, then control falls back to the outer loop to reconnect.
        /// </summary>
        private async void StartHouseTradeClient()
        {
          

            while (isServerStatusRun)
            {
                isIniting = true;
                try
                {
                    if (iPEndPoint == null)
                    {
                        await Task.Delay(200);
                        continue;
                    }
                    client = new TcpClient();
                    logger.Info("开始连接行情平台服务器...");

                    // A blocking connect. On failure the catch below logs, waits 5 seconds and
                    // tries again.
                    client.Connect(iPEndPoint);

                    IsTradeOnline = true;

                    //如果已经登陆成功
                    if (string.IsNullOrEmpty(HsLogin.Instance.SID) == false)
                    {
                        // Runs only when a session id exists; InitSocketLink still checks
                        // isLogined itself.
                        InitSocketLink();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("行情平台服务器连接失败...", ex);
                    Thread.Sleep(5000);
                    continue;
                }

                try
                {
                    while (isServerStatusRun)
                    {
                        try
                        {
                            if (client == null && IsTradeOnline == false)
                            {
                                break;
                            }

                            // Leaves the read loop so the outer loop can reconnect.
                            if (!client.Connected)
                            {
                                break;
                            }

                            var (header, buffer) = await ReadMessageAsync();
                            switch (header.MessageType)
                            {
                                case TELLEZAMessageType.Heartbeats:
                                    break;
                                case TELLEZAMessageType.Requst:
                                    break;
                                case TELLEZAMessageType.Response:
                                    break;
                                case TELLEZAMessageType.Notify:
                                    // Notify is the only message type acted on; heartbeats,
                                    // requests and responses are read and then ignored.
                                    var re = UnpackNotify(buffer, header.IsCompress);
                                    if (NotifyMsgType.SocketServerIpChangedMsgType.Equals(re.NotifyMsgType)) {
                                        //重连行情
                                        logger.Info("收到行情平台切换节点推送");
                                        RefrashIpAndReStartServer();
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any read or parse error ends the read loop; the state becomes Broken
                            // unless it is already Closed.
                            if (State != ConnectionState.Closed)
                            {
                                State = ConnectionState.Broken;
                            }

                            logger.Warn("行情平台服务器接收异常", ex);
                            IsTradeOnline = false;
                            break;
                        }
                    }

                    logger.Info("行情平台服务器断开");
                    IsTradeOnline = false;
                    // The loop ends only after Stop. Otherwise it starts over with a fresh
                    // TcpClient.
                    if (!isServerStatusRun)
                    {
                        break;
                    }

                    isIniting = true;
                }
                catch (Exception e)
                {
                    logger.Error("行情平台服务器消息失败...", e);
                }
            }
        }

        /// <summary>
        /// Each frame is a 4-byte header that MessageHeader.Parse decodes, then exactly
        /// header.Length body bytes. The reads loop because ReadAsync may return fewer bytes than
        /// asked. For Length 10, reads returning 6 and then 4 bring readed to 6, then 10. A read of
        /// 0 bytes means the peer closed, and the IOException it raises ends the read loop.
        /// </summary>
        private async Task<(MessageHeader, byte[])> ReadMessageAsync()
        {
            if (isServerStatusRun == false)
            {
                return (new MessageHeader(), null);
            }

            var buffer = new byte[4];
            var headerReaded = 0;
            while (headerReaded < 4)
            {
                var count = await client.GetStream().ReadAsync(buffer, headerReaded, 4 - headerReaded);
                if (count == 0) throw new IOException("连接已关闭");
                headerReaded += count;
            }
            var header = MessageHeader.Parse(buffer);
            var content = new byte[header.Length];
            var readed = 0;
            while (readed < header.Length)
            {
                var count = await client.GetStream().ReadAsync(content, readed, header.Length - readed);
                if (count == 0) throw new IOException("连接已关闭");
                readed += count;
            }

            return (header, content);
        }


        /// <summary>
        /// Inflates the body only when the header's compress flag is set, then parses it as a
        /// PBNotify.
        /// </summary>
        private PBNotify UnpackNotify(byte[] content, bool isCompress)
        {
            if (isCompress)
            {
                content = ZLibUtil.deCompressBytes(content);
            }

            var notify = PBNotify.Parser.ParseFrom(content);

            return notify;
        }

        /// <summary>
        /// Errors from Close are logged and swallowed, so callers such as RefrashIpAndReStartServer
        /// carry on.
        /// </summary>
        private void CloseClient()
        {
            try
            {
                client.Close();
            }
            catch (Exception e1)
            {
                logger.Error($"关闭tcp异常{e1}");
            }
        }

        object InitSocketLinkObj = new object();

        private object lockSendDataToTcp = new object();

        /// <summary>
        /// Returns false if there has been no login event, no SID, the service is stopped, or
        /// sending throws. The lock keeps a login event and the connect loop from sending init
        /// requests at the same time. True means only that no exception was thrown, because
        /// SendMessage writes nothing while disconnected.
        /// </summary>
        private bool InitSocketLink()
        {

            lock (InitSocketLinkObj)
            {
                if (isLogined== false)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(HsLogin.Instance.SID) || isServerStatusRun == false)
                {
                    return false;
                }
                var initSocket = new SocketInitRequest()
                {
                    SellClient = option.SellClient,
                    SellChannel = option.SellChannel,
                    AppType = option.AppType,

                    RequireCompress = "YES",
                    AcceptAlgorithm="deflate"
                };
                var request = new PBRequest()
                {
                    RequestMsgType = RequestMsgType.SocketInitRequestMsgType,
                    RequestId = InitSocketId,
                    RequestTime = DateTime.Now.Ticks,
                    Payload = Any.Pack(initSocket),
                    Sid = HsLogin.Instance.SID
                };
                try
                {
                    SendMessage(request);
                   
                }
                catch (Exception e1)
                {
                    logger.Error("初始化行情时失败", e1);
                    return false;
                }

                return true;
            }
          
        }

        private void SendMessage(PBRequest request)
        {
            var packet = Packet(request);
            if (client.Connected)
            {
                client.GetStream().Write(packet, 0, packet.Length);
            }
        }

        /// <summary>
        /// Sid is set first. The signature is an HMAC-SHA1, under option.Signkey, of the request as
        /// serialized before Sign is assigned. The request is then serialized again, now with Sign,
        /// and compressed. The header's Length is the compressed size, which is what the reader
        /// uses to frame the body.
        /// </summary>
        private byte[] Packet(PBRequest request)
        {
            request.Sid = HsLogin.Instance.SID;
            request.Sign = ByteString.CopyFrom(HMACSHA1Util.Encrypt(request.ToByteArray(), option.Signkey));
            var compressPayload = ZLibUtil.compressBytes(request.ToByteArray());

            var header = new MessageHeader()
            {
                IsCompress = true,
                MessageType = TELLEZAMessageType.Requst,
                Protocol = TELLEZAProtoclType.Protobuf,
                Length = compressPayload.Length
            };

            return header.Concat(compressPayload);
        }


        /// <summary>
        /// Change(-1, -1) stops the heartbeat timer. Clearing isServerStatusRun ends both loops.
        /// Closing the stream makes any pending read fail, so the loop exits without waiting for
        /// more data.
        /// </summary>
        public virtual void Stop()
        {
            logger.Debug("行情平台服务正在关闭.");
            timer?.Change(-1, -1);
            isServerStatusRun = false;
            if (client == null)
            {
                return;
            }
            if (client.Connected)
            {
                client.GetStream().Close();
            }
            client?.Close();
        }
    }
}
