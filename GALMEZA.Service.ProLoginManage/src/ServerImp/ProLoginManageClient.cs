/*
 * Keeps a TCP link to a server whose address and port come from config, chosen by
 * loginMonit.environment. Messages in both directions are frames of a 4-byte body length in
 * BitConverter byte order, followed by a UTF-8 JSON body. StartServer runs a reconnect loop on a
 * background task: it connects, sends login when already logged in with a SID, then reads frames
 * and raises responseEvent with each body. HsLogin's LoginEvent sets isLogined and sends login.
 * LoginProOmsMiddle and SendDataToTcp write under lockSendDataToTcp and share the sendBytes field
 * that GetBodyBytes fills. StopTradeClient closes the socket so the loop reconnects; CloseVTrade
 * also ends the loop.
 */
using Newtonsoft.Json;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.ProLoginManage.Model;
using GALMEZA.Service.ProLoginManage.ServerImp;
using GALMEZA.Service.ProOmsMiddle.Model;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace GALMEZA.Service.ProLoginManage.ServerImp
{
    public class ProLoginManageClient : IProLoginManageClient
    {
        public static string tradeIP = "10.73.11.29";
        public static string tradePort = "53002";
        /// <summary>
        /// Static, so it is shared by all instances; StartServer rebuilds it from config.
        /// </summary>
        static IPEndPoint addressHouseTrade;
        HsLogin hsLogin = HsLogin.Instance;
        Timer refDeOrderTimer;
        NetworkStream stream;
        DateTime lastStartTime;
        TcpClient tcpTrade;
        public ProLoginManageClient()
        {
            // Each instance gets its own client_token; loginMonit is sent as Param in every login
            // message.
            loginMonit = new LoginMonit();
            loginMonit.client_token = Guid.NewGuid().ToString();
            loginMonit.clientname = "Pro";
            hsLogin.LoginEvent += HsLogin_LoginEvent;
            
        }
        /// <summary>
        /// Sets isLogined so that later logins, including those after a reconnect, are not skipped;
        /// Env goes out as an empty string.
        /// </summary>
        private async void HsLogin_LoginEvent(object sender, StringEventArgs e)
        {
            channelCodeStr = "";
            isLogined = true;
            await this.LoginProOmsMiddle();
        }
        public async Task LoginProOmsMiddle()
        {
            // The lock serializes the login send with SendDataToTcp, which writes to the same stream.
            lock (lockSendDataToTcp)
            {
                try
                {
                    if (!isLogined)
                    {
                        return; 
                    }
                    
                    // The account is copied on every call, so a changed HsLogin account is picked
                    // up on the next login.
                    loginMonit.account =hsLogin.Account;

                    var param = new
                    {
                        BrokerId = "1",
                        RequestType = (int)ProLoginManageRequestType.login,
                        Data = new
                        {
                            AccountId = hsLogin.Account,
                            Password = "PASSWORD_PLACEHOLDER",
                            Env = channelCodeStr,
                            Time = DateTime.Now,
                            Param = loginMonit,
                        },
                    };
                    // When offline the login is dropped; StartHouseTradeClient sends it after the
                    // next connect, and the server io timer retries while isInited is false.
                    if (this.IsTradeOnline)
                    {
                        string sendDic = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.None);
                        // Fills the sendBytes field with the length head and body; the write below
                        // sends that field, so both steps must stay inside the lock.
                        this.GetBodyBytes(sendDic);
                        if (this.tcpTrade != null && sendDic != null && !string.IsNullOrEmpty(sendDic) && sendDic != "null" && stream != null)
                        {
                            Logger.Singleton.Info("Hs风控服务器的数据:" + sendDic);
                            stream.Write(sendBytes, 0, sendBytes.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Singleton.Error(string.Format("登陆中台异常:{0}", e));
                }
            }
        }

        /// <summary>
        /// Cleared on every connect attempt and after an abnormal disconnect; set by the server io
        /// when a login reply arrives.
        /// </summary>
        public bool isInited { get ; set ; }
        public bool IsTradeOnline { get; set; }
        /// <summary>
        /// Static, so clearing it through CloseVTrade on any instance stops every instance's
        /// receive loop.
        /// </summary>
        private static bool isServerStatusRun = true;
        public event EventHandler<string> ConditionErrorMsg;
        public event EventHandler ConnectedEvent;
        public event EventHandler responseEvent;
        //门市订单是否登陆成功
        public bool isLogined { get; set; }
        public string channelCodeStr { get; set; }
        public LoginMonit loginMonit { get; set; }
        public System.Data.ConnectionState State { get; set; }
        private string LastError { get; set; }
        public string clientIp { get; set; }
        public string GetLastError()
        {
            return LastError;
        }
        public void StartServer()
        {
            // The value "daliy" selects the _Daliy config keys; any other value uses the default
            // keys.
            if (this.loginMonit.environment.Equals("daliy"))
            {
                tradeIP = ConfigHelper.GetConfig("ProLoginManage", "VTrade_ProLoginManage_IPAddress_Daliy");
                tradePort = ConfigHelper.GetConfig("ProLoginManage", "VTrade_ProLoginManage_Port_Daliy");
            }
            else
            {
                tradeIP = ConfigHelper.GetConfig("ProLoginManage", "VTrade_ProLoginManage_IPAddress");
                tradePort = ConfigHelper.GetConfig("ProLoginManage", "VTrade_ProLoginManage_Port");
            }
            // IPAddress.Parse needs a literal address and Convert.ToInt32 a numeric port; bad
            // config throws here, before the loop starts.
            addressHouseTrade = new System.Net.IPEndPoint(IPAddress.Parse(tradeIP), Convert.ToInt32(tradePort));            
            isServerStatusRun = true;
            // The loop blocks on connect and read, so it runs on the thread pool and StartServer
            // returns at once.
            Task.Run(() =>
            {
                lastStartTime = DateTime.Now;
                this.StartHouseTradeClient();
            });
        }
        private async void StartHouseTradeClient()
        {
            while (isServerStatusRun)
            {
                // Closes any previous socket and sets IsTradeOnline false before a new one is
                // made.
                StopTradeClient();
                this.isInited = false;
                try
                {
                    tcpTrade = new TcpClient();
                    tcpTrade.NoDelay = true;
                    Logger.Singleton.Info("开始连接HS风控服务器...");
                    // Connect blocks; if it fails, the catch below waits 5 s and the loop tries
                    // again.
                    tcpTrade.Connect(addressHouseTrade);
                    stream = tcpTrade.GetStream();
                    this.IsTradeOnline = true;
                    // Login is resent here only when HsLogin has already raised LoginEvent and a
                    // SID exists.
                    if (this.isLogined && !string.IsNullOrEmpty(hsLogin.SID))
                    {
                        
                        // Not awaited; the stream field already holds the new link here.
                        this.LoginProOmsMiddle();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error("股票HS风控服务器连接失败...", ex);
                    Thread.Sleep(5000);
                    continue;
                }
                try
                {
                    //获取一个对象来操作数据（读取操作）  
                    stream = tcpTrade.GetStream();
                    // Disposing the stream when this block ends closes the link before the outer
                    // loop reconnects.
                    using (stream)
                    {
                        //读取从服务器发来的数据  
                        //如果没有关闭连接，就一直监听  
                        while (isServerStatusRun)
                        {
                            try
                            {
                                if (tcpTrade == null && !this.IsTradeOnline)
                                {
                                    break;
                                }
                                if (!tcpTrade.Connected)
                                {
                                    break;
                                }
                                //服务器发送的字节数  
                                //如果循环次数为0，证明不存在任何消息来源，服务器可能已经断开连接  
                                headBytes = new byte[4];
                                // Can return fewer than 4 bytes, so the rest of the head is read
                                // before it is decoded.
                                int headRevLen = stream.Read(headBytes, 0, 4);
                                if (headRevLen == 0)
                                {
                                    Logger.Singleton.Warn("返回长度为0");
                                    break;
                                }
                                // Example: if the first read returns 1 byte, this loop reads the
                                // remaining 3 at offset 1 before the length is decoded.
                                while (headRevLen < 4)
                                {
                                    int headPart = stream.Read(headBytes, headRevLen, 4 - headRevLen);
                                    if (headPart == 0)
                                    {
                                        throw new IOException("连接已关闭");
                                    }
                                    headRevLen += headPart;
                                }
                                //头部值，第一部分为消息体的长度  
                                int bodyLength = BitConverter.ToInt32(headBytes, 0);
                                // Caps a frame at 2,000,024 bytes; a negative length is rejected.
                                if (bodyLength > MaxBodyLength || bodyLength < 0)
                                {
                                    throw new IOException("消息长度超出范围:" + bodyLength);
                                }
                                //如果消息体有传输，则读取，否则不读  
                                if (bodyLength > 0)
                                {
                                    int total = 0;
                                    // A new buffer sized to the body is made for each frame, so
                                    // each handler gets an array of exactly bodyLength bytes.
                                    recieveBytes = new byte[bodyLength];

                                    while (total < bodyLength)
                                    {
                                        //如果没有传完整，则继续传  
                                        int revLen = await stream.ReadAsync(recieveBytes, total, bodyLength - total);
                                        if (revLen == 0)
                                        {
                                            throw new IOException("连接已关闭");
                                        }
                                        total += revLen;
                                    }
                                    try
                                    {
                                        // Runs synchronously on this loop, so a slow handler
                                        // delays reading; handler errors are logged and the
                                        // connection is kept.
                                        responseEvent.Invoke(recieveBytes, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Singleton.Error("解析中台数据异常：" + ex.Message);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any read error marks the state Broken unless it is already
                                // Closed, and ends the inner loop so the outer loop reconnects.
                                if (this.State != ConnectionState.Closed)
                                {
                                    this.State = ConnectionState.Broken;
                                }
                                Logger.Singleton.Error("中台服务器接收异常", ex);
                                this.IsTradeOnline = false;
                                break;
                            }
                        }
                        Logger.Singleton.Warn("中台服务器断开");
                        this.IsTradeOnline = false;
                        // Only a cleared isServerStatusRun ends the outer loop; otherwise it
                        // reconnects at once, with no delay after a disconnect.
                        if (!isServerStatusRun)
                        {
                            break;
                        }
                        //非正常退出连接=接受锁退出---正常退出
                        this.isInited = false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error("中台服务器消息失败...", ex);
                }
            }
        }

        object StopTradeClientObj = new object();
        /// <summary>
        /// Clears the shared tcpTrade reference before closing it, under a lock, so concurrent
        /// callers don't both close the same client; closing makes a blocked read in the receive
        /// loop fail.
        /// </summary>
        public void StopTradeClient()
        {
            lock (StopTradeClientObj)
            {
                try
                {

                    this.IsTradeOnline = false;
                    var tcpTradeTemp = tcpTrade;
                    tcpTrade = null;
                    if (tcpTradeTemp != null && tcpTradeTemp.Connected && tcpTradeTemp != null)
                    {
                        tcpTradeTemp.Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.Singleton.Error(string.Format("关闭中台服务异常:{0}", e));
                }
            }
        }
        public void CloseVTrade()
        {
            // The flag is cleared before the close, so the receive loop exits instead of
            // reconnecting.
            isServerStatusRun = false;
            this.StopTradeClient();
        }

        object lockSendDataToTcp = new object();

        public async Task SendDataToTcp(object obj)
        {
            try
            {
                // Checked outside the lock; while offline, messages are dropped and not queued.
                if (this.IsTradeOnline)
                {
                    lock (lockSendDataToTcp)
                    {
                        string sendDic = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
                        this.GetBodyBytes(sendDic);
                        if (this.tcpTrade != null && sendDic != null && !string.IsNullOrEmpty(sendDic) && sendDic != "null")
                        {
                            Logger.Singleton.Info("Hs风控服务器的数据:" + sendDic);
                            if (tcpTrade.Connected && stream != null)
                            {
                                stream.Write(sendBytes, 0, sendBytes.Length);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error(string.Format("发送Hs风控消息异常{0}", e));
            }
        }
        /// <summary>
        /// 获取指定字符串消息实体内容
        /// </summary>
        /// <param name="s">对象实体字符串</param>
        /// <returns>消息实体内容数组</returns>
        private byte[] GetBodyBytes(string s)
        {
            // Example: "{}" encodes to 2 bytes, the head is 02 00 00 00 on a little-endian
            // machine, and sendBytes is 6 bytes long.
            byte[] bufferBody = Encoding.UTF8.GetBytes(s);
            byte[] bufferHead = BitConverter.GetBytes(bufferBody.Length);
            //发送字节  
            sendBytes = new byte[bufferBody.Length + 4];
            //将消息头内容放入个数组并发送（粘包问题解决标志）  
            Array.Copy(bufferHead, 0, sendBytes, 0, 4);
            //将消息体内容放入个数组并发送  
            Array.Copy(bufferBody, 0, sendBytes, 4, bufferBody.Length);
            return bufferBody;

        }
        byte[] sendBytes;
        /// <summary>
        /// The limit is checked only on incoming frames; outgoing bodies are not checked.
        /// </summary>
        private const int MaxBodyLength = 1000 * 1000 * 2 + 24;
        /// <summary>
        /// The receive loop replaces this buffer with a body-sized array for each frame.
        /// </summary>
        byte[] recieveBytes = new byte[MaxBodyLength];
        byte[] headBytes = new byte[4];

    }
}
