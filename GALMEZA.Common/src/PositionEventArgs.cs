/*
 * Event payload for AppEvent.PositionSelected, describing a clicked position by symbol, price,
 * volume and side.
 */
using System;

namespace GALMEZA.Common
{
    public class PositionEventArgs : System.EventArgs
    {
        public string Symbol { set; get; }
        public decimal Price { set; get; }
        public int Volume { set; get; }
        public int Side { set; get; }

        public string SideDesc
        {
            get
            {
                // Side 1 gives the buy text; every other value, including 0 and 2, gives the sell
                // text.
                return Side == 1 ? "买" : "卖";
            }
        }

        public PositionEventArgs(String symbol, decimal price, int vol, int side)
        {
            Symbol = symbol;
            Price = price;
            Volume = vol;
            Side = side;
        }
    }
}
