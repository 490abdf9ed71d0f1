using GALMEZA.Service.Market;
using GALMEZA.Service.Market.FuturesMarket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.Trade.Abstract
{
    /// <summary>
    /// Subscribes to futures ticks once per symbol and raises Triggered for each tick with a side (not SideType.Not).
    /// </summary>
    public class FuturesMarketMonitor : IMarketMonitor, IDisposable
    {
        private IFuturesMarketService futuresMarketService;
        public event EventHandler<MarketTriggerEventArgs> Triggered;
        private ConcurrentDictionary<string, ISubscribeCert> CertDic = new ConcurrentDictionary<string, ISubscribeCert>();
        public FuturesMarketMonitor(IFuturesMarketService futuresMarketService)
        {
            this.futuresMarketService = futuresMarketService;
        }
        /// <summary>
        /// async void; subscription errors are logged rather than surfaced to the caller. Two concurrent calls
        /// for a new symbol can both subscribe; the second add then fails and is logged.
        /// </summary>
        public async void SetTriggerAsync(string symbol, ITosTrigger trigger)
        {
            if (!CertDic.TryGetValue(symbol,out var cert))
            {
                try
                {
                    cert = await futuresMarketService.SubscribeTosAsync(new TosSubscribe((_symbol, _data) =>
                    {
                        // Ticks without a side (SideType.Not) are dropped and never evaluated.
                        if(_data.Side == FutureMarket.Protubuf.SideType.Not)
                        {
                            return;
                        }
                        // Throws if nothing has subscribed to Triggered.
                        Triggered.Invoke(this, new MarketTriggerEventArgs(_symbol, Convert.ToDecimal(_data.Price)));
                    }, cert, new[] { symbol }));
                }
                catch (Exception ex)
                {
                    Common.Logs.Logger.Singleton.Error("条件单订阅失败.合约:" + symbol, ex);
                    return;
                }

                var addResult = CertDic.TryAdd(symbol, cert);
                if (!addResult)
                {
                    Common.Logs.Logger.Singleton.Info("条件单订阅添加失败.合约:" + symbol);
                }
            }
        }
        public void Dispose()
        {
            foreach(var item in CertDic.Values)
            {
                // Unsubscribe is not awaited.
                futuresMarketService.UnsubscribeAsync(item);
            }
        }
    }
}
