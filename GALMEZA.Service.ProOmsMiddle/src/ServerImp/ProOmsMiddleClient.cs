/*
 * Keeps a long-lived TCP connection to a middle-office server, logs in over it and exchanges JSON
 * messages framed by a 4-byte length prefix. StartServer picks the endpoint from configuration and
 * starts a background loop that connects, reads frames until the link drops, then reconnects after
 * a pause until CloseVTrade clears the static run flag. The login message needs both a VTrade
 * login (signalled by the VTradeLogin event, which sets isLogined) and a live socket
 * (IsTradeOnline). So it is sent from whichever of the two happens second. Outgoing messages go
 * through the shared sendBytes buffer under LoginProOmsMiddleLock, and each received body is
 * raised unparsed through responseEvent.
 */
using Newtonsoft.Json;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.VTrade;
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZA.Service.ProOmsMiddle.ServerImp
{
    public class ProOmsMiddleClient : IProOmsMiddleClient
    {
        #region Eevent

        public event EventHandler<string> ConditionErrorMsg;
        public event EventHandler ConnectedEvent;
        /// <summary>
        /// Raised once per received body, with the body byte array passed as the sender argument
        /// and null event args.
        /// </summary>
        public event EventHandler responseEvent;

        #endregion



        #region Field
        public bool isInited { get; set; }
        /// <summary>
        /// Default channel code, replaced by the trimmed VTrade channel name when the login event
        /// fires.
        /// </summary>
        private string channelCodeStr = "hk_nz";
        VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        public bool isLogined { get; set; }
        public LoginMonit loginMonit { get; set; }

        object LoginProOmsMiddleLock = new object();
        

        public static string tradeIP = "10.73.11.29";
        public static string tradePort = "53001";
        /// <summary>
        /// Built by StartServer and read by the connect loop, so StartServer must run before any
        /// connection attempt; static, so shared by every instance.
        /// </summary>
        static IPEndPoint addressHouseTrade = null;
        /// <summary>
        /// Largest accepted body length, 2,000,024 bytes; a header announcing more ends the current
        /// connection.
        /// </summary>
        private const int MaxBodyLength = 1000 * 1000 * 2 + 24;
        byte[] recieveBytes = new byte[MaxBodyLength];
        byte[] headBytes = new byte[4];
        Timer refDeOrderTimer;
        /// <summary>
        /// Within this class State is only assigned on a read failure, where it becomes Broken
        /// unless it is already Closed.
        /// </summary>
        public ConnectionState State { get; set; }        /// <summary>
                                                          /// 服务是否可用
                                                          /// </summary>
        static bool isServerStatusRun = true;


        NetworkStream stream;

        object StopTradeClientObj = new object();
        object lockSendDataToTcp = new object();
        DateTime lastStartTime;
        #endregion

        #region 构造函数
        /// <summary>
        /// Each instance gets a fresh GUID as its client token and subscribes to the VTradeLogin
        /// singleton's login event, so InitTradeEvent runs on every VTrade login.
        /// </summary>
        public ProOmsMiddleClient()
        {
            loginMonit = new LoginMonit();
            loginMonit.client_token = Guid.NewGuid().ToString();
            loginMonit.clientname = "Pro";
            vTradeLogin.LoginTradeEvent += InitTradeEvent;
        }
        #endregion
        #region 登陆账户

        private async void InitTradeEvent(object sender, GALMEZA.Common.Extends.StringEventArgs e)
        {
            channelCodeStr = vTradeLogin.channelInfo.channelName.Trim().ToString();
            isLogined = true;
            await LoginProOmsMiddle();
        }
        /// <summary>
        /// 登录服务器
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
                    loginMonit.account = vTradeLogin.Account;
                  // Json.NET writes this as {"Item1":"1","Item2":1,"Item3":{...}}, with the inner
                  // tuple holding account, configured password (empty if unset), channel code,
                  // current time and the LoginMonit details.
                  Tuple<string, int, Tuple<string, string, string,DateTime, LoginMonit>> obj = new Tuple<string, int, Tuple<string, string,  string, DateTime,LoginMonit>>
                        ("1", 1, new Tuple<string, string,  string, DateTime,LoginMonit>
                        (vTradeLogin.Account, ConfigHelper.GetAppSetting("VTrade_ProOmsMiddle_Password", string.Empty),
                        channelCodeStr, DateTime.Now, loginMonit));
                    // If the socket is not up yet, nothing is sent here; the connect loop repeats
                    // the login once connected, provided a VTrade token exists.
                    if (this.IsTradeOnline)
                    {
                        string s = JsonConvert.SerializeObject(obj, Formatting.None);
                        GetBodyBytes(s);
                        if (this.tcpTrade != null && !string.IsNullOrEmpty(s) && s != "null" && stream != null)
                        {
                            GALMEZA.Common.Logs.Logger.Singleton.Info("Hs风控服务器的数据:登录请求");
                            this.stream.Write(sendBytes, 0, sendBytes.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    GALMEZA.Common.Logs.Logger.Singleton.Error(string.Format("登陆中台异常:{0}", ex));
                }
            }
        }

        #endregion

        #region Opt
        /// <summary>
        /// 是否VTrade在线状态
        /// 默认为未登陆状态
        /// </summary>
        public bool IsTradeOnline { get; set; }





        /// <summary>
        /// 获取行情最后一条错误消息
        /// </summary>
        /// <returns>最后一条错误消息</returns>
        private string LastError { get; set; }

        public string clientIp { get; set; }

        /// <summary>
        /// 获取行情最后一条错误消息
        /// </summary>
        /// <returns>最后一条错误消息</returns>
        public string GetLastError()
        {
            return LastError;
        }
        #endregion

        #region 启动服务
        public void StartServer()
        {
            // The daily flag selects a second pair of config keys for address and port.
            if (vTradeLogin.isDaliy)
            {
                tradeIP = ConfigHelper.GetConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_IPAddress_Daliy");
                tradePort = ConfigHelper.GetConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_Port_Daliy");
            }
            else
            {
                tradeIP = ConfigHelper.GetConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_IPAddress");
                tradePort = ConfigHelper.GetConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_Port");

            }
            // IPAddress.Parse throws if the configured address is not a literal IP, and
            // Convert.ToInt32 throws if the port is not numeric; both happen before the background
            // task, so the caller sees the exception.
            addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP), Convert.ToInt32(tradePort));

            // With Platform "1" the endpoint is set up but no connection is started.
            if (vTradeLogin.Platform.Equals("1")) { return; }

            isServerStatusRun = true;
            // The connect/read loop runs on the thread pool, so StartServer returns at once.
            Task.Run(() =>
            {
                lastStartTime = DateTime.Now;
                StartHouseTradeClient();
            });
        }


        /// <summary>
        /// 启动港股交易服务
        /// </summary>
        private async void StartHouseTradeClient()
        {
            while (isServerStatusRun)
            {
                // Each pass first drops any previous client so only one socket is held at a time.
                StopTradeClient();
                this.isInited = false;
                try
                {

                    tcpTrade = new TcpClient();
                    tcpTrade.NoDelay = true;
                    Logger.Singleton.Info("开始连接HS风控服务器...");
                    // Synchronous connect; on failure the catch waits 5 seconds and tries again.
                    tcpTrade.Connect(addressHouseTrade);
                    stream = tcpTrade.GetStream();
                    IsTradeOnline = true;
                    if (isLogined && !string.IsNullOrEmpty(vTradeLogin.token))
                    {
                        LoginProOmsMiddle();
                    }
                }
                catch (Exception e)
                {
                    Logger.Singleton.Error("股票HS风控服务器连接失败...", e);
                    await Task.Delay(5000);
                    continue;
                }
                try
                {
                    // Returns when the peer closes, a header is too large, or a read fails; the
                    // loop then waits one second and reconnects.
                    await ReadDataByTradeClient();
                    Logger.Singleton.Warn("中台服务器断开");
                    IsTradeOnline = false;
                    // CloseVTrade clears this flag, which is the only way out of the reconnect
                    // loop.
                    if (!isServerStatusRun)
                    {
                        break;
                    }
                    isInited = false;
                    await Task.Delay(1000);
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error("中台服务器消息失败...", ex);
                }
            }
        }
        #endregion





        /// <summary>
        /// 读取数据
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
                    // ReadAsync may return fewer bytes than asked, so the header is accumulated
                    // until all 4 bytes arrive; a 0-byte read means the peer closed.
                    while (readHeadTotal < 4)
                    {
                        int read = await stream.ReadAsync(headBytes, readHeadTotal, 4 - readHeadTotal);
                        if (read == 0)
                        {
                            Logger.Singleton.Warn("连接关闭，读取包头失败");
                            return;
                        }
                        readHeadTotal += read;
                    }
                    // Length is read in the machine's byte order, matching GetBodyBytes; e.g.
                    // header bytes 05 00 00 00 on a little-endian machine give a 5-byte body.
                    int bodyLength = BitConverter.ToInt32(headBytes, 0);
                    if (bodyLength > MaxBodyLength)
                    {
                        Logger.Singleton.Warn("包体长度超出上限，断开连接:" + bodyLength);
                        return;
                    }
                    // A zero or negative length reads no body and the loop moves straight to the
                    // next header.
                    if (bodyLength > 0)
                    {
                        int total = 0;
                        // Each message gets a new array of exactly the body length, so the handler
                        // sees only that message's bytes.
                        recieveBytes = new byte[bodyLength];
                        while (total < bodyLength)
                        {
                            int read = await stream.ReadAsync(recieveBytes, total, bodyLength - total);
                            if (read == 0)
                            {
                                Logger.Singleton.Warn("连接关闭，读取包体失败");
                                return;
                            }
                            total += read;
                        }
                        try
                        {
                            // Handler exceptions are logged and the read loop continues; only
                            // stream errors end the connection.
                            this.responseEvent.Invoke(recieveBytes, null);
                        }
                        catch (Exception ex)
                        {
                            Logger.Singleton.Error("解析中台数据异常：" + ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any read exception marks the link offline and leaves the loop, handing
                    // control back to the reconnect loop.
                    if (this.State != ConnectionState.Closed)
                    {
                        this.State = ConnectionState.Broken;
                    }
                    Logger.Singleton.Error("中台服务器接收异常", ex);
                  
                    IsTradeOnline = false;
                    break;
                }
            }
        }



        /// <summary>
        /// 关闭TCPROW
        /// </summary>
        public void StopTradeClient()
        {
            // The lock keeps the connect loop and CloseVTrade from closing the same client twice.
            lock (StopTradeClientObj)
            {
                try
                {
                    IsTradeOnline = false;
                    // The field is cleared before closing, so other code checking tcpTrade stops
                    // using the old client at once.
                    TcpClient tcpTradeMemeory = tcpTrade;
                    tcpTrade = null;
                    if (tcpTradeMemeory != null && tcpTradeMemeory.Connected && tcpTradeMemeory != null)
                    {
                        tcpTradeMemeory.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error(string.Format("关闭中台服务异常:{0}", ex));
                }
            }
        }

        /// <summary>
        /// Clearing the static flag stops both loops; closing the socket makes a pending read end
        /// so the loop can see the flag.
        /// </summary>
        public void CloseVTrade()
        {
            isServerStatusRun = false;
            this.StopTradeClient();
        }
        /// <summary>
        /// 发送数据到中台
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public async Task SendDataToTcp(object obj)
        {
            try
            {
                // Same lock as login, because both build and write the shared sendBytes buffer.
                lock (LoginProOmsMiddleLock)
                {
                if (IsTradeOnline)
                {
                    // Json.NET turns a null obj into the text "null", which the check below
                    // rejects so nothing is sent.
                    string s = JsonConvert.SerializeObject(obj, Formatting.None);
                    GetBodyBytes(s);
                    if (this.tcpTrade != null && !string.IsNullOrEmpty(s) && s != "null")
                    {
                       GALMEZA.Common.Logs.Logger.Singleton.Info("Hs风控服务器的数据:" + s);
                        if (this.tcpTrade.Connected && this.stream != null)
                        {
                            // Writes the sendBytes field set by GetBodyBytes above. Like login,
                            // this write runs under the login lock, so sends do not interleave
                            // the shared buffer.
                            this.stream.Write(sendBytes, 0, sendBytes.Length);
                        }
                    }
                }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("发送Hs风控消息异常{0}",ex));
            }
        }

        /// <summary>
        /// Holds the last frame built by GetBodyBytes; senders read it right after building it
        /// while holding the login lock.
        /// </summary>
        byte[] sendBytes ;
        /// <summary>
        /// 获得消息的头部和消息体（包头包体）
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private byte[] GetBodyBytes(string s)
        {
            byte[] infoBytes = Encoding.UTF8.GetBytes(s);

            byte[] head = BitConverter.GetBytes(infoBytes.Length);
             sendBytes = new byte[infoBytes.Length + 4];
            Array.Copy(head, 0, sendBytes, 0, 4);
            Array.Copy(infoBytes, 0, sendBytes, 4, infoBytes.Length);
            return infoBytes;
        }
        /// <summary>
        /// TCP客户端
        /// </summary>
        private TcpClient tcpTrade;

    }
}
