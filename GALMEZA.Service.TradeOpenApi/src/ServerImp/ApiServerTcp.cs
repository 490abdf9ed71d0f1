/*
 * Runs a local TCP endpoint that takes one client at a time and exchanges frames made of a 4-byte
 * length followed by a body. A receive loop per connection reads whole frames into a receive
 * queue, and one background worker decodes each body as UTF-8, hands it to the message analyzer,
 * and queues any JSON reply. Replies and trade pushes from AppEvent share one send queue, which a
 * second worker drains in order, writing to whichever connection is newest. The constructor starts
 * both workers and the listener, so nothing else has to be called first.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.TradeOpenApi.Login;
using GALMEZA.Service.TradeOpenApi.Model;

namespace GALMEZA.Service.TradeOpenApi.ServerImp
{
    /// <summary>
    /// Send on ApiServerTcp only queues the text, so the returned task completes before anything is
    /// written to the socket.
    /// </summary>
    public interface IApiServerTcp
    {
        void StartReceiver();

        Task Send(string dataStr);
    }

    public class ApiServerTcp : IApiServerTcp
    {
        private TcpListener server;

        /// <summary>
        /// Keeps the accept loop running; it is set true when the listener starts, and nothing here
        /// sets it false.
        /// </summary>
        private bool isAccept = false;

        /// <summary>
        /// Keeps every receive loop running; it is set true together with isAccept.
        /// </summary>
        private bool isServerStatusRun = false;

        private readonly IAnalyzeMsg analyzeMsg;

        private readonly IApiLoginService apiLoginService;

        /// <summary>
        /// Only this connection receives writes from SendToClient; it is replaced on each accept.
        /// </summary>
        private TcpClient tcpClient;

        /// <summary>
        /// Holds complete frame bodies, without the length header, waiting for HandleRecevieBytes.
        /// </summary>
        private ConcurrentQueue<byte[]> recevieBytesQueue;

        /// <summary>
        /// Holds unframed bodies; SendToClient adds the length header when each one is dequeued.
        /// </summary>
        private ConcurrentQueue<byte[]> sendBytesQueue;
        /// <summary>
        /// The queues are built before the workers start, and the listener is built before
        /// StartReceiver, because the accept task calls server.Start on another thread.
        /// </summary>
        public ApiServerTcp(IAnalyzeMsg analyzeMsg, IApiLoginService apiLoginService)
        {
            this.analyzeMsg = analyzeMsg;
            this.apiLoginService = apiLoginService;
            this.recevieBytesQueue = new ConcurrentQueue<byte[]>();
            this.sendBytesQueue = new ConcurrentQueue<byte[]>();
            Task.Factory.StartNew(()=> this.HandleRecevieBytes(), TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(() => this.HandleSendBytes(), TaskCreationOptions.LongRunning);
            // Loopback means only processes on this machine can connect.
            this.server = new TcpListener(IPAddress.Loopback, 8080);
            AppEvent.HsTradeDataEvent += AppEvent_HsTradeDataEvent;
            this.StartReceiver();
        }

        void AppEvent_HsTradeDataEvent(byte[] hsTradeBytes)
        {
            // Pushes are dropped unless the login service reports a login, and so are bodies of
            // two bytes or fewer.
            if (this.apiLoginService.isLogined && hsTradeBytes.Length > 2)
            {
                this.sendBytesQueue.Enqueue(hsTradeBytes);
            }
        }

        /// <summary>
        /// A single consumer, so frames are written one after another in queue order and never
        /// interleave on the stream; when the queue is empty it polls every 30 ms.
        /// </summary>
        private async void HandleSendBytes()
        {
            while (true)
            {
                try
                {
                    if (this.sendBytesQueue.TryDequeue(out byte[] bytes))
                    {
                        await this.SendToClient(bytes);
                    }
                    else
                    {
                        await Task.Delay(30);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop keeps running.
                    Logger.Singleton.Error(string.Format("解析发送包队列异常:{0}" , ex));
                }
               
            }
        }

        /// <summary>
        /// Requests are handled one at a time in arrival order; a null result from the analyzer
        /// means no reply is sent.
        /// </summary>
        private async void HandleRecevieBytes()
        {
            while (true)
            {
                try
                {
                    if (this.recevieBytesQueue.TryDequeue(out byte[] packBytes))
                    {

                        string body = Encoding.UTF8.GetString(packBytes, 0, packBytes.Length);
                        object responseObj = this.analyzeMsg.AnalyzeReqMsg(body , null);
                        if (responseObj != null)
                        {
                            // The reply goes to whichever client is current when the send worker
                            // dequeues it, which may be a newer connection than the one that
                            // asked.
                            this.SendReqMsg(responseObj);
                        }
                    }
                    else
                    {
                        await Task.Delay(20);
                    }
                }
                catch(Exception ex)
                {
                    Logger.Singleton.Error(string.Format("解析接收包队列异常:{0}", ex));
                }
               
            }
        }

        public void StartReceiver()
        {
            // Runs on a long-running task because the accept loop blocks.
            Task.Factory.StartNew(() => this.StartReceiverTcpClient(), TaskCreationOptions.LongRunning);
        }


        private void StartReceiverTcpClient()
        {
            this.server.Start();
            this.isAccept = true;
            this.isServerStatusRun = true;
            this.ClientConnected(this.server);
        }

        /// <summary>
        /// Blocks on each accept through Result; any exception ends the accept loop and is not
        /// logged.
        /// </summary>
        private void ClientConnected(TcpListener server)
        {
            try
            {
                while (this.isAccept)
                {
                    Console.WriteLine("开始接收");
                    var result = server.AcceptTcpClientAsync();

                    TcpClient client = result.Result;
                    // One caller at a time: replies and pushes go to the newest connection, so the
                    // earlier one is closed rather than left open without replies.
                    this.StopClient(this.tcpClient);
                    this.tcpClient = client;
                    // A 2000 ms send timeout bounds writes; NoDelay turns off Nagle batching so
                    // small frames leave at once.
                    this.tcpClient.SendTimeout = 2000;
                    IPEndPoint remoteEndpoint = (IPEndPoint)tcpClient.Client.RemoteEndPoint;
                    this.tcpClient.NoDelay = true;
                    
                    Console.WriteLine("收到连接ip: " + remoteEndpoint.Address.ToString());
                    Logger.Singleton.Info("收到连接ip:"+ remoteEndpoint.Address.ToString());
                    
                    // Each connection gets its own receive loop; a closed earlier client's loop
                    // ends when its next read throws.
                    Task.Run(() => {
                        this.ReceiveMsg(client);
                    });

                }
            }
            catch
            {

            }
        }
        public async void ReceiveMsg(TcpClient client)
        {
            try
            {
                
                while (this.isServerStatusRun)
                {
                    try
                    {
                        if (client == null)
                        {
                            return;
                        }

                        if (!client.Connected)
                        {
                            return;
                        }
                        byte[] headBytes = new byte[4];

                        // ReadAsync may return fewer bytes than asked for, so the loop keeps
                        // reading until it has 4. For example, 3 bytes and then 1 gives headRead
                        // 4, while a 0 in the middle sets headRead to 0 and the peer is treated as
                        // closed.
                        int headRead = await client.GetStream().ReadAsync(headBytes, 0, 4);
                        while (headRead > 0 && headRead < 4)
                        {
                            int more = await client.GetStream().ReadAsync(headBytes, headRead, 4 - headRead);
                            headRead = more == 0 ? 0 : headRead + more;
                        }
                        if (headRead == 0)
                        {
                            this.StopClient(client);
                            return;
                        }
                        try
                        {
                            // BitConverter uses machine byte order; on little-endian hardware the
                            // header 10 00 00 00 gives 16. A length of zero or less skips the
                            // body, and the next header is read.
                            int bodyLength = BitConverter.ToInt32(headBytes, 0);
                            if (bodyLength > 0)
                            {
                                int total = 0;
                                byte[] recieveBytes;
                                using (MemoryStream bodyStream = new MemoryStream())
                                {
                                    // With a 20000-byte body, the reads take at most 8192, then
                                    // 8192, then 3616 bytes. Each read is capped at what remains,
                                    // so no bytes of the next frame are consumed.
                                    byte[] chunk = new byte[Math.Min(bodyLength, 8192)];
                                    while (total < bodyLength)
                                    {
                                        int recv = await client.GetStream().ReadAsync(chunk, 0, Math.Min(chunk.Length, bodyLength - total));
                                        // If the peer closes partway through a body, the partial
                                        // body is dropped and the connection is closed.
                                        if (recv == 0)
                                        {
                                            this.StopClient(client);
                                            return;
                                        }
                                        bodyStream.Write(chunk, 0, recv);
                                        total += recv;
                                    }
                                    recieveBytes = bodyStream.ToArray();
                                }
                                Logger.Singleton.Info("收包时间"+DateTime.Now.ToString("HH:mm:ss:fff"));
                                // Only complete bodies are queued, so the worker never sees a
                                // partial frame.
                                this.recevieBytesQueue.Enqueue(recieveBytes);
                                
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Singleton.Error("解析交易数据异常：" + ex.Message);

                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on the stream closes this client and ends its loop; the accept
                        // loop carries on.
                        this.StopClient(client);
                        Logger.Singleton.Error("分户交易服务器接收异常", ex);
                        return;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("服务端异常，关闭服务" + ex.Message);
                this.StopClient(client);
            }
        }
        /// <summary>
        /// 发送请求响应
        /// </summary>
        /// <param name="responseObj"></param>
        private async void SendReqMsg(object responseObj)
        {
            try
            {
                // Formatting.None gives compact JSON with no line breaks.
                string resStr = JsonConvert.SerializeObject(responseObj , Formatting.None);
                resStr = resStr.ToString();
                // Send only queues the text, so failures while writing are logged by SendToClient,
                // not here.
                await this.Send(resStr);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Warn("发送请求响应异常" + ex.Message);
            }

        }

        /// <summary>
        /// A null client is ignored, and errors raised while closing are logged, not thrown.
        /// </summary>
        private void StopClient(TcpClient client)
        {
            try
            {
                if (client != null)
                {
                    client.Close();
                    client.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("关闭tcp异常{0}" , ex));
            }
        }

        public async Task Send(string bodystring)
        { 
            // The body is encoded as UTF-8, matching how HandleRecevieBytes decodes incoming
            // bodies.
            byte[] body = Encoding.UTF8.GetBytes(bodystring);
            this.sendBytesQueue.Enqueue(body);
        }

        public async Task SendToClient(byte[] bodyBytes)
        {
            try
            {
                // The frame uses the same layout the receive side reads, so a 5-byte body becomes
                // a 9-byte frame.
                byte[] bodyLengthBytes = BitConverter.GetBytes(bodyBytes.Length);
                byte[] totalBytes = new byte[bodyBytes.Length + 4];
                Array.Copy(bodyLengthBytes, 0, totalBytes, 0, 4);
                Array.Copy(bodyBytes, 0, totalBytes, 4, bodyBytes.Length);
                                
                // When there is no connected client, the dequeued frame is not written and is not
                // queued again.
                if (this.tcpClient != null && totalBytes != null && this.tcpClient.Connected)
                {
                    await this.tcpClient.GetStream().WriteAsync(totalBytes, 0, totalBytes.Length);
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("发送消息给客户端异常:{0}",ex));
            }          
        }        
    }
}
