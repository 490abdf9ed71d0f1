/*
 * Abstract TCP market client that sends signed, compressed protobuf requests and reads
 * length-prefixed responses and notifies. The constructor starts a send-queue worker and a
 * heartbeat timer and hooks node-refresh and login events. Start launches a listen loop that waits
 * for an endpoint, connects, queues a socket-init request once logged in, then dispatches frames.
 * Until the init reply arrives, requests are parked in unsendQueue; that reply raises Reconnect,
 * which replays them. Replies are matched by RequestId to BeginSend callbacks or SendAsync
 * awaiters, and the timer closes the socket after five seconds without a heartbeat, forcing
 * reconnect and re-init.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.MidelModel;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public abstract class TellezaTcpClient : ProtoBufDefinition, ITellezaClient, IDisposable
    {
        protected readonly TellezaTcpOption option;
        protected readonly Logger logger;

        /// <summary>
        /// Starts as Connecting. Every change made through the State setter also raises
        /// StateChange, unless Stop has cleared isServerStatusRun.
        /// </summary>
        private ConnectionState _state = ConnectionState.Connecting;
        private System.Threading.Timer heartbeatTimer = null;

        /// <summary>
        /// Set once Start has launched the listen loop. BeginSend and SendAsync call Start
        /// themselves while it is false, so the first request also starts the connection.
        /// </summary>
        private bool isStart = false;
        /// <summary>
        /// Counts connection rounds that ended with every attempt returning but the socket still
        /// unconnected; it is reset to 0 on a successful connect.
        /// </summary>
        private uint connRetries;
        /// <summary>
        /// Number of Connect attempts made in one TryConnection round.
        /// </summary>
        public uint Retries { get; set; } = 3;
        /// <summary>
        /// Upper bound on connRetries. The default of 0 disables the limit.
        /// </summary>
        public uint ConnMaxRetries { get; set; }

        /// <summary>
        /// Becomes true only when the server answers the socket-init request with code 0. While it
        /// is false, requests are parked in unsendQueue instead of sent. It is cleared on
        /// disconnect, re-login and heartbeat timeout.
        /// </summary>
        private bool isInitSocket = false;
        /// <summary>
        /// Null until a node refresh supplies an address; the listen loop polls every 200 ms until
        /// it is set.
        /// </summary>
        private System.Net.IPEndPoint iPEndPoint;
        /// <summary>
        /// Set by the login event and cleared on response code 10007. While it is false, the listen
        /// loop does not read from the socket.
        /// </summary>
        private bool isLogined;
        private DateTime noResReLoginTime;
        /// <summary>
        /// Time the last heartbeat frame was received. It is also reset on disconnect and on
        /// timeout, so the five-second check starts fresh.
        /// </summary>
        private DateTime receiveHeartbeats;

        /// <summary>
        /// 默认的initSocket id 
        /// </summary>
        protected virtual string InitSocketId { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Closed and replaced by a new TcpClient at the start of every connection attempt.
        /// </summary>
        protected System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();

        /// <summary>
        /// Callbacks registered by BeginSend, keyed by RequestId. An entry is removed after its
        /// callback task finishes, or by ClearTimeOutCallback after 60 seconds.
        /// </summary>
        private ConcurrentDictionary<string, ResponseCallbacker> callbackFuncs = new ConcurrentDictionary<string, ResponseCallbacker>();
        /// <summary>
        /// Pending SendAsync awaiters keyed by RequestId. SendAsync removes its own entry whether
        /// the response arrives or its 10-second wait runs out.
        /// </summary>
        private ConcurrentDictionary<string, TaskCompletionSource<PBResponse>> ctsCallback = new ConcurrentDictionary<string, TaskCompletionSource<PBResponse>>();
        /// <summary>
        /// Requests held back until socket init completes. The Reconnect event drains this queue
        /// into the send queue.
        /// </summary>
        protected ConcurrentQueue<PBRequest> unsendQueue = new ConcurrentQueue<PBRequest>();

        /// <summary>
        /// Requests passed to SendMessage. Only the send worker dequeues and writes them to the
        /// socket.
        /// </summary>
        private ConcurrentQueue<PBRequest> waitsendQueue = new ConcurrentQueue<PBRequest>();


        private object startLocker = new object();
        /// <summary>
        /// Stop clears this flag, which ends the listen loop and stops StateChange from firing.
        /// </summary>
        protected bool isServerStatusRun = true;
        public ConnectionState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                if (isServerStatusRun)
                {
                    this.StateChange?.Invoke(this, _state);
                }
            }
        }
        /// <summary>
        /// Reports false when client is null.
        /// </summary>
        public bool Connected => client?.Connected ?? false;

        public event EventHandler<ConnectionState> StateChange;
        public event EventHandler Reconnect;

        /// <summary>
        /// Used as a prefix in log messages; it defaults to the runtime type name.
        /// </summary>
        public virtual string ClientName => GetType().Name;

        public TellezaTcpClient(TellezaTcpOption option, Logger logger)
        {
            this.logger = logger;
            this.option = option;
            // Starts the send worker before anything can enqueue. Its loop has no exit condition,
            // so it keeps running after Stop.
            Task.Factory.StartNew(HandelWaitsendQueuePBRequest, TaskCreationOptions.LongRunning);
            // Node refreshes set or change iPEndPoint, which the listen loop waits for.
            MarketConfigServer.Instance.RefrashConnectNodeEvent += RefrashConnectNodeEvent;
            //加入重新登陆后的行情重新连接事件
            HsLogin.Instance.LoginEvent += OnReLogin;
            //重新连接后。将未返回的行情请求重新发送
            this.Reconnect += HandleUnsendQueue;

            //行情心跳检测任务
            StartHeartbeats();
        }

        /// <summary>
        /// Shared instance used to build the connected and disconnected monitoring events raised by
        /// the listen loop.
        /// </summary>
        private MapClientMonitInfo mapClientMonitInfo = MapClientMonitInfo.Instance;

        /// <summary>
        /// 处理发送请求流，检测不到连接则将发送包重新加入队列
        /// </summary>
        /// <returns></returns>
        private async void HandelWaitsendQueuePBRequest()
        {
            // Polls the queue every 10 ms. A request that cannot be written because the client is
            // null or disconnected goes back to the tail of the queue, and the loop backs off 100
            // ms. Packet runs before the connection check, so Sid and Sign are recomputed on every
            // retry.
            while (true)
            {
                try
                {
                    if (waitsendQueue.TryDequeue(out var pBRequest))
                    {
                        if (client != null)
                        {
                            var sendData = Packet(pBRequest);
                            //检测当前连接状态
                            if (Connected)
                            {
                                // A synchronous write from this single worker, so queued requests
                                // are written one at a time.
                                client.GetStream().Write(sendData, 0, sendData.Length);
                            }
                            else
                            {
                                waitsendQueue.Enqueue(pBRequest);
                                await Task.Delay(100);
                            }
                            // Paces the worker to roughly one request every 10 ms.
                            await Task.Delay(10);
                        }
                        else
                        {
                            waitsendQueue.Enqueue(pBRequest);
                            await Task.Delay(100);
                        }
                    }
                    else
                    {
                        await Task.Delay(10);
                    }
                }
                catch (Exception ex)
                {
                    // A failed write is logged and the dequeued request is not re-queued; the loop
                    // then carries on.
                    Logger.Singleton.Error($"处理队列waitsendQueue异常:", ex);
                }
            }
        }
        /// <summary>
        /// 重新选择节点
        /// </summary>
        private void RefrashConnectNodeEvent(object sender, EventArgs e)
        {
            // Picks the first server whose serverCode is "pro-pc-hq-socket". With no match, or a
            // match without urls, the endpoint stays as it was.
            var newIpPort = MarketConfigServer.Instance.minDelayServers.Where(a => { return a.serverCode.Equals("pro-pc-hq-socket"); })?.FirstOrDefault();
            if (newIpPort != null)
            {
                if (newIpPort.urls != null)
                {
                    var newIP = MarketConfig.GetIPEndPoint(newIpPort);
                    // The first address is only stored, and the listen loop picks it up. A later,
                    // different address closes the socket, which fails the pending read, so the
                    // next TryConnection uses the new endpoint.
                    if (this.iPEndPoint == null)
                    {
                        this.iPEndPoint = newIP;
                    }
                    else if (!this.iPEndPoint.Address.Equals(newIP.Address) || this.iPEndPoint.Port != newIP.Port)
                    {
                        this.iPEndPoint = newIP;
                        logger.Info($"行情节点ip变化,新的ip:{this.iPEndPoint.Address},端口:{this.iPEndPoint.Port}");
                        CloseClient();
                    }
                }
            }
        }
        public virtual void Start()
        {
            // TryEnter makes a concurrent caller return at once without waiting. Together with
            // isStart, this launches the listen loop at most once per instance.
            if (Monitor.TryEnter(startLocker))
            {
                try
                {
                    if (isStart)
                        return;
                    Task.Factory.StartNew(this.ListeningAsync, TaskCreationOptions.LongRunning);
                    isStart = true;
                }
                finally
                {
                    Monitor.Exit(startLocker);
                }
            }
        }
        /// <summary>
        /// 重新登陆后，重新初始化行情
        /// </summary>
        private void OnReLogin(object sender, StringEventArgs e)
        {
            // Marks the session logged in and forces a fresh socket-init. InitSocketLink returns
            // false without sending if Start has not run or the SID is empty.
            isLogined = true;
            isInitSocket = false;
            logger.Info($"检测到账户重新登陆.行情重新连接");
            this.InitSocketLink();
        }
        private async Task ListeningAsync()
        {
            while (isServerStatusRun)
            {
                // The loop does nothing until a node refresh has supplied an endpoint.
                if (this.iPEndPoint == null)
                {
                    await Task.Delay(200);
                    continue;
                }
                // Each failed connection round waits 2 seconds before the next one.
                if (!TryConnection())
                {
                    await Task.Delay(2000);
                    continue;
                }
                AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.monitMarketReConnectType, 1, "服务连接成功"));
                while (this.Connected && isServerStatusRun)
                {
                    try
                    {
                        // Before login, InitSocketLink returns without sending, so this check
                        // repeats every 100 ms. After login, one init is queued and the read below
                        // blocks. Another init is queued after each frame that arrives while init
                        // is still unconfirmed.
                        if (!isInitSocket)
                        {
                            this.InitSocketLink();
                        }
                        if (!isLogined)
                        {
                            await Task.Delay(100);
                            continue;
                        }
                        // Blocks until a whole frame has arrived. Frames are handled one after
                        // another, in arrival order, on this loop.
                        var (header, content) = await ReadMessageAsync();
                        switch (header.MessageType)
                        {
                            case TELLEZAMessageType.Response:
                                var response = UnpackResponse(content, header.IsCompress);
                                HandleResponse(response);
                                break;
                            case TELLEZAMessageType.Notify:
                                var notify = UnpackNotify(content, header.IsCompress);
                                HandleNotify(notify);
                                break;
                            // Heartbeat frames only refresh the timestamp that the heartbeat timer
                            // checks.
                            case TELLEZAMessageType.Heartbeats:
                                receiveHeartbeats = DateTime.Now;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If State is Closed, the listen loop ends entirely instead of
                        // reconnecting. Otherwise the connection is marked Broken, and the inner
                        // loop is left so the outer loop reconnects.
                        if (State == ConnectionState.Closed)
                            return;

                        State = ConnectionState.Broken;

                        // I/O and disposed-object errors are logged only as info, because closing
                        // the socket on a node change or heartbeat timeout ends the read this way.
                        if (ex is ObjectDisposedException || ex is System.IO.IOException)
                            this.logger.Info($"{ClientName}行情时I/O断开,MSG:{ex.Message}");
                        else
                            this.logger.Error($"{ClientName}行情读取错误.", ex);
                        break;
                    }
                }
                // Forces a new socket-init after the next connect.
                isInitSocket = false;

                AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.monitMarketReConnectType, 2, "服务断开连接"));
                logger.Warn($"{ClientName}行情服务已断开连接...");
                // Resets the heartbeat clock so the timer does not close the new connection
                // straight away.
                receiveHeartbeats = DateTime.Now;
                if (!isServerStatusRun)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 检测是否初始化行情
        /// </summary>
        private async void HandleUnsendQueue(object sender, EventArgs e)
        {
            // Handles the Reconnect event raised by a successful init response. It drains
            // unsendQueue into waitsendQueue on a pool thread, so parked requests go out only
            // after init. Exceptions are logged as warnings.
            try
            {
                await Task.Run(() =>
                {
                    while (true)
                    {
                        if (!unsendQueue.TryDequeue(out var pBRequest))
                        {
                            break;
                        }
                        else
                        {
                            SendMessage(pBRequest);
                            Task.Delay(100);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Warn($"重新请求未回报行情异常{ex}");
            }

        }
        /// <summary>
        /// Does nothing by default. Subclasses override it to consume the PBNotify messages the
        /// listen loop reads.
        /// </summary>
        protected virtual void HandleNotify(PBNotify response)
        {
        }
        /// <summary>
        /// Called from the listen loop for each response. With code 0, a BeginSend callback takes
        /// precedence, then a SendAsync awaiter. A reply matching neither but of init type marks
        /// init done and raises Reconnect. A non-zero code is logged; a failed init closes the
        /// socket, and code 10007 starts a new login.
        /// </summary>
        protected virtual void HandleResponse(PBResponse response)
        {
            try
            {
                if (response.ResponseCode == 0)
                {
                    // For the three query types listed, a null payload raises
                    // payloadResponseNullEvent with the response as sender and null args.
                    if (response.Payload == null && (response.RequestMsgType == RequestMsgType.HqBasicDataQueryBasicRequestMsgType || response.RequestMsgType == RequestMsgType.HqRealTimeQueryHqTradeDataHkrequestMsgType || response.RequestMsgType == RequestMsgType.HqRealTimeQueryTenLevelRequestMsgType))
                    {
                        this.payloadResponseNullEvent(response, null);
                        // This log line is suppressed until the heartbeat timer's first tick, 30
                        // seconds after construction.
                        if (!isFirstHeartbeat)
                        {
                            logger.Info($"查询不到行情:{response.RequestId}," + $"查询类型:{response.RequestMsgType.ToString()}");
                        }
                    }
                    if (callbackFuncs.TryGetValue(response.RequestId, out var caller))
                    {
                        // The callback runs on a pool thread. Its entry is removed only after it
                        // finishes, since ContinueWith also runs when the callback throws.
                        Task.Run(() =>
                        {
                            caller.Func(response);
                        }).ContinueWith(t => { return callbackFuncs.TryRemove(response.RequestId, out var a); });
                    }
                    else
                    {
                        if (ctsCallback.TryGetValue(response.RequestId, out var cts))
                        {
                            // Completes the awaiting SendAsync. The dictionary entry is removed by
                            // SendAsync, not here.
                            cts.SetResult(response);
                        }
                        else
                        {
                            // The init request uses InitSocketId, which is never registered in
                            // either dictionary, so its reply lands in this branch.
                            if (response.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                            {
                                this.isInitSocket = true;
                                // Reconnect is wired to HandleUnsendQueue in the constructor, so
                                // raising it replays the parked requests.
                                this.Reconnect(this, new EventArgs());
                            }
                        }
                    }

                }
                else
                {
                    // A rejected init closes the socket. This fails the pending read, so the
                    // listen loop reconnects and retries init.
                    if (response.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                    {
                        CloseClient();
                    }
                    logger.Error($"拉取行情返回错误，错误码:{response.ResponseCode},拉取类型{response.RequestMsgType.ToString()},请求id:{response.RequestId}");
                    //sid过期时 重新登陆
                    if (response.ResponseCode == 10007)
                    {
                        // Clearing isLogined pauses reading in the listen loop until the login
                        // event handler sets it again.
                        logger.Info("sid失效，重新登陆");
                        isLogined = false;
                        HsLogin.Instance.Login();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info($"行情拉回报处理异常{ex}");
            }

        }

        /// <summary>
        /// Always discards the current socket first, which sets State to Closed, then makes up to
        /// Retries synchronous connect attempts. Any exception, including a refused connect, is
        /// logged and turns into false, and the caller then waits 2 seconds. connRetries advances
        /// only when every attempt returns without throwing but leaves the socket unconnected. When
        /// ConnMaxRetries is non-zero and is exceeded, the throw is caught here as well.
        /// </summary>
        private bool TryConnection()
        {
            void _stopCurrentConnection()
            {
                client.Close();
                State = ConnectionState.Closed;
                client = new System.Net.Sockets.TcpClient();
            }

            try
            {
                // Every call therefore starts from a fresh TcpClient, even if the old one was
                // still connected.
                _stopCurrentConnection();

                logger.Info($"{ClientName}尝试连接服务器");
                if (this.iPEndPoint == null)
                {
                    State = ConnectionState.Connecting;
                    return false;
                }

                for (var i = 0; i < Retries; i++)
                {
                    if (!client.Connected)
                        client.Connect(this.iPEndPoint);
                    if (Connected)
                    {
                        logger.Info($"{ClientName}{"股票行情接入点连接成功 "}{"IP:"}{this.iPEndPoint.Address}{"端口:"}{this.iPEndPoint.Port}");
                        this.connRetries = 0;
                        State = ConnectionState.Open;
                        return true;
                    }
                    else State = ConnectionState.Connecting;
                }

                if (ConnMaxRetries != 0 && ++connRetries > ConnMaxRetries)
                {
                    throw new InvalidOperationException($"{ClientName}无法连接到行情服务器.");
                }
            }
            catch (Exception ex)
            {
                logger.Error($"{ClientName}在连接服务器时出现问题", ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// The caller supplies RequestId. A null callback is not registered, so its response only
        /// reaches a SendAsync awaiter with the same id, if there is one. TryAdd ignores a
        /// duplicate RequestId and keeps the first callback. Until init completes, the request is
        /// parked in unsendQueue.
        /// </summary>
        public virtual void BeginSend(PBRequest request, Action<PBResponse> callback = null)
        {
            if (!isStart)
                this.Start();
            try
            {
                var func = new ResponseCallbacker(callback);
                if (callback != null)
                {
                    callbackFuncs.TryAdd(request.RequestId, func);
                }
                if (isInitSocket)
                    this.SendMessage(request);
                else
                    unsendQueue.Enqueue(request);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("不允许对非连接的套接字执行此操作"))
            {
                // A request rejected because the socket is not connected is parked for replay
                // after the next init.
                this.unsendQueue.Enqueue(request);
            }
            catch (Exception ex)
            {
                logger.Error($"{ClientName}异步发送时遇到错误", ex);
            }
        }
        /// <summary>
        /// Overwrites RequestId with the message type, a hyphen and a 32-digit GUID, so any id the
        /// caller set is discarded. Once init has completed, it writes straight to the stream
        /// instead of going through waitsendQueue.
        /// </summary>
        public virtual async Task<PBResponse> SendAsync(PBRequest request)
        {
            if (!isStart)
                this.Start();
            var taskCompletionSource = new TaskCompletionSource<PBResponse>();
            try
            {
                request.RequestId = $"{request.RequestMsgType}-{Guid.NewGuid():N}";
                ctsCallback.TryAdd(request.RequestId, taskCompletionSource);
                if (isInitSocket)
                    await this.SendMessageAsync(request);
                else
                    this.unsendQueue.Enqueue(request);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("不允许对非连接的套接字执行此操作"))
            {
                this.unsendQueue.Enqueue(request);
            }
            catch (Exception ex)
            {
                logger.Error($"{ClientName}异步发送时遇到错误", ex);
                taskCompletionSource.SetException(ex);
            }
            //2020-08-06 【bug单9506】请求行情添加10秒超时
            var completedTask = await Task.WhenAny(taskCompletionSource.Task, Task.Delay(10000));
            // Waits up to 10 seconds. In either case the dictionary entry is removed. On timeout
            // the task faults with TimeoutException, and the final await rethrows that, or any
            // send error set above, to the caller.
            if (completedTask == taskCompletionSource.Task)
            {
                ctsCallback.TryRemove(request.RequestId, out _);
            }
            else
            {
                ctsCallback.TryRemove(request.RequestId, out _);
                taskCompletionSource.TrySetException(new TimeoutException($"{ClientName}等待TCP返回超时,RequestId:{request.RequestId}"));
            }
            return await taskCompletionSource.Task;
        }
        /// <summary>
        /// Disables the heartbeat timer and clears isServerStatusRun, so the listen loop and
        /// StateChange stop. It then closes the stream and the socket, which ends any pending read.
        /// isStart stays true, so a later Start does not relaunch the loop.
        /// </summary>
        public virtual void Stop()
        {
            this.logger.Debug($"{ClientName}正在关闭.");
            heartbeatTimer?.Change(-1, -1);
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
        /// Disposes only the heartbeat timer. The socket and the event subscriptions stay as they
        /// are; Stop is what closes the connection.
        /// </summary>
        public void Dispose()
        {
            heartbeatTimer?.Dispose();
        }
        /// <summary>
        /// Raised from HandleResponse with the response as sender and null args.
        /// </summary>
        public event EventHandler payloadResponseNullEvent;
        /// <summary>
        /// 初始化行情通道
        /// </summary>
        private object InitSocketLinkObj = new object();
        /// <summary>
        /// Builds the socket-init request and queues it; Packet later signs and compresses it like
        /// any other request. The lock keeps the listen loop, the login event and the heartbeat
        /// timer from running this at the same time. Returns false without sending when not logged
        /// in, when the SID is empty, or before Start. True means only that the request was queued;
        /// success is signalled later through isInitSocket.
        /// </summary>
        private bool InitSocketLink()
        {
            lock (InitSocketLinkObj)
            {
                if (!this.isLogined)
                {
                    return false;
                }
                var sid = HsLogin.Instance.SID;
                if (string.IsNullOrEmpty(sid))
                {
                    return false;
                }
                if (!isStart)
                    return false;
                // Asks the server to compress its replies. Each reply header's compress flag then
                // decides whether UnpackResponse inflates the body.
                var init = new SocketInitRequest()
                {
                    SellClient = option.SellClient,
                    SellChannel = option.SellChannel,
                    AppType = option.AppType,
                    RequireCompress = "YES",
                    AcceptAlgorithm = "deflate"
                };
                // Uses the fixed InitSocketId, so the reply is not matched to any callback and
                // reaches the init branch of HandleResponse.
                var initData = new PBRequest()
                {
                    RequestMsgType = RequestMsgType.SocketInitRequestMsgType,
                    RequestId = this.InitSocketId,
                    RequestTime = DateTime.Now.Ticks,
                    Payload = Any.Pack(init),
                    Sid = HsLogin.Instance.SID,
                };

                try
                {
                    this.SendMessage(initData);
                }
                catch (InvalidOperationException ex) when (ex.Message.Contains("不允许对非连接的套接字执行此操作"))
                {
                    this.unsendQueue.Enqueue(initData);
                }
                catch (Exception ex)
                {
                    this.logger.Error("初始化行情时失败", ex);
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// True until the timer's first tick. HandleResponse also reads it to suppress null-payload
        /// logging.
        /// </summary>
        private bool isFirstHeartbeat = true;
        /// <summary>
        /// The timer first fires after 30 seconds, then every 2 seconds. The first tick only primes
        /// receiveHeartbeats and sends a heartbeat. A later tick closes the socket and flags init
        /// for redo if more than 5 seconds have passed since the last heartbeat. Otherwise it sends
        /// a heartbeat, reads the SID, re-sends init if needed and prunes callbacks older than 60
        /// seconds. Example: last heartbeat at t=0, tick at t=6 s; 6 &gt; 5, so the socket is
        /// closed.
        /// </summary>
        private void StartHeartbeats()
        {
            if (heartbeatTimer == null)
            {
                heartbeatTimer = new System.Threading.Timer((state) =>
                {
                    if (isFirstHeartbeat)
                    {
                        receiveHeartbeats = DateTime.Now;
                        isFirstHeartbeat = false;
                        SendHeartBeat();
                        return;
                    }
                    var diffSeconds = (DateTime.Now - receiveHeartbeats).TotalSeconds;
                    if (diffSeconds > 5)
                    {
                        isInitSocket = false;
                        CloseClient();
                        logger.Info("超过5s未收到心跳");
                        // Resetting the clock means the next timeout close can happen only more
                        // than five seconds later, which gives the reconnect time to receive a
                        // heartbeat.
                        receiveHeartbeats = DateTime.Now;
                        return;
                    }
                    SendHeartBeat();
                    RefrushSid();
                    if (!isInitSocket)
                    {
                        if (!string.IsNullOrEmpty(HsLogin.Instance.SID))
                        {
                            this.logger.Info("重新初始化");
                            this.InitSocketLink();
                        }
                    }
                    ClearTimeOutCallback();
                }, null, 30000,/*最小2秒钟断网重连*/ 2000);
            }
        }
        /// <summary>
        /// A heartbeat is an uncompressed header with Length 0 and no body. It is written directly
        /// from the timer thread, outside waitsendQueue.
        /// </summary>
        private void SendHeartBeat()
        {
            var heartbeats = new MessageHeader() { IsCompress = false, Length = 0, MessageType = TELLEZAMessageType.Heartbeats, Protocol = TELLEZAProtoclType.Protobuf }.Concat(new byte[0]);
            try
            {
                if (client.Client == null)
                {
                    return;
                }
                if (client.Connected)
                {
                    client.GetStream().Write(heartbeats, 0, heartbeats.Length);
                }
            }
            catch (Exception ex)
            {
                this.logger.Error("发送心跳失败", ex);
            }
        }
        /// <summary>
        /// Closes the socket without replacing it. The pending read then fails, the listen loop's
        /// catch marks the connection Broken, and TryConnection builds a new TcpClient. Errors
        /// during close are only logged.
        /// </summary>
        private void CloseClient()
        {
            try
            {
                client.Close();
            }
            catch (Exception ex)
            {
                logger.Error($"关闭tcp异常{ex}");
            }
        }
        /// <summary>
        /// 长时间心跳后，刷新sid
        /// </summary>
        private void RefrushSid()
        {
            // Reads the SID property and discards the value, so whatever its getter does runs on
            // every heartbeat tick.
            string _ = HsLogin.Instance.SID;
        }

        /// <summary>
        /// Change(-1, -1) disables the timer without disposing it.
        /// </summary>
        private void StopHeartbeats()
        {
            heartbeatTimer?.Change(-1, -1);
        }

        /// <summary>
        /// Refreshes Sid and clears Sign, so the signature from HMACSHA1Util covers the serialized
        /// request without a signature. The signed request is then serialized again, compressed
        /// with ZLibUtil and prefixed with a header carrying the compressed length. The passed
        /// request is modified, so a re-queued request is re-signed with the current SID.
        /// </summary>
        private byte[] Packet(PBRequest request)
        {
            request.Sid = HsLogin.Instance.SID;
            request.Sign = ByteString.Empty;
            request.Sign = ByteString.CopyFrom(HMACSHA1Util.Encrypt(request.ToByteArray(), option.Signkey));
            var data = ZLibUtil.compressBytes(request.ToByteArray());
            var header = new MessageHeader()
            {
                IsCompress = true,
                MessageType = TELLEZAMessageType.Requst,
                Protocol = TELLEZAProtoclType.Protobuf,
                Length = data.Length
            };
            return header.Concat(data);
        }

        /// <summary>
        /// Inflates the body only when the header's compress flag is set, then parses it as a
        /// PBResponse.
        /// </summary>
        private PBResponse UnpackResponse(byte[] content, bool isCompress)
        {
            if (isCompress)
                content = ZLibUtil.deCompressBytes(content);
            return PBResponse.Parser.ParseFrom(content);
        }
        /// <summary>
        /// Same steps as UnpackResponse, but parses a PBNotify.
        /// </summary>
        private PBNotify UnpackNotify(byte[] content, bool isCompress)
        {
            if (isCompress)
                content = ZLibUtil.deCompressBytes(content);
            return PBNotify.Parser.ParseFrom(content);
        }

        /// <summary>
        /// Only enqueues the request; the send worker does the actual write, so this method does
        /// not touch the socket.
        /// </summary>
        private void SendMessage(PBRequest request)
        {
            this.waitsendQueue.Enqueue(request);
        }
        /// <summary>
        /// Reads exactly a 4-byte header, then exactly header.Length body bytes. It loops because a
        /// stream Read may return fewer bytes than asked for. A read of 0 bytes means the peer
        /// closed the connection and raises EndOfStreamException.
        /// </summary>
        private (MessageHeader, byte[]) ReadMessage()
        {
            var buffer = new byte[4];
            int headerRead = 0;
            while (headerRead < buffer.Length)
            {
                var readLength = client.GetStream().Read(buffer, headerRead, buffer.Length - headerRead);
                if (readLength <= 0)
                    throw new System.IO.EndOfStreamException($"{ClientName}连接已被远端关闭");
                headerRead += readLength;
            }

            var header = MessageHeader.Parse(buffer);
            var content = new byte[header.Length];

            int received = 0;
            while (received < header.Length)
            {
                var readLength = client.GetStream().Read(content, received, header.Length - received);
                if (readLength <= 0)
                    throw new System.IO.EndOfStreamException($"{ClientName}连接已被远端关闭");
                received += readLength;
            }
            return (header, content);
        }
        /// <summary>
        /// Writes directly to the current stream, outside waitsendQueue. GetStream throws when the
        /// client is not connected.
        /// </summary>
        private async Task SendMessageAsync(PBRequest request)
        {
            var buffer = Packet(request);
            await client.GetStream().WriteAsync(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Async form of ReadMessage. After Stop it returns a default header with null content
        /// without reading. Example: a header with Length 1000 whose body arrives in reads of 600
        /// and 400 bytes fills content[0..599] and then content[600..999].
        /// </summary>
        private async Task<(MessageHeader, byte[])> ReadMessageAsync()
        {
            if (!isServerStatusRun)
                return (default(MessageHeader), null);
            var buffer = new byte[4];
            int headerRead = 0;
            while (headerRead < buffer.Length)
            {
                var headerReadLength = await client.GetStream().ReadAsync(buffer, headerRead, buffer.Length - headerRead);
                if (headerReadLength <= 0)
                    throw new System.IO.EndOfStreamException($"{ClientName}连接已被远端关闭");
                headerRead += headerReadLength;
            }

            var header = MessageHeader.Parse(buffer);
            var content = new byte[header.Length];

            int received = 0;
            while (received < header.Length)
            {
                // Keeps the offset from before the await; received then advances by the number of
                // bytes just read.
                var receivedtmp = received;
                var readLength = await client.GetStream().ReadAsync(content, received, header.Length - received);
                if (readLength <= 0)
                    throw new System.IO.EndOfStreamException($"{ClientName}连接已被远端关闭");
                received = receivedtmp + readLength;
            }

            return (header, content);
        }
        /// <summary>
        /// 移除回调池中请求超过60s仍未回调的回调
        /// </summary>
        private void ClearTimeOutCallback()
        {
            //移除回调池中请求超过60s仍未回调的回调
            var sidKeys = callbackFuncs.Where(m => m.Value.Compare(DateTime.Now).TotalSeconds > 60).Select(m => m.Key);
            // Entries whose Compare against now is over 60 seconds are removed. TryRemove returns
            // false for an entry already removed by HandleResponse's continuation, and then
            // nothing is logged.
            foreach (var requestId in sidKeys)
            {
                if (callbackFuncs.TryRemove(requestId, out var caller))
                    this.logger.Warn($"{ClientName}已发送请求Request:{requestId},服务器未返回结果或解析出错.超时{caller.Compare(DateTime.Now)},已移除回调.");
            }
        }
    }
}
