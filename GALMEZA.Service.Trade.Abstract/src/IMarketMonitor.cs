/*
 * Monitors subscribe per symbol through SetTriggerAsync and raise Triggered with each tick's
 * price.
 */
using System;

namespace GALMEZA.Service.Trade.Abstract
{
    public interface IMarketMonitor
    {
        event EventHandler<MarketTriggerEventArgs> Triggered;
        void SetTriggerAsync(string symbol, ITosTrigger trigger);
    }
}
