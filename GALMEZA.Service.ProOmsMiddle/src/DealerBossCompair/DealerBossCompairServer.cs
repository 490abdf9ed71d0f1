/*
 * Every minute, checks whether each stock in the dealer's cached positions and cancelable orders
 * also appears in the matching boss-side dictionary. If any stock is missing, the full dealer list
 * is resent through the manage server. A thread-pool timer drives DealerBossCompairRefrush, which
 * runs the position check and then the cancelable-order check. Both checks only read the shared
 * data cache server.
 */
using GALMEZA.Common.Logs;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleDataCache;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace GALMEZA.Service.ProOmsMiddle.DealerBossCompair
{
    public class DealerBossCompairServer : IDealerBossCompairServer
    {
        private readonly IProOmsMiddleManageServer proOmsMiddleManageServer;
        private readonly IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer;
        /// <summary>
        /// Keeping the timer in a field keeps it reachable; an unreferenced System.Threading.Timer
        /// can be garbage collected and stop firing.
        /// </summary>
        private Timer Timer;

        public DealerBossCompairServer(IProOmsMiddleManageServer proOmsMiddleManageServer, IProOmsMiddleDataCacheServer proOmsMiddleDataCacheServer)
        {
            this.proOmsMiddleManageServer = proOmsMiddleManageServer;
            this.proOmsMiddleDataCacheServer = proOmsMiddleDataCacheServer;
            // The first tick comes after 10 seconds, then one every 60 seconds; callbacks run on
            // thread-pool threads, so a pass lasting over a minute can overlap the next.
            this.Timer = new Timer(new TimerCallback(DealerBossCompairRefrush), null, 10000, 60000);
        }

        private void DealerBossCompairRefrush(object state)
        {
            // An exception in the position check skips the cancelable-order check for this tick;
            // both run again on the next tick.
            try
            {
                DealerBossCompairPositon();
                DealerBossCompairCanCancelList();
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error(string.Format("对比交易员boss数据异常:{0}", ex));
            }
        }

        //持仓对比
        private void DealerBossCompairPositon()
        {
            List<HscPositin> dealerMiddelPositions = proOmsMiddleDataCacheServer.dealerMiddelPositionCache.GetData();
            if (dealerMiddelPositions != null)
            {
                foreach (var item in dealerMiddelPositions)
                {
                    // Example: the dealer holds A and B, and the boss dictionary has only A; B
                    // misses, so the whole list [A, B] is sent once and the loop stops. An empty
                    // or null list sends nothing.
                    if (!proOmsMiddleDataCacheServer.bossPositionStockCache.bossPositionStocksDic.ContainsKey(item.stockCode))
                    {
                        proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.position, dealerMiddelPositions, null);
                        return;
                    }
                }
            }
        }

        //可撤单对比
        private void DealerBossCompairCanCancelList()
        {
            List<HscEntrust> dealerMiddelCanCancels = proOmsMiddleDataCacheServer.dealerMiddelCanCancelCache.GetData();
            if (dealerMiddelCanCancels != null)
            {
                foreach (var item in dealerMiddelCanCancels)
                {
                    if (!proOmsMiddleDataCacheServer.bossCanCancelStockCache.bossCanCancelStocksDic.ContainsKey(item.stockCode))
                    {
                        proOmsMiddleManageServer.SendDataToOmsMiddle(OmsMiddleRequestType.canCancelEntrusts, dealerMiddelCanCancels, null);
                        return;
                    }
                }
            }
        }
    }
}
