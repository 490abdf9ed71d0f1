/*
 * Holds a subscribe or unsubscribe request type and the stock symbols it covers.
 */
using System.Collections.Generic;

namespace GALMEZA.Service.Market.Sf.Model
{
    public class StockSubPayload
    {
        public SfMarketRequestType requestType { get; set; }
        public List<string> subStocks { get; set; }
    }
}
