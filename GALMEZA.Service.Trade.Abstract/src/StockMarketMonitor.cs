/*
 * Watches HK stock ticks for conditions. SetTriggerAsync subscribes once per symbol through the
 * shared HsMarket instance, with ReceiveTos as the callback, and stores each certificate in
 * CertDic. ReceiveTos turns every non-Sell tick in a batch into a Triggered event carrying the
 * symbol and price. Dispose unsubscribes every stored certificate.
 */
using GALMEZA.Service.Market;
using GALMEZA.Service.Market.StockMarket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GALMEZA.Service.Model;

namespace GALMEZA.Service.Trade.Abstract
{
    public class StockMarketMonitor : IMarketMonitor, IDisposable
    {
        private IMarketMsg market;
        public event EventHandler<MarketTriggerEventArgs> Triggered;
        private ConcurrentDictionary<string, ISubscribeCert> CertDic = new ConcurrentDictionary<string, ISubscribeCert>();

        public StockMarketMonitor()
        {
            market = HsMarket.Instance;
        }

        /// <summary>
        /// Runs synchronously. It subscribes only when the symbol has no certificate yet, so
        /// repeated calls for one symbol share a single subscription.
        /// </summary>
        public void SetTriggerAsync(string symbol, ITosTrigger trigger)
        {
            if (!CertDic.TryGetValue(symbol, out var cert))
            {
                cert = market.SubscribeMsg(ReceiveTos, MarketType.HK, symbol, MsgType.TOS, cert);
                var addResult = CertDic.TryAdd(symbol, cert);
                // When the add fails, the failure is only logged and the new certificate is not
                // stored.
                if (!addResult)
                {
                    Common.Logs.Logger.Singleton.Info("条件单订阅添加失败.合约:" + symbol);
                }
            }
        }

        private void ReceiveTos(object tos, object _symbol)
        {
            // Each callback delivers a batch, cast to List<Tos>, and each item is handled in turn.
            foreach (Tos item in (List<Tos>)tos)
            {
                // Continue: a Sell tick is skipped and the rest of the batch is still handled.
                if (item.Side == Side.Sell)
                {
                    continue;
                }

                // The symbol arrives as an object and is converted with ToString.
                Triggered.Invoke(this, new MarketTriggerEventArgs(_symbol.ToString(), Convert.ToDecimal(item.Price)));
            }
        }

        public void Dispose()
        {
            foreach (var item in CertDic.Values)
            {
                market.UnsubscribMsg(item);
            }
        }
    }
}
