/*
 * Declares a contract exposing a thread-safe PushMessgeTime queue plus settable string, flag and
 * millisecond-count settings.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using GALMEZA.Service.Storage;
namespace GALMEZA.Service.Market.StockMarket.PushMarketDelay
{
    public interface IPushMarketDelayServer
    {
        /// <summary>
        /// Read-only so implementers own the queue instance, while callers may enqueue and dequeue
        /// concurrently.
        /// </summary>
        ConcurrentQueue<PushMessgeTime> pBNotifyQueue { get; }


        string clientVersion { get; set; }

        string subClientServerIp { get;  set; }
        bool isUploadDelayMarket { get; set; }

        long minDelayUpMillSecconds { get; set; }
    }
}
