/*
 * Groups an account's position-ratio settings and reports whether any exist.
 */
using System.Collections.Generic;

namespace GALMEZA.Service.ClientModel
{
    public class StockTradeSet
    {
        public List<StockTradePositonRation> stockTradePositonRations { get; set; }

        /// <summary>
        /// 该账户设置的仓位比
        /// </summary>
        public bool haveSetPositionRation
        {
            get {
                // A null list and an empty list both count as not set, so callers need no separate
                // null check.
                return stockTradePositonRations != null && stockTradePositonRations.Count != 0;
            }
        }

        public string account { get; set; } //资金账户
    }
}
