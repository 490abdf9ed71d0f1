/*
 * Keeps one TCP connection to a market-data server and exchanges length-framed protobuf messages
 * over it. ListeningAsync connects to the endpoint the subclass chooses. Once the account is
 * logged in, it sends a socket-init request and then reads frames, passing responses to
 * per-request callbacks or awaited tasks and notifies to HandleNotify. Requests made before the
 * init reply is accepted wait in unsendQueue and are flushed when that reply raises Reconnect. A
 * timer sends heartbeats, drops a silent link, retries init and purges old callbacks, and every
 * outgoing request is signed with Signkey and compressed.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Market.StockMarket.Model;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public abstract class TellezaValueAddTcpClient : ProtoBufDefinition, ITellezaClient, IMarketService, IDisposable
    {
        /// <summary>
        /// Matched against exception text to tell a write on an unconnected socket from other
        /// failures; such requests are queued instead of only logged.
        /// </summary>
        private const string NotConnectedSocketMessage = "不允许对非连接的套接字执行此操作";

        protected readonly TellezaTcpOption option;
        protected readonly Logger logger;
        /// <summary>
        /// Created once in the constructor; it first fires 30 s later and then every 2 s.
        /// </summary>
        private Timer heartbeatTimer;
        private bool isStart;
        /// <summary>
        /// Counts connect rounds that ended without a connection; reset to 0 on success and
        /// compared with ConnMaxRetries.
        /// </summary>
        private uint connRetries;
        /// <summary>
        /// True only after the server answers the socket-init request with code 0; cleared on
        /// re-login, on disconnect and on heartbeat timeout. While it is false, new requests are
        /// queued.
        /// </summary>
        private bool isInitSocket;
        /// <summary>
        /// Set only by OnReLogin; until then the read loop idles and InitSocketLink returns false.
        /// </summary>
        public bool isLogined;
        /// <summary>
        /// Time of the last received heartbeat or notify frame; responses do not update it.
        /// </summary>
        private DateTime receiveHeartbeats;

        /// <summary>
        /// Returns the endpoint for the next connect round; null makes TryConnection fail so the
        /// loop retries 2 s later.
        /// </summary>
        protected abstract IPEndPoint RefrashConnectNodeList();

        public ConnectionState State
        {
            get => _state;
            // StateChange is raised only while isServerStatusRun is true, so after Stop new states
            // are stored without notifying anyone.
            private set
            {
                _state = value;
                if (isServerStatusRun)
                {
                    StateChange?.Invoke(this, _state);
                }
            }
        }

        public event EventHandler<ConnectionState> StateChange;

        /// <summary>
        /// 0 means no limit; otherwise TryConnection throws once more than this many rounds in a
        /// row fail, and its own catch logs that.
        /// </summary>
        public uint ConnMaxRetries { get; set; }

        public bool Connected => client?.Connected ?? false;

        public event EventHandler Reconnect;

        public virtual string ClientName => GetType().Name;

        public event EventHandler payloadResponseNullEvent;

        private ConnectionState _state = ConnectionState.Connecting;

        public uint Retries { get; set; } = 3u;

        /// <summary>
        /// Fixed for the life of the instance and used as the RequestId of every socket-init
        /// request.
        /// </summary>
        protected virtual string InitSocketId { get; } = Guid.NewGuid().ToString();

        protected TcpClient client = new TcpClient();

        /// <summary>
        /// BeginSend callbacks keyed by the rewritten RequestId; removed after the callback runs or
        /// after 60 s by RemoveExpiredCallbacks.
        /// </summary>
        private ConcurrentDictionary<string, ResponseCallbacker> callbackFuncs = new ConcurrentDictionary<string, ResponseCallbacker>();

        /// <summary>
        /// Tasks awaited by SendAsync, keyed by the RequestId exactly as the caller gave it.
        /// </summary>
        private ConcurrentDictionary<string, TaskCompletionSource<PBResponse>> ctsCallback = new ConcurrentDictionary<string, TaskCompletionSource<PBResponse>>();

        protected ConcurrentQueue<PBRequest> unsendQueue = new ConcurrentQueue<PBRequest>();

        private object startLocker = new object();

        /// <summary>
        /// Cleared only by Stop; it ends both loops in ListeningAsync and silences StateChange.
        /// </summary>
        protected bool isServerStatusRun = true;

        private object InitSocketLinkObj = new object();

        private bool isFirstHeartbeat = true;

        /// <summary>
        /// Subscribing HandleUnsendQueue here means Reconnect always has a handler when
        /// HandleResponse invokes it. The heartbeat timer starts now, before Start.
        /// </summary>
        public TellezaValueAddTcpClient(TellezaTcpOption option, Logger logger)
        {
            this.logger = logger;
            this.option = option;
            HsLogin.Instance.LoginEvent += OnReLogin;
            Reconnect += HandleUnsendQueue;
            StartHeartbeats();
        }

        public virtual void Start()
        {
            // TryEnter does not wait: a caller that loses the race returns at once and relies on
            // the winner to launch the loop.
            if (Monitor.TryEnter(startLocker))
            {
                try
                {
                    if (isStart)
                    {
                        return;
                    }
                    // isStart is set only after the loop is scheduled, so later Start calls return
                    // without launching a second loop.
                    Task.Factory.StartNew(ListeningAsync, TaskCreationOptions.LongRunning);
                    isStart = true;
                }
                finally
                {
                    Monitor.Exit(startLocker);
                }
            }
        }

        /// <summary>
        /// Raised on each login; forcing isInitSocket false makes the next init carry the new
        /// session id.
        /// </summary>
        private void OnReLogin(object sender, StringEventArgs e)
        {
            isLogined = true;
            isInitSocket = false;
            logger.Info("检测到账户重新登陆.行情重新连接");
            InitSocketLink();
        }

        /// <summary>
        /// The outer loop reconnects and the inner loop reads frames while connected; both end once
        /// Stop clears isServerStatusRun.
        /// </summary>
        private async Task ListeningAsync()
        {
            while (isServerStatusRun)
            {
                if (!TryConnection())
                {
                    await Task.Delay(2000);
                    continue;
                }

                while (Connected && isServerStatusRun)
                {
                    try
                    {
                        // Init is resent on each pass until it is acknowledged; InitSocketLink
                        // itself refuses until the client is logged in and started.
                        if (!isInitSocket)
                        {
                            InitSocketLink();
                        }
                        // Before login the loop polls every 100 ms and does not read from the
                        // stream.
                        if (!isLogined)
                        {
                            await Task.Delay(100);
                            continue;
                        }

                        var (header, content) = await ReadMessageAsync();
                        switch (header.MessageType)
                        {
                            case TELLEZAMessageType.Response:
                                PBResponse response = UnpackResponse(content, header.IsCompress);
                                HandleResponse(response);
                                break;
                            case TELLEZAMessageType.Notify:
                                receiveHeartbeats = DateTime.Now;
                                PBNotify notify = UnpackNotify(content, header.IsCompress);
                                HandleNotify(notify);
                                break;
                            case TELLEZAMessageType.Heartbeats:
                                receiveHeartbeats = DateTime.Now;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while State is Closed ends the listening task entirely instead
                        // of reconnecting.
                        if (State == ConnectionState.Closed)
                        {
                            return;
                        }
                        // I/O and disposal errors, as caused by CloseClient or a remote close, are
                        // logged at info level and anything else as an error. Either way the inner
                        // loop exits and the outer loop reconnects.
                        State = ConnectionState.Broken;
                        if (ex is ObjectDisposedException || ex is IOException)
                        {
                            logger.Info(ClientName + "行情时I/O断开,MSG:" + ex.Message);
                        }
                        else
                        {
                            logger.Error(ClientName + "行情读取错误.", ex);
                        }
                        break;
                    }
                }

                isInitSocket = false;
                logger.Warn(ClientName + "行情服务已断开连接...");
                // Resetting the heartbeat time gives the next connection a fresh 5 s window before
                // the timer judges it silent.
                receiveHeartbeats = DateTime.Now;
                if (!isServerStatusRun)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Resends queued requests in order, 100 ms apart, on a pool thread; because this is an
        /// async void handler, its exceptions are caught and logged here.
        /// </summary>
        private async void HandleUnsendQueue(object sender, EventArgs e)
        {
            try
            {
                await Task.Run(() =>
                {
                    while (unsendQueue.TryDequeue(out PBRequest request))
                    {
                        // SendMessage packs each request again, so it is signed with the current
                        // SID.
                        SendMessage(request);
                        Thread.Sleep(100);
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Warn(string.Format("重新请求未回报行情异常{0}", ex));
            }
        }

        /// <summary>
        /// Hook for server pushes; the base class ignores them.
        /// </summary>
        protected virtual void HandleNotify(PBNotify response)
        {
        }

        protected virtual void HandleResponse(PBResponse response)
        {
            try
            {
                // Responses with no payload for these three query types are dropped before any
                // lookup. Their BeginSend callbacks then expire after 60 s, and SendAsync callers
                // time out after 10 s.
                if (response.Payload == null
                    && (response.RequestMsgType == RequestMsgType.HqBasicDataQueryBasicRequestMsgType
                        || response.RequestMsgType == RequestMsgType.HqRealTimeQueryHqTradeDataHkrequestMsgType
                        || response.RequestMsgType == RequestMsgType.HqHistoryQueryKlineRequestMsgType))
                {
                    return;
                }

                // Order of lookup: a BeginSend callback wins, then init and L2-switch replies by
                // type, then a waiting SendAsync. The callback runs on the pool, and its entry is
                // removed once it finishes, whether it succeeded or threw.
                if (callbackFuncs.TryGetValue(response.RequestId, out ResponseCallbacker caller))
                {
                    Task.Run(() => caller.Func(response))
                        .ContinueWith(t => callbackFuncs.TryRemove(response.RequestId, out _));
                }
                else if (response.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                {
                    // Code 0 marks the link ready and raises Reconnect to flush queued requests.
                    // Any other code closes the socket, so the read loop fails and reconnects.
                    if (response.ResponseCode == 0)
                    {
                        isInitSocket = true;
                        Reconnect.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        CloseClient();
                    }
                }
                else if (response.RequestMsgType == RequestMsgType.Lv2SwitchRequestMsgType)
                {
                    if (response.Payload.Unpack<Lv2SwitchResponse>().Success.Equals("1"))
                    {
                        logger.Info("切换L2权限成功");
                    }
                    else
                    {
                        logger.Info("切换L2权限失败");
                    }
                }
                else if (ctsCallback.TryGetValue(response.RequestId, out TaskCompletionSource<PBResponse> cts))
                {
                    // Completes the task SendAsync awaits; exceptions in this method are logged,
                    // not rethrown, so the read loop keeps running.
                    cts.SetResult(response);
                }
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("行情拉回报处理异常{0}", ex));
            }
        }

        /// <summary>
        /// Each call closes the previous TcpClient and builds a new one, because a closed TcpClient
        /// cannot connect again.
        /// </summary>
        private bool TryConnection()
        {
            void _stopCurrentConnection()
            {
                client.Close();
                State = ConnectionState.Closed;
                client = new TcpClient();
            }

            try
            {
                _stopCurrentConnection();
                logger.Info(ClientName + "尝试连接服务器");
                IPEndPoint endPoint = RefrashConnectNodeList();
                if (endPoint == null)
                {
                    State = ConnectionState.Connecting;
                    return false;
                }
                // Up to Retries attempts; a Connect that throws ends the round through the catch.
                // Example: with ConnMaxRetries 2, the third failed round in a row makes
                // ++connRetries 3, which is greater than 2, so the method throws and the catch
                // logs it.
                for (int i = 0; i < Retries; i++)
                {
                    if (!client.Connected)
                    {
                        client.Connect(endPoint);
                    }
                    if (Connected)
                    {
                        logger.Info(string.Format("{0}{1}{2}{3}{4}{5}", ClientName, "股票行情接入点连接成功 ", "IP:", endPoint.Address, "端口:", endPoint.Port));
                        connRetries = 0u;
                        State = ConnectionState.Open;
                        return true;
                    }
                    State = ConnectionState.Connecting;
                }
                if (ConnMaxRetries != 0u && ++connRetries > ConnMaxRetries)
                {
                    throw new InvalidOperationException(ClientName + "无法连接到行情服务器.");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ClientName + "在连接服务器时出现问题", ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Fire-and-forget send; the optional callback runs when a response carrying the rewritten
        /// RequestId arrives.
        /// </summary>
        public virtual void BeginSend(PBRequest request, Action<PBResponse> callback = null)
        {
            if (!isStart)
            {
                Start();
            }
            try
            {
                ResponseCallbacker callbacker = new ResponseCallbacker(callback);
                // Keeps RequestId up to two characters past its first dot, then appends the
                // message type number and the request's hash code. Example: "17.12345" with type 5
                // becomes "17.12" + "5—" + hash. The response must carry this id for the callback
                // to be found.
                request.RequestId = request.RequestId.Substring(0, request.RequestId.IndexOf(".") + 3) + string.Format("{0}—{1}", (int)request.RequestMsgType, request.GetHashCode());
                if (callback != null)
                {
                    callbackFuncs.TryAdd(request.RequestId, callbacker);
                }
                // Before init succeeds, the request waits in unsendQueue for the Reconnect flush.
                if (isInitSocket)
                {
                    SendMessage(request);
                }
                else
                {
                    unsendQueue.Enqueue(request);
                }
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains(NotConnectedSocketMessage))
            {
                unsendQueue.Enqueue(request);
            }
            catch (Exception ex)
            {
                logger.Error(ClientName + "异步发送时遇到错误", ex);
            }
        }

        /// <summary>
        /// Unlike BeginSend, this uses RequestId unchanged, so the response id must match the
        /// caller's id.
        /// </summary>
        public virtual async Task<PBResponse> SendAsync(PBRequest request)
        {
            if (!isStart)
            {
                Start();
            }
            TaskCompletionSource<PBResponse> cts = new TaskCompletionSource<PBResponse>();
            try
            {
                ctsCallback.TryAdd(request.RequestId, cts);
                if (isInitSocket)
                {
                    await SendMessageAsync(request);
                }
                else
                {
                    unsendQueue.Enqueue(request);
                }
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains(NotConnectedSocketMessage))
            {
                unsendQueue.Enqueue(request);
            }
            catch (Exception ex)
            {
                logger.Error(ClientName + "异步发送时遇到错误", ex);
                cts.SetException(ex);
            }

            // Waits at most 10 s; on timeout the task fails with TimeoutException. The final await
            // rethrows that, or a send error set above, to the caller.
            Task completed = await Task.WhenAny(cts.Task, Task.Delay(10000));
            if (completed == cts.Task)
            {
                ctsCallback.TryRemove(request.RequestId, out _);
            }
            else
            {
                cts.TrySetException(new TimeoutException(ClientName + "等待TCP返回超时,RequestId:" + request.RequestId));
            }
            return await cts.Task;
        }

        /// <summary>
        /// Stops the timer and the loops. Closing the stream makes a pending read fail, and the
        /// loop then sees isServerStatusRun false and exits.
        /// </summary>
        public virtual void Stop()
        {
            logger.Debug(ClientName + "正在关闭.");
            heartbeatTimer?.Change(Timeout.Infinite, Timeout.Infinite);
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

        /// <summary>
        /// Releases only the timer; Stop is what closes the socket.
        /// </summary>
        public void Dispose()
        {
            heartbeatTimer?.Dispose();
        }

        /// <summary>
        /// The lock serialises the three callers: the read loop, the timer and the re-login event.
        /// Returns true once the request is sent or queued; isInitSocket is set later, when
        /// HandleResponse sees the reply.
        /// </summary>
        private bool InitSocketLink()
        {
            lock (InitSocketLinkObj)
            {
                if (!isLogined)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(HsLogin.Instance.SID) || !isStart)
                {
                    return false;
                }
                // Asks for deflate compression; incoming frames are decompressed only when their
                // header flag is set.
                SocketInitRequest initRequest = new SocketInitRequest()
                {
                    SellClient = option.SellClient,
                    SellChannel = option.SellChannel,
                    AppType = option.AppType,
                    RequireCompress = "YES",
                    AcceptAlgorithm = "deflate"
                };
                PBRequest request = new PBRequest()
                {
                    RequestMsgType = RequestMsgType.SocketInitRequestMsgType,
                    RequestId = InitSocketId,
                    RequestTime = DateTime.Now.Ticks,
                    Payload = Any.Pack(initRequest),
                    Sid = HsLogin.Instance.SID
                };
                try
                {
                    SendMessage(request);
                }
                catch (InvalidOperationException ex) when (ex.Message.Contains(NotConnectedSocketMessage))
                {
                    unsendQueue.Enqueue(request);
                }
                catch (Exception ex)
                {
                    logger.Error("初始化行情时失败", ex);
                    return false;
                }
                return true;
            }
        }

        private void StartHeartbeats()
        {
            if (heartbeatTimer == null)
            {
                // The first tick only seeds receiveHeartbeats and sends a heartbeat, so the 5 s
                // check starts from a known time.
                heartbeatTimer = new Timer(state =>
                {
                    if (isFirstHeartbeat)
                    {
                        receiveHeartbeats = DateTime.Now;
                        isFirstHeartbeat = false;
                        SendHeartBeat();
                        return;
                    }
                    // No heartbeat or notify for over 5 s: closing the socket fails the pending
                    // read, and ListeningAsync reconnects. Example: with ticks every 2 s, a server
                    // that goes silent is caught on the third or fourth tick.
                    if ((DateTime.Now - receiveHeartbeats).TotalSeconds > 5d)
                    {
                        isInitSocket = false;
                        CloseClient();
                        logger.Info("超过5s未收到心跳");
                        receiveHeartbeats = DateTime.Now;
                        return;
                    }
                    // Otherwise keeps the link alive, retries init when a session id exists but
                    // the link is not yet acknowledged, and purges stale callbacks.
                    SendHeartBeat();
                    RefrushSid();
                    if (!isInitSocket && !string.IsNullOrEmpty(HsLogin.Instance.SID))
                    {
                        logger.Info("重新初始化");
                        InitSocketLink();
                    }
                    RemoveExpiredCallbacks();
                }, null, 30000, 2000);
            }
        }

        /// <summary>
        /// A heartbeat is a bare header with Length 0 and no body. It is skipped when disconnected,
        /// and write errors are only logged.
        /// </summary>
        private void SendHeartBeat()
        {
            MessageHeader header = default(MessageHeader);
            header.IsCompress = false;
            header.Length = 0;
            header.MessageType = TELLEZAMessageType.Heartbeats;
            header.Protocol = TELLEZAProtoclType.Protobuf;
            byte[] data = header.Concat(new byte[0]);
            try
            {
                if (client.Connected)
                {
                    client.GetStream().Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                logger.Error("发送心跳失败", ex);
            }
        }

        /// <summary>
        /// Other code uses this to push the read loop into its reconnect path.
        /// </summary>
        private void CloseClient()
        {
            try
            {
                client.Close();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("关闭tcp异常{0}", ex));
            }
        }

        /// <summary>
        /// Only reads HsLogin.Instance.SID and discards the value; any effect comes from that
        /// property's getter.
        /// </summary>
        private void RefrushSid()
        {
            _ = HsLogin.Instance.SID;
        }

        /// <summary>
        /// Sid is set first so the signature covers it. Sign is cleared before signing because
        /// protobuf does not write an empty bytes field, so the signed bytes are the request
        /// without a signature. The signed request is serialized again and compressed, and Length
        /// is the compressed size.
        /// </summary>
        private byte[] Packet(PBRequest request)
        {
            request.Sid = HsLogin.Instance.SID;
            request.Sign = ByteString.Empty;
            request.Sign = ByteString.CopyFrom(HMACSHA1Util.Encrypt(request.ToByteArray(), option.Signkey));
            byte[] content = ZLibUtil.compressBytes(request.ToByteArray());
            MessageHeader header = new MessageHeader()
            {
                IsCompress = true,
                MessageType = TELLEZAMessageType.Requst,
                Protocol = TELLEZAProtoclType.Protobuf,
                Length = content.Length
            };
            return header.Concat(content);
        }

        /// <summary>
        /// Decompresses only when the frame header marks the body as compressed, then parses the
        /// protobuf.
        /// </summary>
        private PBResponse UnpackResponse(byte[] content, bool isCompress)
        {
            if (isCompress)
            {
                content = ZLibUtil.deCompressBytes(content);
            }
            return PBResponse.Parser.ParseFrom(content);
        }

        private PBNotify UnpackNotify(byte[] content, bool isCompress)
        {
            if (isCompress)
            {
                content = ZLibUtil.deCompressBytes(content);
            }
            return PBNotify.Parser.ParseFrom(content);
        }

        private void SendMessage(PBRequest request)
        {
            byte[] data = Packet(request);
            // When not connected, nothing is written and no error is raised.
            if (Connected)
            {
                client.GetStream().Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// No Connected check: on an unconnected client GetStream throws InvalidOperationException,
        /// which SendAsync matches to queue the request.
        /// </summary>
        private async Task SendMessageAsync(PBRequest request)
        {
            byte[] data = Packet(request);
            await client.GetStream().WriteAsync(data, 0, data.Length);
        }

        private async Task<(MessageHeader, byte[])> ReadMessageAsync()
        {
            // After Stop, returns an empty result without reading.
            if (!isServerStatusRun)
            {
                return (default(MessageHeader), null);
            }
            byte[] buffer = new byte[4];
            // The 4-byte header is read until all four bytes arrive; a zero result
            // means the remote side closed the stream.
            int headerRead = 0;
            while (headerRead < 4)
            {
                int n = await client.GetStream().ReadAsync(buffer, headerRead, 4 - headerRead);
                if (n == 0)
                {
                    throw new IOException(ClientName + "连接已被远端关闭");
                }
                headerRead += n;
            }
            MessageHeader header = MessageHeader.Parse(buffer);
            // The body is read in chunks of at most 81920 bytes until Length bytes arrive.
            // Example: Length 200000 reads up to 81920, 81920 and 38160 bytes, while Length 0
            // reads nothing and yields an empty body.
            byte[] chunk = new byte[Math.Min(header.Length, 81920)];
            using (MemoryStream content = new MemoryStream())
            {
                int offset = 0;
                while (offset < header.Length)
                {
                    int read = await client.GetStream().ReadAsync(chunk, 0, Math.Min(chunk.Length, header.Length - offset));
                    if (read == 0)
                    {
                        throw new IOException(ClientName + "连接已被远端关闭");
                    }
                    content.Write(chunk, 0, read);
                    offset += read;
                }
                return (header, content.ToArray());
            }
        }

        /// <summary>
        /// Drops callbacks older than 60 s by ResponseCallbacker.Compare. ConcurrentDictionary
        /// allows removal during enumeration, and TryRemove skips entries the response path already
        /// removed.
        /// </summary>
        private void RemoveExpiredCallbacks()
        {
            foreach (string key in callbackFuncs
                .Where(m => m.Value.Compare(DateTime.Now).TotalSeconds > 60d)
                .Select(m => m.Key))
            {
                if (callbackFuncs.TryRemove(key, out ResponseCallbacker callbacker))
                {
                    logger.Warn(string.Format("{0}已发送请求Request:{1},服务器未返回结果或解析出错.超时{2},已移除回调.", ClientName, key, callbacker.Compare(DateTime.Now)));
                }
            }
        }
    }
}
