/*
 * Holds a fixed lookup table of instrument types, built once when the class is first used and
 * keyed by each type's code written as a string. Symbol loading checks every feed row's type code
 * against these keys, drops rows whose code has no entry (there is no 10008 entry, for example),
 * and attaches the matching SymbolType to the rest.
 */
using System.Collections.Generic;
using GALMEZA.Service.Storage.Model;

namespace GALMEZA.Service.Storage.Dict
{
    public class SymbolDict
    {
        /// <summary>
        /// Public and writable. Callers index it with the code text as it arrives, so each key must
        /// equal its entry's Code in string form.
        /// </summary>
        public static Dictionary<string, SymbolType> DictSymbolType;
        static SymbolDict()
        {
            InitSymbolType();
        }

        private static void InitSymbolType()
        {
            DictSymbolType = new Dictionary<string, SymbolType>();
            DictSymbolType.Add("10000", new SymbolType { Code = 10000, Name = "香港股票", Icon = "icon_stock",Market = "HK",TradeChannel = ETradeChannel.HS});
            DictSymbolType.Add("10001", new SymbolType { Code = 10001, Name = "香港指数", Icon = "icon_stock",Market = "HK" ,TradeChannel = ETradeChannel.HS});
            DictSymbolType.Add("10002", new SymbolType { Code = 10002, Name = "港股ETF", Icon = "icon_stock", Market = "HK", TradeChannel = ETradeChannel.HS });
            DictSymbolType.Add("10003", new SymbolType { Code = 10003, Name = "港股窝轮", Icon = "icon_stock", Market = "HK", TradeChannel = ETradeChannel.HS });
            DictSymbolType.Add("10004", new SymbolType { Code = 10004, Name = "港股牛熊证", Icon = "icon_stock", Market = "HK", TradeChannel = ETradeChannel.HS });
            DictSymbolType.Add("10005", new SymbolType { Code = 10005, Name = "港股债券", Icon = "icon_stock", Market = "HK", TradeChannel = ETradeChannel.HS });
            DictSymbolType.Add("10006", new SymbolType { Code = 10006, Name = "港股行业板块", Icon = "icon_stock", Market = "HK", TradeChannel = ETradeChannel.HS });
            DictSymbolType.Add("10007", new SymbolType { Code = 10007, Name = "港股概念板块", Icon = "icon_stock", Market = "HK", TradeChannel = ETradeChannel.HS });
            // During sync, rows with 10009 and 11000 are removed from the stock feed's list.
            // Futures entries get the 11000 type from the futures service instead.
            DictSymbolType.Add("10009", new SymbolType { Code = 10009, Name = "恒指当月期货", Icon = "icon_stock",Market = "HK",TradeChannel = ETradeChannel.HS});
            DictSymbolType.Add("11000", new SymbolType { Code = 11000, Name = "港股期货", Icon = "icon_futures", Market = "HK", TradeChannel = ETradeChannel.JX });
           
        }
    }
}
