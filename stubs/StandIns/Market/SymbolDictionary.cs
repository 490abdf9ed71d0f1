// Stand-in for H7, the symbol dictionary (Renvavan_HQR_URL; 022 SymbolDataService.GetHKStockInfo): a GET returns
// {"data":[[symbol, typeCode, name, lotSize, shares, pinyin, initials], ...]} for the stocks of MarketData.
using System.Linq;

namespace StandIns.Market
{
    internal static class SymbolDictionary
    {
        public static void Start(int port)
        {
            HttpHost.Start("H7 symbol dictionary", port, (request, body) => HttpReply.Json(new
            {
                data = MarketData.Stocks.Select(s => new object[] { s.Code, s.Type, s.Name, s.Lot.ToString(), s.Shares.ToString(), s.Pinyin, s.Initials }).ToArray()
            }));
        }
    }
}
