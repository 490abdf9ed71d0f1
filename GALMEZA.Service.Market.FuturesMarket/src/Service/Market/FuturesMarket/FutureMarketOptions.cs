/*
 * Holds the two network endpoints the futures-market service needs, one for queries and one for
 * subscriptions.
 */
using System.Net;

namespace GALMEZA.Service.Market.FuturesMarket
{
    public class FutureMarketOptions
    {
        /// <summary>
        /// 请求地址
        /// </summary>
        public IPEndPoint QueryHost { get; set; }

        /// <summary>
        /// 订阅地址
        /// </summary>
        public IPEndPoint SubscibeHost { get; set; }
    }
}
