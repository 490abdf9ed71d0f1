/*
 * Keeps a persistent TCP link to the HS risk server, framing each JSON message with a 4-byte
 * length prefix in both directions. The constructor picks the endpoint from RiskLogin's isDaliy
 * and Platform settings, starts a background reconnect loop and subscribes to RiskLogin's login
 * event. The loop connects, resends the login frame if a login already happened, then reads frames
 * until the link drops, waiting 5 s after a failed connect and 500 ms after a disconnect. Each
 * received body is handed to responseEvent. Outgoing writes in InitTrade and SendDataToTcp share
 * one lock because both build the frame in the same sendBytes field.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using System.Text;
using Newtonsoft.Json;
using GALMEZA.Service.MidelModel;
using Newtonsoft.Json.Linq;

namespace GALMEZA.Service.RiskMgt.ServerImp
{
    /// <summary>
    /// 风控服务
    /// </summary>
    public class HsRiskClient : IHsRiskClient
    {
        public bool isInited { get; set; }
        public ConnectionState State { get; set; }
        #region 变量
        /// <summary>
        /// Static, so every instance shares the endpoint. The constructor always overwrites it from
        /// configuration, and the last instance built wins.
        /// </summary>
        public static string tradeIP = "192.168.91.177";

        public static string tradePort = "53001";

        /// <summary>
        /// 风控行情连接地址
        /// </summary>
        static IPEndPoint addressHouseTrade;

        /// <summary>
        /// 是否服务常驻状态
        /// </summary>
        private static bool isServerStatusRun = true;

        /// <summary>
        /// 错误信息委托
        /// </summary>
        public event EventHandler<string> ConditionErrorMsg;

        /// <summary>
        /// Used to report connect and disconnect events through AppEvent.
        /// </summary>
        private MapClientMonitInfo mapClientMonitInfo = MapClientMonitInfo.Instance;
        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsTradeOnline { get; set; }

        /// <summary>
        /// 最近一次的错误信息
        /// </summary>
        private string LastError { get; set; }

        /// <summary>
        /// 代表TCP客户端
        /// </summary>
        private TcpClient tcpTrade;

        /// <summary>
        /// 接收线程 返回对象
        /// </summary>
        private byte[] recieveBytes = new byte[MaxPacketSize];

        /// <summary>
        /// 单个数据包的最大长度
        /// </summary>
        private const int MaxPacketSize = 2000024;

        /// <summary>
        /// 定时器
        /// </summary>
        private System.Threading.Timer refDeOrderTimer;

        byte[] headBytes = new byte[4];


        /// <summary>
        /// Set once the RiskLogin event fires and never cleared, so every later reconnect resends
        /// the login frame.
        /// </summary>
        private bool isLogined;

        public event EventHandler ConnectedEvent;
        private DateTime lastStartTime;
        #endregion

        #region 构造方法
        /// <summary>
        /// 实例构造
        /// </summary>

        public HsRiskClient()
        {
            // RiskLogin.Instance.Platform must already be set: it is read here and in StartServer,
            // and a null value would throw.
            if (RiskLogin.Instance.isDaliy)
            {
                if (RiskLogin.Instance.Platform.Equals("0"))
                {
                    tradeIP = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress_Daliy");
                    tradePort = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_Port_Daliy");

                    // Only this branch resolves through DNS, so a host name works here; the other
                    // branches need a literal IP for IPAddress.Parse.
                    addressHouseTrade = new IPEndPoint(Dns.GetHostEntry(tradeIP).AddressList[0], Convert.ToInt32(tradePort));
                }
                else
                {
                    tradeIP = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress_Sim_Daliy");
                    tradePort = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_Port_Sim_Daliy");

                    addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP), Convert.ToInt32(tradePort));
                }
            }
            else
            {
                if (RiskLogin.Instance.Platform.Equals("0"))
                {
                    tradeIP = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress");
                    tradePort = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_Port");
                }
                else
                {
                    tradeIP = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress_Sim");
                    tradePort = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_Port_Sim");
                }

                addressHouseTrade = new IPEndPoint(IPAddress.Parse(tradeIP), Convert.ToInt32(tradePort));
            }


            //启动行情和交易服务器
            StartServer();

            // Subscribed after the connect loop starts. A login that completes before this line is
            // only picked up on the next reconnect, through the isLogined check there.
            RiskLogin.Instance.RiskLoginTradeEvent += InitTradeEvent;
        }

        private async void InitTradeEvent(object sender, StringEventArgs e)
        {
            // Set before sending, so even if this send fails, the reconnect loop will send the
            // login frame again.
            isLogined = true;
            try
            {
                await InitTrade();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"发送Hs风控登录消息异常", ex);
            }
        }

        private async Task InitTrade()
        {
            // Guards the direct call from the reconnect loop, which may run before any login.
            if (!isLogined)
            {
                return;
            }
            // Action 1 is the login frame. Each send gets a fresh GUID, and reading
            // RiskLogin.token can itself trigger an HTTP re-login if the token is older than 23
            // hours.
            var content = new
            {
                ID = Guid.NewGuid(),
                Action = 1,
                Token = RiskLogin.token,
                Account = RiskLogin.Instance.Account,
                TradeType = RiskLogin.Instance.channelInfo.channelCodePro
            };
            // Uses the same lock as SendDataToTcp because GetBodyBytes writes the shared sendBytes
            // field.
            lock (lockSendDataToTcp)
            {
                if (IsTradeOnline)
                {
                    var data = JsonConvert.SerializeObject(content, Formatting.None);
                    GetBodyBytes(data);
                    if (tcpTrade != null && !string.IsNullOrEmpty(data) && data != "null")
                    {
                        // The token is replaced with asterisks in the log; when it is empty, the
                        // data is logged unchanged.
                        Logger.Singleton.Info("Hs风控服务器的数据:" + (string.IsNullOrEmpty(content.Token) ? data : data.Replace(content.Token, "***")));
                        tcpTrade.GetStream().Write(sendBytes, 0, sendBytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// 最近最新的错误
        /// </summary>
        /// <returns></returns>
        public string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        public void StartServer()
        {
            // The simulation platform "1" never opens this socket, so IsTradeOnline stays false
            // and every send is skipped.
            if (RiskLogin.Instance.Platform.Equals("1"))
            {
                return;
            }
            // Cleared only by CloseVTrade. The flag is static, so closing any instance stops the
            // loops of all instances.
            isServerStatusRun = true;
            Task.Run(() =>
            {
                lastStartTime = DateTime.Now;
                StartHouseTradeClient();

            });
        }

        public string clientIp { get; set; }

        /// <summary>
        /// 开始连接风控数据交易服务
        /// </summary>
        private async void StartHouseTradeClient()
        {
            // Each pass discards the previous client and builds a new TcpClient, because a closed
            // TcpClient cannot be reconnected.
            while (isServerStatusRun)
            {
                StopTradeClient();
                isInited = false;
                try
                {

                    tcpTrade = new TcpClient();
                    Logger.Singleton.Info("开始连接HS风控服务器...");
                    // Connect blocks this pool thread until it succeeds or throws; a throw leads
                    // to the 5-second retry below.
                    tcpTrade.Connect(addressHouseTrade);
                    AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.monitMarketReConnectType, (int)MonitMarketReConnectType.riskReConnect, "Hs风控服务器连接成功"));
                    IsTradeOnline = true;
                    //记录本机连接上企业后在企业侧的ip信息
                    clientIp = ((System.Net.IPEndPoint)tcpTrade.Client.LocalEndPoint).Address.ToString();
                    if (isLogined && !string.IsNullOrEmpty(RiskLogin.token))
                    {
                        // Not awaited, so a failure in it is not caught by this try block.
                        InitTrade();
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
                    // Returns only when the link drops, an oversized header arrives or the service
                    // is being stopped.
                    await ReadDataByTradeClient();

                    Logger.Singleton.Warn("Hs风控服务器断开");
                    AppEvent.OnClientMonitInfoEvent(mapClientMonitInfo.MapData(ClientMonitInfoType.monitMarketReConnectType, (int)MonitMarketReConnectType.riskCutOff, "Hs风控服务器断开连接"));
                    IsTradeOnline = false;
                    // After CloseVTrade the loop ends here instead of reconnecting.
                    if (!isServerStatusRun)
                        break;
                    isInited = false;
                    await Task.Delay(500);
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"Hs风控服务器消息失败...", ex);
                }
            }
        }

        /// <summary>
        /// 接收到数据的委托事件
        /// </summary>
        public event EventHandler responseEvent;

        /// <summary>
        /// 接收数据
        /// </summary>
        private async Task ReadDataByTradeClient()
        {
            var stream = tcpTrade.GetStream();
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
                    // A new buffer per frame, so a partial header from an earlier frame cannot
                    // leak into this one.
                    headBytes = new byte[4];
                    int readHeadTotal = 0;
                    int numRead;

                    // 1. 读取完整的 4 字节头
                    while (readHeadTotal < 4)
                    {
                        numRead = await stream.ReadAsync(headBytes, readHeadTotal, 4 - readHeadTotal);
                        if (numRead == 0)
                        {
                            Logger.Singleton.Warn("连接已关闭（读包头返回0）");
                            return;
                        }
                        readHeadTotal += numRead;
                    }

                    // The length uses BitConverter's byte order; on a little-endian machine the
                    // bytes 10 00 00 00 give a 16-byte body. Both sides must agree on this order.
                    int packet = BitConverter.ToInt32(headBytes, 0);
                    // A length above 2,000,024 ends reading, and the outer loop then reconnects
                    // rather than trying to resynchronise the stream.
                    if (packet > MaxPacketSize)
                    {
                        Logger.Singleton.Warn($"Hs风控数据包长度异常：{packet}");
                        return;
                    }
                    // Zero and negative lengths are skipped, and the next 4 bytes are read as a
                    // new header.
                    if (packet > 0)
                    {
                        int readBodyTotal = 0;
                        // A new array per frame, so a handler can keep the body it receives
                        // without it being overwritten by the next frame.
                        recieveBytes = new byte[packet];
                        // 2. 读取完整的 body
                        while (readBodyTotal < packet)
                        {
                            numRead = stream.Read(recieveBytes, readBodyTotal, packet - readBodyTotal);
                            readBodyTotal += numRead;
                            if (numRead == 0)
                            {
                                Logger.Singleton.Warn("连接已关闭（读包体返回0）");
                                return;
                            }
                        }
                        try
                        {
                            // The body is passed as the sender. Exceptions from handlers are
                            // logged, and reading continues.
                            responseEvent.Invoke(recieveBytes, null);
                        }
                        catch (Exception ex)
                        {
                            Logger.Singleton.Error("解析Hs风控数据异常：" + ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any read error drops the link, and the outer loop then reconnects.
                    if (State != ConnectionState.Closed)
                        State = ConnectionState.Broken;
                    Logger.Singleton.Error($"Hs风控服务器接收异常", ex);
                    IsTradeOnline = false;
                    break;
                }
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        private void StopTradeClient()
        {
            try
            {
                IsTradeOnline = false;
                // The field is cleared before closing, so code that checks tcpTrade for null stops
                // using the old client.
                var tcpClient = tcpTrade;
                tcpTrade = null;
                if (tcpClient != null && tcpClient.Connected)
                {
                    tcpClient.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"关闭风控服务异常:{ex}");
            }
        }

        /// <summary>
        /// CloseVTrade              关闭风控交易服务
        /// </summary>
        public void CloseVTrade()
        {
            // The flag is cleared before the socket is closed, so the read loop ending on the
            // closed socket does not reconnect.
            isServerStatusRun = false;
            StopTradeClient();
        }
        #endregion

        private byte[] sendBytes;
        private object lockSendDataToTcp = new object();
        /// <summary>
        /// Errors are logged, not thrown. A message is silently dropped when offline, when obj
        /// serialises to "null" or when the socket is not connected.
        /// </summary>
        public async Task SendDataToTcp(object obj)
        {
            try
            {
                lock (lockSendDataToTcp)
                {
                    if (IsTradeOnline)
                    {
                        var data = JsonConvert.SerializeObject(obj, Formatting.None);
                        GetBodyBytes(data);
                        if (tcpTrade != null && !string.IsNullOrEmpty(data) && data != "null")
                        {
                            Logger.Singleton.Info("Hs风控服务器的数据:" + data);
                            if (tcpTrade.Connected)
                            {
                                tcpTrade.GetStream().Write(sendBytes, 0, sendBytes.Length);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"发送Hs风控消息异常{ex}");
            }
        }

        /// <summary>
        /// Builds the frame in sendBytes as a 4-byte length followed by the UTF-8 body. For "{}",
        /// the body is 2 bytes and the frame is 6 bytes: 02 00 00 00 7B 7D on a little-endian
        /// machine. Callers must hold lockSendDataToTcp.
        /// </summary>
        private byte[] GetBodyBytes(string s)
        {
            var bodyBytes = Encoding.UTF8.GetBytes(s);
            // The prefix counts UTF-8 bytes, not characters, which is what the reader's length
            // check expects.
            var headBuffer = BitConverter.GetBytes(bodyBytes.Length);
            sendBytes = new byte[bodyBytes.Length + 4];
            Array.Copy(headBuffer, 0, sendBytes, 0, 4);
            Array.Copy(bodyBytes, 0, sendBytes, 4, bodyBytes.Length);
            return bodyBytes;
        }

    }
}
