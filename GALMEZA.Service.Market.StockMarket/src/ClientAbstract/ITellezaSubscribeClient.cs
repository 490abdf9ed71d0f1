/*
 * Subscription client contract: Subscribe returns a certificate that is later passed to
 * Unsubscribe to cancel that same subscription. The subscription manager property and
 * ReSubscribeAll are declared alongside.
 */
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using System.Collections.Concurrent;

namespace GALMEZA.Service.Market.StockMarket.ClientAbstract
{
    public interface ITellezaSubscribeClient : ITellezaClient
    {
        /// <summary>
        /// 订阅
        /// </summary>
        ISubscribeCert Subscribe(Subscribe subscribe, MsgType msgType);

        void Unsubscribe(ISubscribeCert cert);

        SubscribeManager2 subscribeManager2 { get; set; }

        void ReSubscribeAll();
    }
}
