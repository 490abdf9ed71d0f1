/*
 * Binds the generic subscription manager base to PushMarketData messages and SubscribeBase
 * subscriptions.
 */
using GALMEZA.FutureMarket.Protubuf.Rpc;
using GALMEZA.Service.Market.Abstract;

namespace GALMEZA.Service.Market.FuturesMarket.ClientImpl
{
    class SubscribeManager : ProtocolSubManagerBase<PushMarketData, SubscribeBase>
    {
        public SubscribeManager() : base()
        {
        }
    }
}
