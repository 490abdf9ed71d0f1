/*
 * Event payload for the Lv2 stock and futures selection events in AppEvent, carrying a symbol and
 * a price.
 */
using System;

namespace GALMEZA.Common
{
    public class StockTradeEventArgs : System.EventArgs
    {
        public string Symbol { set; get; }
        public decimal Price { set; get; }

        public StockTradeEventArgs(String symbol, decimal price)
        {
            Symbol = symbol;
            Price = price;
        }
    }
}
