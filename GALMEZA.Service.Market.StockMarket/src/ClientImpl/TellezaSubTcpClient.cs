/*
 * Keeps one TCP connection to a market push server. It frames protobuf requests behind a 4-byte
 * header and reads framed replies on a long-running listener, which queues them for a separate
 * parsing loop. The constructor hooks node-refresh and login events and starts the heartbeat timer
 * and the parsing loop, while Start launches the listener that connects, sends the socket-init
 * request once logged in, and reads. Responses are routed by RequestId to BeginSend callbacks or
 * SendAsync completion sources. A successful init response sets isInitSocket and raises Reconnect,
 * which drains the queue of requests held back earlier. The heartbeat timer closes the socket when
 * nothing arrives in time, and the listener then reconnects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Market.StockMarket.PushMarketDelay;
using GALMEZA.Service.MidelModel;
using TimeSpan = System.TimeSpan;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    /// <summary>
    /// TCP通讯客户端核心类，实现了ITellezaClient接口
    /// </summary>
    public abstract class TellezaSubTcpClient : ProtoBufDefinition, ITellezaClient
    {
        /// <summary>
        /// Supplies SellClient, SellChannel and AppType for the socket-init request.
        /// </summary>
        protected readonly TellezaTcpOption option;

        protected readonly Logger logger;


        public ConnectionState State
        {
            get { return _state; }
            // The change event is raised only while isServerStatusRun is true, so state changes
            // after Stop are silent.
            private set
            {
                _state = value;
                if (isServerStatusRun)
                {
                    StateChange?.Invoke(this, _state);
                }
            }
        }


        /// <summary>
        /// 连接状态改变事件
        /// </summary>
        public event EventHandler<ConnectionState> StateChange;


        /// <summary>
        /// 网络连接出错最大重试次数
        /// </summary>
        public uint ConnMaxRetries { get; set; }

        /// <summary>
        /// 数据发送最大重试次数
        /// </summary>
        public uint Retries { get; set; } = 3;
        /// <summary>
        /// 是否已经连接着
        /// </summary>
        public bool Connected => client?.Connected ?? false;


        private ConnectionState _state = ConnectionState.Connecting;

        /// <summary>
        /// Created once per instance and used as the RequestId of every socket-init request.
        /// Because of this, the init response matches no callback or completion source and reaches
        /// the init branch of HandleResponse.
        /// </summary>
        protected virtual string InitSocketId { get; } = Guid.NewGuid().ToString();

        private Timer heartbeatTimer;
        private bool isStart = false;
        private uint connRetries = 0;

        private bool isInitSocket = false;
        private IPEndPoint iPEndPoint;
        /// <summary>
        /// Time of the last heartbeat or notify frame. The heartbeat timer compares it with now to
        /// judge whether the link is alive.
        /// </summary>
        private DateTime receiveHeartbeats;
        /// <summary> 
        /// 构造函数
        /// </summary>
        public TellezaSubTcpClient(TellezaTcpOption option, Logger logger)
        {
            this.logger = logger;
            this.option = option;
            MarketConfigServer.Instance.RefrashConnectNodeEvent += RefrashConnectNodeEvent;
            // A login event triggers a fresh socket-init. The heartbeat timer and the parsing loop
            // start here, before Start, but no network connection is made until Start runs the
            // listener.
            HsLogin.Instance.LoginEvent += OnReLogin;
            Reconnect += HandleUnsendQueue;
            StartHeartbeats();
            Task.Factory.StartNew(HandleDateBytesQueue, TaskCreationOptions.LongRunning);
        }
        //消息解析独立线程处理
        private async void HandleDateBytesQueue()
        {
            // Runs for the life of the process and polls every 10 ms when the queue is empty.
            // Parsing happens here, so a slow HandleNotify delays later frames but not socket
            // reads.
            while (true)
            {
                if (dataBytesQueue.TryDequeue(out var pushMarketDataByte))
                {
                    HandlePushMarketDateBytes(pushMarketDataByte.messageHeader, pushMarketDataByte.dataBytes);
                    continue;
                }

                await Task.Delay(TimeSpan.FromMilliseconds(10));
            }
        }

        private void HandlePushMarketDateBytes(MessageHeader header, byte[] content)
        {
            try
            {
                // Message types other than the three listed are dropped. A parse failure is logged
                // and only that frame is lost.
                switch (header.MessageType)
                {
                    case TELLEZAMessageType.Response:
                        var response = UnpackResponse(content, header.IsCompress);
                        HandleResponse(response);
                        break;
                    case TELLEZAMessageType.Notify:
                        // Notify frames also count as proof the link is alive, so heavy push
                        // traffic keeps the connection open even without heartbeat replies.
                        receiveHeartbeats = DateTime.Now;
                        var notify = UnpackNotify(content, header.IsCompress);
                        HandleNotify(notify);
                        break;
                    case TELLEZAMessageType.Heartbeats:
                        receiveHeartbeats = DateTime.Now;
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(string.Format("解析数据异常{0}", e));
            }
        }
        /// <summary>
        /// 刷新节点地址
        /// </summary>
        private void RefrashConnectNodeEvent(object sender, EventArgs e)
        {
            // If no server has this code, nothing changes. Until this handler has set an endpoint
            // once, TryConnection returns false and the listener keeps waiting.
            var server = MarketConfigServer.Instance.minDelayServers.Where(a => a.serverCode.Equals("pro-pc-hq-push-socket"))?.FirstOrDefault();
            if (server != null && server.urls != null)
            {
                var newIPEndPoint = MarketConfig.GetIPEndPoint(server);
                if (iPEndPoint == null)
                {
                    iPEndPoint = newIPEndPoint;
                }
                else if (!iPEndPoint.Address.Equals(newIPEndPoint.Address) || iPEndPoint.Port != newIPEndPoint.Port)
                {
                    iPEndPoint = newIPEndPoint;
                    logger.Info(string.Format("行情节点ip变化,新的ip:{0},端口:{1}", iPEndPoint.Address, iPEndPoint.Port));
                    // Closing the socket makes the pending read throw, which ends the inner read
                    // loop; the next TryConnection then uses the new endpoint.
                    CloseClient();
                }
            }
        }
        /// <summary>
        /// 行情节点刷新，检查当前ip是否与新的一致，不一致更换节点
        /// </summary>
        protected abstract IPEndPoint RefrashConnectNodeList();

        /// <summary>
        /// 启动通讯器
        /// </summary>
        public virtual void Start()
        {
            // A concurrent Start call fails TryEnter and returns without starting a second
            // listener. A later call after the first has finished returns because isStart is set.
            if (Monitor.TryEnter(startLocker))
            {
                try
                {
                    // isStart is checked and set under the lock, so only the first successful call
                    // starts a listener.
                    if (isStart) return;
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
        /// Set only by the login event and cleared on response code 10007. The read loop idles in
        /// 100 ms steps while it is false.
        /// </summary>
        private bool isLogined = false;
        /// <summary>
        /// 账户登陆回调事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReLogin(object sender, StringEventArgs e)
        {
            isLogined = true;
            // Clearing the flag makes the listener and the heartbeat timer retry the init until
            // its response is handled. If the socket is not connected, SendMessage puts this
            // request on unsendQueue.
            isInitSocket = false;
            logger.Info("检测到账户重新登陆.行情重新连接");
            InitSocketLink();
        }

        /// <summary>
        /// 监听循环
        /// </summary>
        private async Task ListeningAsync()
        {
            while (isServerStatusRun)
            {
                // A failed attempt waits 2 s before the next one. The loop ends only after Stop
                // clears isServerStatusRun.
                if (!TryConnection())
                {
                    await Task.Delay(2000);
                }
                else
                {
                    //监听客户端连接请求
                    AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(
                       ClientMonitInfoType.monitMarketReConnectType, 3, "服务连接成功"));
                    while (Connected && isServerStatusRun)
                    {
                        try
                        {
                            // isInitSocket is set only when the parse loop handles a successful
                            // init response, so a pass that runs before then sends the init again.
                            if (!isInitSocket)
                            {
                                InitSocketLink();
                            }

                            if (!isLogined)
                            {
                                await Task.Delay(100);
                                continue;
                            }
                            // Reading and parsing are decoupled: this task only reads whole frames
                            // and queues them for HandleDateBytesQueue.
                            var (header, content) = await ReadMessageAsync();
                            var pushMarketDataByte = new PushMarketDataByte() { messageHeader = header, dataBytes = content };
                            dataBytesQueue.Enqueue(pushMarketDataByte);
                        }
                        catch (Exception e)
                        {
                            // When the state is Closed the whole listener ends. Otherwise the
                            // state becomes Broken and control breaks to the reconnect path below.
                            if (State == ConnectionState.Closed)
                            {
                                return;
                            }
                            else
                            {
                                State = ConnectionState.Broken;

                                // These are the exceptions expected when the socket is closed by
                                // the heartbeat timer, a node change or the peer, so they are
                                // logged as info rather than as errors.
                                if (e is ObjectDisposedException || e is IOException)
                                {
                                    logger.Info(ClientName + "行情时I/O断开,MSG:" + e.Message);
                                    break;
                                }

                                logger.Error(ClientName + "行情读取错误.", e);
                                break;
                            }
                        }
                    }
                    // The next connection must send the init again. Resetting receiveHeartbeats
                    // stops the timer from closing the new connection at once because of silence
                    // during the outage.
                    isInitSocket = false;
                    AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(
                        ClientMonitInfoType.monitMarketReConnectType, 4, "服务断开连接"));
                    logger.Warn(ClientName + "行情服务已断开连接...");
                    receiveHeartbeats = DateTime.Now;
                    if (!isServerStatusRun)
                        break;
                }
            }
        }

        //重新订阅
        private async void HandleUnsendQueue(object sender, EventArgs e)
        {
            try
            {

                await Task.Run(async () =>
                {
                    while (true)
                    {
                        if (!unsendQueue.TryDequeue(out var request))
                        {
                            break;
                        }
                        SendMessage(request);
                        await Task.Delay(100);
                    }
                });

            }
            catch (Exception ex)
            {
                logger.Warn(string.Format("重新请求未回报行情异常{0}", ex));
            }
        }

        /// <summary>
        /// Routing order: a non-zero code takes the error path. For three query types, a zero code
        /// with no payload raises payloadResponseNullEvent and stops there. Otherwise a registered
        /// BeginSend callback is used first, then a SendAsync completion source, and last the
        /// socket-init case.
        /// </summary>
        protected virtual void HandleResponse(PBResponse response)
        {
            try
            {
                logger.Info(string.Format("订阅响应requstid:{0},响应码{1},响应消息{2},{3}", response.RequestId, response.ResponseCode, response.ResponseMsg, response.RequestMsgType));
                if (response.ResponseCode == 0)
                {
                    if (response.Payload == null)  //有些没有payload会响应
                    {
                        if (response.RequestMsgType == RequestMsgType.HqBasicDataQueryBasicRequestMsgType || response.RequestMsgType == RequestMsgType.HqHistoryQueryKlineRequestMsgType || response.RequestMsgType == RequestMsgType.HqRealTimeQueryMinuteTimeRequestMsgType)
                        {
                            payloadResponseNullEvent(response, null);
                            return;
                        }
                    }
                    if (callbackFuncs.TryGetValue(response.RequestId, out var caller))
                    {
                        // The callback runs on the thread pool. Its entry is removed after it
                        // finishes, whether or not it throws, because ContinueWith runs in both
                        // cases.
                        Task.Run(() =>
                         {
                             caller.Func(response);
                         }).ContinueWith(t => callbackFuncs.TryRemove(response.RequestId, out _));
                    }
                    else
                    {

                        if (ctsCallback.TryGetValue(response.RequestId, out var cts))
                        {
                            // Only the result is set here; SendAsync removes the entry itself.
                            cts.SetResult(response);
                        }
                        else
                        {
                            if (response.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                            {
                                isInitSocket = true;
                                Reconnect(this, new EventArgs());
                            }
                        }
                    }
                }
                else
                {
                    if (response.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                    {
                        // A rejected init closes the socket, so the listener goes through a full
                        // reconnect.
                        CloseClient(); //关闭tcp连接
                    }
                    logger.Error(string.Format("拉取行情返回错误，错误码:{0},拉取类型{1},请求id:{2}", response.ResponseCode, response.RequestMsgType.ToString(), response.RequestId));
                    if (response.ResponseCode == 10007) //sid失效code等于10007
                    {
                        logger.Info("sid失效，重新登陆");
                        // Clearing isLogined pauses the read loop until the login event fires
                        // again after the login call.
                        isLogined = false;
                        HsLogin.Instance.Login();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("行情拉回报处理异常{0}", ex));
            }
        }

        /// <summary>
        /// Empty in this base class; subclasses override it. It runs on the parsing thread.
        /// </summary>
        protected virtual void HandleNotify(PBNotify response)
        {
        }

        /// <summary>
        /// 初始化行情连接
        /// </summary>
        private bool InitSocketLink()
        {
            // Sends nothing unless logged in, a SID exists and Start has run. It returns true both
            // when the request is sent and when it is queued.
            if (!isLogined)
            {
                return false;
            }
            if (string.IsNullOrEmpty(HsLogin.Instance.SID) || !isStart)
            {
                return false;
            }
            // Asks the server to compress its frames with deflate. Responses are then unpacked
            // according to each header's compress flag.
            var socketInit = new SocketInitRequest()
            {
                SellClient = option.SellClient,
                SellChannel = option.SellChannel,
                AppType = option.AppType,
                RequireCompress = "YES",
                AcceptAlgorithm = "deflate"
            };
            var request = new PBSubRequest()
            {
                RequestMsgType = RequestMsgType.SocketInitRequestMsgType,
                RequestId = InitSocketId,
                RequestTime = DateTime.Now.Ticks,
                Payload = Any.Pack(socketInit),
                Sid = HsLogin.Instance.SID
            };
            try
            {
                SendMessage(request);
            }
            catch (InvalidOperationException ioEx) when (ioEx.Message.Contains("不允许对非连接的套接字执行此操作"))
            {
                // The exception filter matches the socket error by its message text, so only that
                // specific failure is queued and any other exception is logged.
                unsendQueue.Enqueue(request);
            }
            catch (Exception ex)
            {
                logger.Error("初始化行情时失败", ex);
                return false;
            }
            return true;
        }

        private bool isFirstHeartbeat = true;
        /// <summary>
        /// Heartbeat period in seconds, either 2 or 8.
        /// </summary>
        int heartBeatSecond = 2;
        private void StartHeartbeats()
        {
            if (heartbeatTimer == null)
            {
                // The first tick comes 30 s after construction, then one every heartBeatSecond
                // seconds. From 9:30 to 9:35 the period becomes 8 s, otherwise it is 2 s, and each
                // switch schedules the next tick 1 s later.
                heartbeatTimer = new Timer((state) =>
                {
                    if (DateTime.Now.Hour == 9 && DateTime.Now.Minute > 29 && DateTime.Now.Minute < 36)
                    {
                        if (heartBeatSecond == 2)
                        {
                            heartBeatSecond = 8;
                            heartbeatTimer.Change(1000, heartBeatSecond * 1000);
                        }
                    }
                    else
                    {
                        if (heartBeatSecond == 8)
                        {
                            heartBeatSecond = 2;
                            heartbeatTimer.Change(1000, heartBeatSecond * 1000);
                        }
                    }

                    // The first tick only seeds receiveHeartbeats, so the 30 s startup delay is
                    // not counted as silence.
                    if (isFirstHeartbeat)
                    {
                        receiveHeartbeats = DateTime.Now;
                        isFirstHeartbeat = false;
                        SendHeartBeat();
                    }
                    else if ((DateTime.Now - receiveHeartbeats).TotalSeconds > (2 * heartBeatSecond + 1))
                    {
                        isInitSocket = false;
                        // Closing the client makes the listener's pending read throw, and the
                        // listener then reconnects. The timestamp reset stops the next tick from
                        // closing again at once.
                        CloseClient();
                        logger.Info("超过5s未收到心跳");
                        receiveHeartbeats = DateTime.Now;
                    }
                    else
                    {
                        SendHeartBeat();
                        RefrushSid();
                        // Retries the init on each healthy tick until its response has been
                        // handled.
                        if (!isInitSocket && !string.IsNullOrEmpty(HsLogin.Instance.SID))
                        {
                            logger.Info("重新初始化");
                            InitSocketLink();
                        }
                        // Pruning of stale callbacks happens only on ticks where the link is
                        // judged alive.
                        RemoveExpiredCallbacks();
                    }
                }, null, 1000 * 30, heartBeatSecond * 1000);
            }
        }

        private void SendHeartBeat()
        {
            if (client == null)
            {
                return;
            }
            // A heartbeat is a header with Length 0 and no body. It is written synchronously from
            // the timer thread.
            var heartBeat = new MessageHeader()
            {
                IsCompress = false,
                Length = 0,
                MessageType = TELLEZAMessageType.Heartbeats,
                Protocol = TELLEZAProtoclType.Protobuf
            };
            byte[] bytes = heartBeat.Concat(new byte[0]);
            try
            {
                if (client.Connected)
                {
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                logger.Error("发送心跳失败", ex);
            }
        }
        ///<summary>
        ///关闭tcp连接
        ///</summary>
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
        ///<summary>
        ///刷新sid时间
        ///</summary>
        private void RefrushSid()
        {
            var sid = HsLogin.Instance.SID;
        }

        /// <summary>
        /// 关闭客户端并停止心跳
        /// </summary>
        private void StopHeartbeats()
        {
            // Change(-1, -1) disables the timer without disposing it.
            heartbeatTimer?.Change(-1, -1);
        }

        private byte[] Packet(PBSubRequest request)
        {
            // The Sid is always overwritten with the current login SID, so requests queued before
            // a re-login go out with the new one.
            request.Sid = HsLogin.Instance.SID;

            // The init request is sent uncompressed. Every other request body is zlib-compressed
            // and flagged with IsCompress. In both cases Length is the body byte count.
            if (request.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
            {
                var socketInit = request.ToByteArray();
                var requestHeader = new MessageHeader()
                {
                    IsCompress = false,
                    MessageType = TELLEZAMessageType.Requst,
                    Protocol = TELLEZAProtoclType.Protobuf,
                    Length = socketInit.Length
                };

                return requestHeader.Concat(socketInit);
            }
            else
            {
                var content = ZLibUtil.compressBytes(request.ToByteArray());
                var requestHeader = new MessageHeader()
                {
                    IsCompress = true,
                    MessageType = TELLEZAMessageType.Requst,
                    Protocol = TELLEZAProtoclType.Protobuf,
                    Length = content.Length
                };

                return requestHeader.Concat(content);
            }
        }
        private PBResponse UnpackResponse(byte[] content, bool isCompress)
        {
            // Decompression depends on the frame's own header flag, not on what was requested in
            // the init.
            if (isCompress)
            {
                content = ZLibUtil.deCompressBytes(content);
            }
            var response = PBResponse.Parser.ParseFrom(content);
            return response;
        }
        private PBNotify UnpackNotify(byte[] content, bool isCompress)
        {
            if (isCompress)
            {
                content = ZLibUtil.deCompressBytes(content);
            }
            return PBNotify.Parser.ParseFrom(content);
        }

        ///<summary>
        /// 发送消息
        /// 警告：此方法会占用当前线程直到头部字节全部发送出去
        /// </summary>
        ///<param name="request">请求对象</param>
        private void SendMessage(PBSubRequest request)
        {
            // Writes synchronously and lets write exceptions reach the caller. When not connected,
            // the request is queued for the Reconnect drain instead.
            var bytes = this.Packet(request);
            if (client != null && Connected)
            {
                var stream = client.GetStream();
                stream.Write(bytes, 0, bytes.Length);
                logger.Info("发送行情消息:" + request.RequestId);
            }
            else
            {
                unsendQueue.Enqueue(request);
            }
        }

        ///<summary>
        ///接收数据包头
        ///此方法会持续等到头部字节消息被全部接收到才返回
        ///</summary>
        ///<returns>结果数据包-头部</returns>
        private (MessageHeader, byte[]) ReadMessage()
        {
            // A frame is a 4-byte header and then exactly Length body bytes. A negative length is
            // rejected, and a length of 0 gives an empty body, as with heartbeats.
            var header = new byte[4];
            var stream = this.client.GetStream();
            ReadExactly(stream, header, 4);
            var head = MessageHeader.Parse(header);
            if (head.Length < 0)
            {
                throw new InvalidDataException("行情数据包长度无效:" + head.Length);
            }

            var content = new byte[head.Length];
            ReadExactly(stream, content, head.Length);

            return (head, content);
        }

        private static void ReadExactly(Stream stream, byte[] buffer, int count)
        {
            var offset = 0;
            // Read may return fewer bytes than asked, hence the loop. A return of 0 means the peer
            // closed, and the IOException lets ListeningAsync treat it as an I/O disconnect.
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new IOException("连接已被远程主机关闭");
                }
                offset += read;
            }
        }

        private static async Task ReadExactlyAsync(Stream stream, byte[] buffer, int count)
        {
            var offset = 0;
            while (offset < count)
            {
                // The async twin of ReadExactly, used by the listener's ReadMessageAsync.
                var read = await stream.ReadAsync(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new IOException("连接已被远程主机关闭");
                }
                offset += read;
            }
        }

        #region asyncAwait

        /// <summary>
        /// 异步发送消息,原始的网络操作，可以直接像TCP一样处理流。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task SendMessageAsync(PBSubRequest request)
        {
            // Unlike SendMessage, there is no connected check and no queuing here. SendAsync calls
            // it only after isInitSocket is set and catches what it throws.
            var bytes = this.Packet(request);
            var stream = this.client.GetStream();
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// 异步读取消息,原始的网络操作，可以直接像TCP一样处理流。
        /// </summary>
        /// <returns></returns>
        private async Task<(MessageHeader, byte[])> ReadMessageAsync()
        {
            // After Stop this returns an empty header and a null body instead of touching the
            // socket.
            if (!isServerStatusRun)
                return (new MessageHeader(), null);
            var header = new byte[4];
            var stream = this.client.GetStream();
            await ReadExactlyAsync(stream, header, 4);
            var headBytes = MessageHeader.Parse(header);
            if (headBytes.Length < 0)
            {
                throw new InvalidDataException("行情数据包长度无效:" + headBytes.Length);
            }

            var content = new byte[headBytes.Length];
            await ReadExactlyAsync(stream, content, headBytes.Length);

            return (headBytes, content);
        }
        #endregion

        /// <summary>
        /// 移除超时未返回的回调
        /// </summary>
        private void RemoveExpiredCallbacks()
        {
            // Callbacks older than 60 s by their Compare time are removed. Enumerating a
            // ConcurrentDictionary does not throw when entries are removed during the loop.
            var expiredKeys = callbackFuncs.Where(m => m.Value.Compare(DateTime.Now).TotalSeconds > 60).Select(m => m.Key);
            foreach (var key in expiredKeys)
            {
                if (callbackFuncs.TryRemove(key, out var caller))
                {
                    logger.Warn(string.Format("{0}已发送请求Request:{1},服务器未返回结果或解析出错.超时{2},已移除回调.", ClientName, key, caller.Compare(DateTime.Now)));
                }
            }
        }

        public virtual void BeginSend(PBSubRequest request, Action<PBResponse> callback = null)
        {
            if (!isStart)
            {
                Start();
            }
            try
            {
                // The callback is keyed by the caller's own RequestId. With a duplicate id, TryAdd
                // keeps the first registration.
                var caller = new ResponseCallbacker(callback);
                if (callback != null)
                {
                    callbackFuncs.TryAdd(request.RequestId, caller);
                }
                // Requests are sent at once only after the init response has been handled. Before
                // that they wait on unsendQueue until Reconnect drains it.
                if (isInitSocket)
                {
                    SendMessage(request);
                }
                else
                {
                    unsendQueue.Enqueue(request);
                }

            }
            catch (InvalidOperationException ioEx) when (ioEx.Message.Contains("不允许对非连接的套接字执行此操作"))
            {
                unsendQueue.Enqueue(request);

            }
            catch (Exception ex)
            {
                logger.Error(ClientName + "异步发送时遇到错误", ex);

            }

        }
        /// <summary>
        ///  当请求方式：TCP
        ///      实时请求包，TCP请求方式，与推送请求包字段定义一致
        ///      子通道： 与HTTP存储接口一致，sub-async-cs-realdata
        ///   异步发送到服务端,等待回调
        /// </summary>
        /// <param name="request"></param>
        /// <returns>是否响应. 服务的响应数据将会异步返回。</returns>
        public virtual async Task<PBResponse> SendAsync(PBSubRequest request)
        {

            if (!isStart)
            {
                Start();
            }
            var cts = new TaskCompletionSource<PBResponse>();
            try
            {
                // The caller's RequestId is overwritten with "type-guid". That string is both
                // the key in ctsCallback and the id the server echoes back.
                request.RequestId = string.Format("{0}-{1}", request.RequestMsgType, Guid.NewGuid().ToString("N"));
                ctsCallback.TryAdd(request.RequestId, cts);
                if (isInitSocket)
                {
                    await SendMessageAsync(request);
                }
                else
                {
                    // A queued request keeps its completion source registered, so its response can
                    // still complete this call if it arrives within the timeout.
                    unsendQueue.Enqueue(request);
                }
            }
            catch (InvalidOperationException ioEx) when (ioEx.Message.Contains("不允许对非连接的套接字执行此操作"))
            {
                unsendQueue.Enqueue(request);
            }
            catch (Exception ex)
            {
                logger.Error(ClientName + "异步发送时遇到错误", ex);
                // Faulting the source makes WhenAny return at once, and the final await rethrows
                // this exception.
                cts.SetException(ex);


            }

            var timeOutTask = cts.Task;
            //加入超时任务
            if (ReferenceEquals(timeOutTask, await Task.WhenAny(cts.Task, Task.Delay(10000))))
            {
                ctsCallback.TryRemove(request.RequestId, out _);
            }
            else
            {
                ctsCallback.TryRemove(request.RequestId, out _);
                cts.TrySetException(new TimeoutException(ClientName + "等待TCP返回超时,RequestId:" + request.RequestId));
            }
            return await cts.Task;
        }
        /// <summary>
        /// 停止通讯器 
        /// </summary>
        public virtual void Stop()
        {
            logger.Debug(ClientName + "正在关闭.");
            heartbeatTimer?.Change(-1, -1);
            // Clearing this flag ends the listener loop and silences StateChange. The parsing loop
            // keeps running.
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
        /// Disposes only the heartbeat timer; the socket is not closed here.
        /// </summary>
        public void Dispose()
        {
            heartbeatTimer?.Dispose();
        }

        public event EventHandler Reconnect;
        public event EventHandler payloadResponseNullEvent;

        /// <summary>
        /// Replaced on every connection attempt, so members read this field each time rather than
        /// keeping a reference.
        /// </summary>
        protected TcpClient client = new TcpClient();

        private ConcurrentDictionary<string, ResponseCallbacker> callbackFuncs =
            new ConcurrentDictionary<string, ResponseCallbacker>();

        private ConcurrentDictionary<string, TaskCompletionSource<PBResponse>> ctsCallback =
            new ConcurrentDictionary<string, TaskCompletionSource<PBResponse>>();

        /// <summary>
        /// 发送失败的指令缓冲区
        /// </summary>
        protected ConcurrentQueue<PBSubRequest> unsendQueue = new ConcurrentQueue<PBSubRequest>();

        /// <summary>
        /// Filled by the listener and drained by HandleDateBytesQueue.
        /// </summary>
        private ConcurrentQueue<PushMarketDataByte> dataBytesQueue = new ConcurrentQueue<PushMarketDataByte>();

        private object startLocker = new object();

        /// <summary>
        /// Cleared only by Stop.
        /// </summary>
        protected bool isServerStatusRun = true;

        public virtual string ClientName
        {
            get
            {
                // The runtime type name, so each subclass gets its own log prefix.
                var type = GetType();
                return type.Name;
            }
        }

        private MapClientMonitInfo mapClientMonitInfo = MapClientMonitInfo.Instance;
        private IPushMarketDelayServer pushMarketDelayServer = PushMarketDelayServer.Instance;

        /// <summary>
        /// 尝试连接至服务器
        /// </summary>
        private bool TryConnection()
        {
            try
            {
                // The old client is closed and replaced before each attempt, which sets the state
                // to Closed. Without an endpoint the state becomes Connecting and the attempt
                // fails.
                StopCurrentConnection();
                logger.Info(ClientName + "尝试连接服务器");
                if(iPEndPoint == null)
                {
                    State = ConnectionState.Connecting;
                    return false;
                }
                // Up to Retries tries, 3 by default. If Connect throws, the catch returns false at
                // once, so later passes run only when Connect returns without the client being
                // connected.
                for (uint i = 0; i < Retries; i++)
                {
                    if (!client.Connected)
                    {
                        client.Connect(iPEndPoint);
                    }

                    if (Connected)
                    {
                        // Records the connected server address on the delay service.
                        pushMarketDelayServer.subClientServerIp = iPEndPoint.Address.ToString();
                        logger.Info(ClientName + "股票行情接入点连接成功 " + "IP:" + iPEndPoint.Address +
                                        "端口:" + iPEndPoint.Port);
                        connRetries = 0;
                        State = ConnectionState.Open;
                        return true;
                    }
                    State = ConnectionState.Connecting;
                }

                // A ConnMaxRetries of 0 means no limit. Past the limit this throws, the catch logs
                // the error and returns false, and the listener tries again after 2 s.
                if (ConnMaxRetries != 0 && ++connRetries > ConnMaxRetries)
                    throw new InvalidOperationException(ClientName + "无法连接到行情服务器.");
            }
            catch (Exception e)
            {
                logger.Error(ClientName + "在连接服务器时出现问题", e);
                return false;
            }
            return false;
        }
        private void StopCurrentConnection()
        {
            // A closed TcpClient is disposed and cannot connect again, so a new instance is
            // created. Setting Closed raises StateChange.
            client.Close();
            State = ConnectionState.Closed;
            client = new TcpClient();
        }
    }
}
