/*
 * Defines a market client that can be started and stopped, reports whether its connection is up,
 * and signals responses that arrive without a payload.
 */
using GALMEZA.Service.Market.StockMarket.Model;
using System;

namespace GALMEZA.Service.Market.StockMarket.ClientAbstract
{
    public interface ITellezaClient: IMarketService
    {
        bool Connected { get; }
        void Start();
        void Stop();
        event EventHandler payloadResponseNullEvent;
    }
}
