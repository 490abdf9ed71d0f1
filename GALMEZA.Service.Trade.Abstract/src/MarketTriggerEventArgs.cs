/*
 * Immutable symbol and price of one tick, raised by the market monitors and compared against
 * trigger prices in ConditionModel.
 */
using System;

namespace GALMEZA.Service.Trade.Abstract
{
    public class MarketTriggerEventArgs : EventArgs
    {
        public string Symbol { get; }
        public decimal Price { get; }
        public MarketTriggerEventArgs(string symbol, decimal price)
        {
            Symbol = symbol;
            Price = price;
        }
    }
}
