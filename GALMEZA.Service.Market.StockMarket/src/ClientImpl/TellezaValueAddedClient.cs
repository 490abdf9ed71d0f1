/*
 * Value-added TCP client that finds its server through DNS from configuration and handles L2
 * permission switching. Level-2 change notifications, successful L2 query responses and failed
 * switch replies all push a timestamp into l2PermissionQueue. A long-running loop drains the queue
 * and sends one switch request per burst. A session-kicked notification clears the login and logs
 * in again, response code 10016 raises the app-wide kicked event, and a successful switch raises
 * Lv2SwitchRequestSuccsessEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Http;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public class TellezaValueAddedClient : TellezaValueAddTcpClient {
        protected override string InitSocketId { get; } = "ystz";

        /// <summary>
        /// Read once and reused as the RequestId of every switch request.
        /// </summary>
        private static string pbRequestId = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_PBRequestId");

        private IEnumerable<System.Net.IPEndPoint> iPEndPoints = Enumerable.Empty<System.Net.IPEndPoint>();
        private System.Net.IPEndPoint iPEndPointDelayMin;
         /// <summary>
         /// Works as a trigger: the loop uses only the presence of entries, not the timestamps.
         /// </summary>
         public ConcurrentQueue<DateTime> l2PermissionQueue { get; set; }
        public TellezaValueAddedClient()
            : base(new TellezaTcpOption() {
                AppType = Convert.ToInt16(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_AppType")),
                SellChannel = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellChannel"),
                SellClient = ConfigHelper.GetConfig("RenvaVan", "Renvavan_Open_SellClient"),
                Signkey = System.Text.Encoding.UTF8.GetBytes(ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentKey"))
            }, Common.Logs.Logger.Singleton) {
            l2PermissionQueue = new ConcurrentQueue<DateTime>();
            // Started from the constructor so the drain loop runs for the lifetime of the client.
            Task.Factory.StartNew(HandleL2PermissionQueue, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Entries are coalesced: an entry is skipped while more remain. Three quick enqueues
        /// therefore give one request, sent after the third is dequeued, followed by a 1 s pause;
        /// an empty queue is polled every 200 ms.
        /// </summary>
        private async void HandleL2PermissionQueue() {
            while (true) {
                if (l2PermissionQueue.TryDequeue(out DateTime lastRequestTime)) {
                    if (l2PermissionQueue.Count>0) {
                        continue;
                    }
                    RequestLv2Permission();

                    await Task.Delay(1000);
                } else {
                    await Task.Delay(200);
                }
            }
        }




        /// <summary>
        /// Resolves the host from Renvavan_PRO_URL and uses the first address on Renvavan_PRO_Port;
        /// on failure the last chosen endpoint, possibly null, is returned.
        /// </summary>
        protected override IPEndPoint  RefrashConnectNodeList() {
            try
            {
                System.Net.IPHostEntry iPHostEntry = System.Net.Dns.GetHostEntry(ConfigHelper.GetConfig("RenvaVan", "Renvavan_PRO_URL"));
                // A missing port setting converts to 0, while a non-numeric one throws and is
                // caught below.
                int port = Convert.ToInt32(ConfigHelper.GetConfig("RenvaVan", "Renvavan_PRO_Port"));
                iPEndPoints = iPHostEntry.AddressList.Select((addr) =>
                {
                    return new IPEndPoint(addr, port);
                });
                // An empty address list yields null here even though no exception occurred.
                iPEndPointDelayMin = iPEndPoints.FirstOrDefault();
                return iPEndPointDelayMin;
            }
            catch (Exception ex) {
                logger.Error(string.Format("查询行情权限节点异常{0}", ex));
            }

            return iPEndPointDelayMin;
        }

        protected override void HandleNotify(PBNotify response) {
            // Base handling runs first; only the two types below get extra handling.
            base.HandleNotify(response);

            switch (response.NotifyMsgType) {
                case NotifyMsgType.HqLv2ChangeNotifyMsgType:
                    l2PermissionQueue.Enqueue(DateTime.Now);
                    break;
                case NotifyMsgType.MemberSessionKicked:
                    logger.Info("登录被踢下线重新连接行情");
                    // The session id is cleared before Login is called, so the new login does not
                    // start from the kicked session's value.
                    isLogined = false;
                    HsLogin.Instance.loginSidValue = "";
                    HsLogin.Instance.Login();
                    break;
            }
        }
        /// <summary>
        /// Awaiting makes this async void, so the failure branch's re-enqueue happens about 500 ms
        /// after control has returned to the caller.
        /// </summary>
        protected async override void HandleResponse(PBResponse response) {
            base.HandleResponse(response);
            // A successful L2 query is followed by a switch request through the queue.
            if (response.ResponseCode == 0 && response.RequestMsgType == RequestMsgType.Lv2QueryRequestMsgType) {
                l2PermissionQueue.Enqueue(DateTime.Now);
            } else if (response.ResponseCode == 0 && response.RequestMsgType == RequestMsgType.Lv2SwitchRequestMsgType) {
                Lv2SwitchResponse lv2SwitchResponse = response.Payload.Unpack<Lv2SwitchResponse>();
                // Only the string "1" counts as success; any other value re-queues a switch
                // attempt, so attempts repeat until a success reply arrives.
                if (lv2SwitchResponse.Success.Equals("1")) {
                    Lv2SwitchRequestSuccsessEvent?.Invoke(response, null);
                    logger.Info("切换L2权限成功");
                } else {

                    logger.Info("切换L2权限失败");
                    await Task.Delay(500);
                    l2PermissionQueue.Enqueue(DateTime.Now);
                }
            } else if (response.ResponseCode == 10016) {
                // Code 10016 is checked whatever the request type was.
                GALMEZA.Common.AppEvent.OnMemberSessionKicked(this, new System.EventArgs());
            }
        }

        public event EventHandler Lv2SwitchRequestSuccsessEvent;
        /// <summary>
        /// Builds a switch request with the configured id, the current time and the current SID,
        /// and sends it through the base class.
        /// </summary>
        public async Task RequestLv2Permission() {

            logger.Info("切换L2权限请求");
            PBRequest request = new PBRequest() {
                RequestMsgType = RequestMsgType.Lv2SwitchRequestMsgType,
                RequestId = pbRequestId,
                RequestTime = DateTime.Now.GetTime(),
                Sid = HsLogin.Instance.SID,
            };
            await base.SendAsync(request);
        }

    }
}
