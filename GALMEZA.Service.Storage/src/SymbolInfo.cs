using GALMEZA.Service.Storage.Model;
using System;

namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// A tradable symbol with pinyin search keys, lot size and last trading day.
    /// </summary>
    public class SymbolInfo
    {
        /// <summary>
        /// Gets or sets the Symbol Market Code
        /// </summary>
        public int MarketCode { get; set; }

        /// <summary>
        /// Gets or sets the Symbol Symbol
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Gets or sets the Symbol Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Symbol Pinyin Name
        /// </summary>
        public string Pinyin { get; set; }

        /// <summary>
        /// Gets or sets the Symbol PyInitials
        /// </summary>
        public string PyInitials { get; set; }

        /// <summary>
        /// Gets or sets the Symbol LotSize
        /// </summary>
        public int LotSize { get; set; }

        /// <summary>
        /// Gets or sets the Symbol Type
        /// </summary>
        public SymbolType SymbolType { get; set; }

        /// <summary>
        /// Gets or sets the Symbol LastTradingDay
        /// </summary>
        public DateTime LastTradingDay { get; set; }

    }
}
