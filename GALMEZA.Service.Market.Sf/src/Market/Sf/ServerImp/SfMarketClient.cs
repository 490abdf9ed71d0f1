/*
 * Keeps a reconnecting TCP connection to the market server, sends JSON messages framed with a
 * 4-byte length header, and raises responseEvent with each received body. StartServer sets the
 * endpoint and starts a loop on the thread pool. The loop connects, sends the login request once a
 * login has been signalled, reads frames until the socket ends, then reconnects. The VTradeLogin
 * login event sets isLogined and the channel name, and LoginProOmsMiddle and later reconnects
 * reuse both. Login and data sends share one lock and the sendBytes field, so framing and writing
 * stay together; CloseVTrade clears the static run flag that ends the loop.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.Sf.ServerImp;
using GALMEZA.Service.VTrade;
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.Sf.ServerImp
{
    public class SfMarketClient : ISfMarketClient
    {

        /// <summary>
        /// The endpoint comes from app settings with fallbacks. StartServer parses the port with
        /// Convert.ToInt32, so a non-numeric setting throws there.
        /// </summary>
        private string ip = ConfigHelper.GetAppSetting("VTrade_SfMarket_IPAddress", "203.0.113.10");
        private string port = ConfigHelper.GetAppSetting("VTrade_SfMarket_Port", "63002");
        /// <summary>
        /// Channel sent inside the login token. When the login event fires it is replaced with the
        /// trimmed channel name from the login singleton.
        /// </summary>
        private string channelCodeStr = "hk_nz";
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        /// <summary>
        /// Static, so all instances share the endpoint set by the most recent StartServer call.
        /// </summary>
        static System.Net.IPEndPoint addressHouseTrade;
        /// <summary>
        /// Cleared on every connect attempt. SfMarketServerIo sets it true when a login reply
        /// arrives, and its timer resends the login while it is false.
        /// </summary>
        public bool isInited { get; set; }
        public ConnectionState State { get; set; }

        public event EventHandler<string> ConditionErrorMsg;
        public event EventHandler ConnectedEvent;

        private Timer refDeOrderTimer;

        /// <summary>
        /// Shared by the read loop and both send paths; it is replaced on every new connection.
        /// </summary>
        private System.Net.Sockets.NetworkStream stream;
        private DateTime lastStartTime;

        private TcpClient tcpTrade;
        public event EventHandler responseEvent;

        /// <summary>
        /// Gate for the login request: it stays false until the login event fires, and nothing in
        /// this class resets it.
        /// </summary>
        public bool isLogined { get; set; } = false;

        /// <summary>
        /// Serializes login and data sends so sendBytes cannot be overwritten between framing and
        /// writing.
        /// </summary>
        private object LoginProOmsMiddleLock = new object();
        public SfMarketClient()
        {
            vTradeLogin.LoginTradeEvent += InitTradeEvent;
        }

        //连接中台成功后的处理
        private async void InitTradeEvent(object sender, StringEventArgs e)
        {
            //校验简称和中台一致
            channelCodeStr = vTradeLogin.channelInfo.channelName.Trim().ToString();
            // Set before sending, because LoginProOmsMiddle returns without sending while
            // isLogined is false.
            isLogined = true;
            await LoginProOmsMiddle();
        }

        /// <summary>
        /// Builds the login request (requestType 1, fixed requestId "1") with the account, channel
        /// and current time, then frames it and writes it on the current stream under the send
        /// lock. It does nothing before the login event or while offline, and it logs failures
        /// instead of throwing. It contains no await, so it completes synchronously.
        /// </summary>
        public async Task LoginProOmsMiddle()
        {
            lock (LoginProOmsMiddleLock)
            {
                try
                {
                    if (!isLogined)
                    {
                        return;
                    }
                    var param = new
                    {
                        requestId = "1",
                        requestType = 1,
                        token = new
                        {
                            userName = vTradeLogin.Account,
                            password = "PASSWORD_PLACEHOLDER",
                            channel = channelCodeStr,
                            loginTime = DateTime.Now
                        },
                    };

                    // IsTradeOnline is true only between a successful connect and the next stop or
                    // read failure.
                    if (IsTradeOnline)
                    {
                        var data = JsonConvert.SerializeObject(param, Formatting.None);
                        // Fills sendBytes with the header and body; the write below sends
                        // sendBytes, not the return value.
                        GetBodyBytes(data);
                        if (tcpTrade != null && !string.IsNullOrEmpty(data) && data != "null")
                        {
                            if (stream != null)
                            {
                                Logger.Singleton.Info("Hs风控服务器的数据:登录请求");
                                stream.Write(sendBytes, 0, sendBytes.Length);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"登陆中台异常:{ex}");
                }
            }

        }

        /// <summary>
        /// Set true after Connect succeeds; cleared by StopTradeClient, by a read exception, and
        /// after the read loop returns.
        /// </summary>
        public bool IsTradeOnline { get; set; }

        private string LastError { get; set; }

        public string clientIp { get; set; }
        public string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// Static and shared by every instance. StartServer sets it and CloseVTrade clears it; both
        /// loops check it on each pass.
        /// </summary>
        static bool isServerStatusRun = true;
        /// <summary>
        /// ReadDataByTradeClient reallocates this buffer for each frame, sized to that frame's
        /// body.
        /// </summary>
        byte[] recieveBytes = new byte[2000024];
        byte[] headBytes = new byte[4];
        /// <summary>
        /// Parses the endpoint and returns at once, leaving the connect/read loop on a thread pool
        /// task. An invalid IP or port throws here, before the task starts.
        /// </summary>
        public void StartServer()
        {
            addressHouseTrade = new IPEndPoint(IPAddress.Parse(ip), Convert.ToInt32(port));
            isServerStatusRun = true;
            Task.Run(() =>
            {
                lastStartTime = DateTime.Now;
                StartHouseTradeClient();
            });
        }

        /// <summary>
        /// Each pass closes the previous socket, connects synchronously, resends the login if a
        /// login happened and a token exists, then reads until the connection ends. A failed
        /// connect waits 5 s before the next try, and a disconnect waits 500 ms. The loop runs
        /// until isServerStatusRun is false.
        /// </summary>
        private async void StartHouseTradeClient()
        {
            while (isServerStatusRun)
            {
                // Closes the old socket and clears IsTradeOnline before a new Connect replaces
                // tcpTrade.
                StopTradeClient(); //先结束之前的tcp连接
                isInited = false;
                try
                {
                    tcpTrade = new TcpClient();
                    tcpTrade.NoDelay = true;
                    Logger.Singleton.Info("开始连接HS风控服务器...");
                    // Blocks this thread until the connect succeeds or throws.
                    tcpTrade.Connect(addressHouseTrade);
                    stream = tcpTrade.GetStream();
                    IsTradeOnline = true;
                    if (isLogined)
                    {
                        if (!string.IsNullOrEmpty(vTradeLogin.token))
                        {
                            // Not awaited; it completes synchronously anyway because it contains
                            // no await.
                            LoginProOmsMiddle();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"股票HS风控服务器连接失败...", ex);
                    await Task.Delay(5000);
                    continue;
                }

                try
                {
                    // Returns when the peer closes, when a read error is caught inside, or when
                    // the run flag is cleared.
                    await ReadDataByTradeClient();
                    Logger.Singleton.Warn("中台服务器断开");
                    IsTradeOnline = false;
                    await Task.Delay(500);
                    if (!isServerStatusRun)
                    {
                        break;
                    }
                    isInited = false;
                    continue;
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"中台服务器消息失败...", ex);
                    // Read errors are caught inside ReadDataByTradeClient, so this sees failures
                    // around it, such as GetStream on a socket closed in between. It retries with
                    // no delay.
                    continue;
                }
            }
        }

        /// <summary>
        /// Reads frames of a 4-byte length header, in host byte order through BitConverter,
        /// followed by that many body bytes, and raises responseEvent with the body array as
        /// sender. It returns when a read yields 0 bytes. Any exception marks State Broken unless
        /// it is Closed, clears IsTradeOnline and ends the loop.
        /// </summary>
        private async Task ReadDataByTradeClient()
        {
            stream = tcpTrade.GetStream();

            while (isServerStatusRun)
            {
                try
                {
                    if (tcpTrade == null && !IsTradeOnline)
                    {
                        break;
                    }
                    if (!tcpTrade.Connected)
                    {
                        break;
                    }
                    headBytes = new byte[4];
                    int readHeadTotal = 0;
                    // ReadAsync may return fewer bytes than asked, so this loops until all 4
                    // header bytes have arrived.
                    while (readHeadTotal < 4)
                    {
                        int n = await stream.ReadAsync(headBytes, readHeadTotal, 4 - readHeadTotal);
                        if (n == 0)
                        {
                            Logger.Singleton.Warn("连接已关闭（读包头返回0）");
                            return;
                        }
                        readHeadTotal += n;

                    }

                    // On a little-endian host, header bytes 0A 00 00 00 give 10. A zero or
                    // negative length reads no body and moves on to the next header.
                    int bodyLength = BitConverter.ToInt32(headBytes, 0);
                    if (bodyLength > 0)
                    {
                        int totalRead = 0;
                        // For bodies up to 2000024 bytes the array is exactly the body length, so
                        // handlers see only the body.
                        recieveBytes = new byte[Math.Min(bodyLength, 2000024)];
                        while (totalRead < bodyLength)
                        {
                            if (totalRead == recieveBytes.Length)
                            {
                                // Grows by doubling, capped at the body length. Example: a
                                // 5,000,000-byte body starts at 2,000,024, grows to 4,000,048,
                                // then to 5,000,000.
                                Array.Resize(ref recieveBytes, (int)Math.Min((long)bodyLength, (long)recieveBytes.Length * 2));
                            }
                            int n = await stream.ReadAsync(recieveBytes, totalRead, recieveBytes.Length - totalRead);
                            if (n == 0)
                            {
                                Logger.Singleton.Warn("连接已关闭（读包体返回0）");
                                return;
                            }
                            totalRead += n;
                        }
                        try
                        {
                            // A fresh array is allocated for every frame, so a handler can keep
                            // the one it receives. Handler exceptions are logged and do not end
                            // the loop.
                            responseEvent(recieveBytes, null);
                        }
                        catch (Exception ex)
                        {
                            Logger.Singleton.Error("解析中台数据异常：" + ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (State != ConnectionState.Closed)
                    {
                        State = ConnectionState.Broken;
                    }
                    Logger.Singleton.Error($"中台服务器接收异常", ex);
                    IsTradeOnline = false;
                    break;

                }
            }
        }


        private object StopTradeClientObj = new object();
        /// <summary>
        /// Clears IsTradeOnline and detaches tcpTrade before closing, so other code sees null at
        /// once; the socket is closed only if it is still connected. Closing makes the pending read
        /// fail or return 0, which ends ReadDataByTradeClient.
        /// </summary>
        public void StopTradeClient()
        {
            lock (StopTradeClientObj)
            {
                try
                {
                    IsTradeOnline = false;

                    var client = tcpTrade;
                    tcpTrade = null;
                    if (client != null && client.Connected)
                    {
                        client.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"关闭中台服务异常:{ex}");
                }
            }

        }

        /// <summary>
        /// Clears the static run flag first so the loop does not reconnect after the socket closes;
        /// this affects every instance.
        /// </summary>
        public void CloseVTrade()
        {
            isServerStatusRun = false;
            StopTradeClient();
        }

        /// <summary>
        /// Serializes obj to compact JSON, frames it and writes it synchronously under the login
        /// lock. The message is dropped without notice while offline or disconnected, and write
        /// errors are logged instead of thrown.
        /// </summary>
        public async Task SendDataToTcp(object obj)
        {
            lock (LoginProOmsMiddleLock)
            {
                try
                {
                    if (IsTradeOnline)
                    {
                        var data = JsonConvert.SerializeObject(obj, Formatting.None);
                        GetBodyBytes(data);
                        if (tcpTrade != null && !string.IsNullOrEmpty(data) && data != "null")
                        {
                            Logger.Singleton.Info($"Hs风控服务器的数据:{data}");
                            if (tcpTrade.Connected && stream != null)
                            {
                                stream.Write(sendBytes, 0, sendBytes.Length);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"发送Hs风控消息异常{ex}");
                }
            }

        }

        /// <summary>
        /// Last framed message. GetBodyBytes writes it, and the caller reads it straight after,
        /// inside the send lock.
        /// </summary>
        byte[] sendBytes;
        /// <summary>
        /// 转换数据并加上4字节长度包头
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private byte[] GetBodyBytes(string s)
        {
            byte[] dateByte = Encoding.UTF8.GetBytes(s);
            // The length counts UTF-8 bytes, not characters. Example: {"a":1} is 7 bytes, so
            // sendBytes is 11 bytes.
            byte[] dateLengthBytes = BitConverter.GetBytes(dateByte.Length);
            sendBytes = new byte[dateByte.Length + 4];
            Array.Copy(dateLengthBytes, 0, sendBytes, 0, 4);
            Array.Copy(dateByte, 0, sendBytes, 4, dateByte.Length);
            // Returns the unframed body; callers send sendBytes instead.
            return dateByte;
        }
    }
}
