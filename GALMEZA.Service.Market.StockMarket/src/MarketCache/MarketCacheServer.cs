/*
 * Caches the latest level-2 quote list per symbol in a concurrent dictionary behind a shared
 * Instance, accepting an update only when its first entry has a parsable, non-negative ask price,
 * and reads that first ask price back.
 */
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Service.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GALMEZA.Service.Market.StockMarket.MarketCache
{
    public class MarketCacheServer : IMarketCacheServer
    {
        public static MarketCacheServer Instance { get; } = new MarketCacheServer();

        public ConcurrentDictionary<string, List<L2>> l2Dic { get; set; }

        public MarketCacheServer()
        {
            l2Dic = new ConcurrentDictionary<string, List<L2>>();
        }

        /// <summary>
        /// l2s must be non-empty, since l2s[0] is read first. An update whose top ask is missing,
        /// unparsable or negative is dropped and the cached list stays. TryUpdate replaces only if
        /// the entry still equals the list just read, so a concurrent change in between wins.
        /// </summary>
        public void AddOrUpdataL2Dic(string symbol, List<L2> l2s)
        {
            if (l2s[0].AskPrice != null && float.TryParse(l2s[0].AskPrice, out var askL1Price) && askL1Price >= 0)
            {
                if (l2Dic.TryGetValue(symbol, out var l2) == true)
                    l2Dic.TryUpdate(symbol, l2s, l2);
                else
                    l2Dic.TryAdd(symbol, l2s);
            }
        }

        /// <summary>
        /// Returns 0 when the symbol is not cached or its top ask can't be parsed or is negative; a
        /// cached AskPrice of "12.5" gives 12.5f.
        /// </summary>
        public float GetL2SellLevel1(string symbol)
        {
            float askL1Price = 0;
            if (l2Dic.TryGetValue(symbol, out var l2))
            {
                if(l2[0].AskPrice != null && float.TryParse(l2[0].AskPrice, out var askL1Price1) && askL1Price1 >= 0)
                    askL1Price = float.Parse(l2[0].AskPrice);
            }
            return askL1Price;
        }
    }
}
