/*
 * Keeps a session alive over an IProLoginManageClient. The constructor subscribes to the client's
 * responseEvent, starts a timer that fires after 1 s and then every 5 s, and then starts the
 * client's connection loop. Each tick does work only once the HsLogin singleton has a SID. It
 * closes the link if no frame has arrived for over 20 s, resends login while the client is logged
 * in but not inited, and sends a heartbeat. Incoming frames are parsed as JSON under a lock. A
 * kick-off reply to a heartbeat raises proLoginManageResponseEvent, and a login reply marks the
 * client inited and keeps the token.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.ProLoginManage.Model;
using GALMEZA.Service.ProLoginManage.ServerImp;
using System;
using System.Text;
using System.Threading;
using GALMEZA.Common.Logs;

namespace GALMEZA.Service.ProLoginManage.ProLoginManageServer
{
    public class ProLoginManageServerIo : IProLoginManageServerIo
    {
        private readonly IProLoginManageClient proLoginManageClient;
        Timer timer;
        private string token;
        HsLogin hsLogin = HsLogin.Instance;
        /// <summary>
        /// Time of the last received frame. HandleResponse updates it for every frame, short ones
        /// included, and the watchdog resets it so that it does not fire again on the next tick.
        /// </summary>
        DateTime reciverTcpBack = DateTime.Now;
        /// <summary>
        /// Day of month at construction, compared with the current day on each tick.
        /// </summary>
        int sendHeartBeatDay = DateTime.Now.Day;
        object lockHandleResponse = new object();
        public ProLoginManageServerIo(IProLoginManageClient proLoginManageClient)
        {
            this.proLoginManageClient = proLoginManageClient;
            proLoginManageClient.responseEvent += HandleResponse;
            // Callbacks run on thread-pool threads; with a 5 s period the 20 s watchdog tolerates
            // about four silent ticks.
            timer = new Timer(TimerFunc, null, 1000, 5000);
            // The handler is attached before the connection loop starts, so frames from the first
            // connection reach it.
            this.proLoginManageClient.StartServer();
        }
        private async void TimerFunc(object obj)
        {
            SendHeartBeat();
        }
        /// <summary>
        /// 发送心跳
        /// </summary>
        private async void SendHeartBeat()
        {
            if (!string.IsNullOrEmpty(hsLogin.SID))
            {
                // Example: last frame at 10:00:00 and a tick at 10:00:21 gives 21 > 20, so the
                // socket is closed and the client's receive loop ends and reconnects.
                if ((DateTime.Now - reciverTcpBack).TotalSeconds > 20)
                {
                    reciverTcpBack = DateTime.Now;
                    proLoginManageClient.StopTradeClient();
                }
                // The client clears isInited on every connect attempt and HandleResponse sets it
                // on a login reply, so this resends login until a reply has been handled on the
                // current link.
                if (proLoginManageClient.isLogined && !proLoginManageClient.isInited)
                {
                    await this.proLoginManageClient.LoginProOmsMiddle();
                }
                if (sendHeartBeatDay != DateTime.Now.Day)
                {
                    requestId = 0;
                }
                // Serializes to {"RequestType":-1}; SendDataToTcp drops it if the client is
                // offline.
                var heartBeat = new
                {
                    RequestType = -1
                };
                await this.proLoginManageClient.SendDataToTcp(heartBeat);
            }
        }
        private async void HandleResponse(object sender, EventArgs e)
        {
            // Frames arrive from the client's receive loop; the lock keeps the token and isInited
            // updates from interleaving.
            lock (lockHandleResponse)
            {
                byte[] data = sender as byte[];
                try
                {
                    reciverTcpBack = DateTime.Now;
                    // Frames of 20 bytes or fewer are skipped, but only after the timestamp above
                    // is updated, so they still count as signs of life.
                    if (data.Length > 20)
                    {
                        string respString = Encoding.UTF8.GetString(data);
                        if (!respString.Contains("RequestType"))
                        {
                            return;
                        }
                        JObject re = JObject.Parse(respString.ToString());
                        // The three fields must exist and parse as integers; otherwise the
                        // exception goes to the catch below and the frame is logged.
                        int requestType = int.Parse(re["RequestType"].ToString());
                        int responseCode = int.Parse(re["ResponseCode"].ToString());
                        int responseType = int.Parse(re["ResponseType"].ToString());
                        // The cast has no range check, so unknown values fall to the default case.
                        var requestTp = (ProLoginManageRequestType)requestType;
                        if (responseCode == 0)
                        {
                            switch (requestTp)
                            {
                                case ProLoginManageRequestType.headBeat:
                                    var responseTp = (ProLoginManageResponseType)responseType;
                                    if (responseTp == ProLoginManageResponseType.accountKickOffOnline)
                                    {
                                        Logger.Singleton.Info($"账号被踢下线:{respString}");
                                        // The event's sender is the boxed response type, 104, and
                                        // its args are null.
                                        this.proLoginManageResponseEvent?.Invoke(responseType, null);
                                        return;
                                    }
                                    break;
                                case ProLoginManageRequestType.login:
                                    // Set on any login reply, including one with Resoult false,
                                    // which stops the timer from resending login on this link.
                                    this.proLoginManageClient.isInited = true;
                                    // Resoult must parse as a bool; if it does not, isInited stays
                                    // set and the exception is logged.
                                    if (bool.Parse(re["Resoult"].ToString()))
                                    {
                                        token = re["Token"].ToString();
                                    }
                                    Logger.Singleton.Warn("登陆中台回报" + re.ToString());
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            Logger.Singleton.Warn("账号登陆管理错误消息" + re.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Error($"中台处理回报异常:中台数据:{Encoding.UTF8.GetString(data)},异常:{ex}");
                }
            }
        }
        /// <summary>
        /// Reset to 0 by SendHeartBeat when the day differs from sendHeartBeatDay.
        /// </summary>
        private int requestId;
        public event EventHandler proLoginManageResponseEvent;
    }
}
