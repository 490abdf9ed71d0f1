/*
 * Annual statistics for one account, kept as a flat data record with no behavior.
 * IProOmsMiddleServerIo exposes one instance next to a haveAnnualBill flag. Totals and counts sit
 * beside per-stock extremes, each spread over separate code, name and amount properties. Per-day
 * extremes are each kept as a date string and a value. Two nested members add a comparison object
 * and per-stock profit rows.
 */
using System.Collections.Generic;

namespace GALMEZA.Service.ProOmsMiddle.Model.AnnualBill
{
    public class AnnualBillM
    {
        public int Id { get; set; }
        public int Boss_Account_Id { get; set; }
        public string Account { get; set; }
        public int DayCount { get; set; }
        public decimal Balance { get; set; }
        public int TradeCount { get; set; }
        public int TradeStockCount { get; set; }
        public int AvgDayTradeCount { get; set; }
        public decimal AllProfit { get; set; }
        public string MaxTradeCountStock { get; set; }
        public int MaxTradeCountStockCount { get; set; }
        public string MaxProfitStock { get; set; }
        public decimal MaxProfitStockBalance { get; set; }
        public string MaxBalanceStock { get; set; }
        public decimal MaxBalanceStockBalance { get; set; }
        public string MaxLossStock { get; set; }
        public decimal MaxLossStockBalance { get; set; }
        /// <summary>
        /// Dates are plain strings, so their format is whatever the producer writes; nothing in
        /// this class parses them.
        /// </summary>
        public string DayMaxProfitDate { get; set; }
        public decimal DayMaxProfitBalance { get; set; }
        public string DayFirstMaxProfitDate { get; set; }
        public decimal DayFirstMaxProfitBalance { get; set; }
        public string DayMaxLossDate { get; set; }
        public decimal DayMaxLossBalance { get; set; }
        public string DayFirstMaxLossDate { get; set; }
        public decimal DayFirstMaxLossBalance { get; set; }
        public string DayMaxTradeCountDate { get; set; }
        public int DayMaxTradeCount { get; set; }
        public string DayMaxBalanceDate { get; set; }
        public decimal DayMaxBalance { get; set; }
        public string DayMaxProfitRateDate { get; set; }
        /// <summary>
        /// Unlike the decimal amounts around it, this rate is a string, while YearAvgProfitRate
        /// below is a decimal.
        /// </summary>
        public string DayMaxProfitRate { get; set; }
        public string MaxTradeCountStockName { get; set; }
        public string MaxProfitStockName { get; set; }
        public string MaxBalanceStockName { get; set; }
        public string MaxLossStockName { get; set; }
        public string OneTradeMaxProfitDate { get; set; }
        public decimal OneTradeMaxProfit { get; set; }

        public decimal YearAvgProfitRate { get; set; }
        public int ProfitUpTradeCount { get; set; }
        public int CloseTradeCount { get; set; }
        /// <summary>
        /// Neither nested member has an initializer, so both stay null until set.
        /// </summary>
        public AllDealerMax allDealerMax { get; set; }
        public List<AccountStockProfit> accountStockProfits { get; set; }
    }
}
