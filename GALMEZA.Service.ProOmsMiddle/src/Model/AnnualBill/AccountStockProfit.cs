/*
 * Total profit for one stock under one boss and dealer account pair, carried in
 * AnnualBillM.accountStockProfits.
 */
namespace GALMEZA.Service.ProOmsMiddle.Model.AnnualBill
{
    public class AccountStockProfit
    {
        public int boss_account_id { get; set; }
        public int dealer_account_id { get; set; }
        public string stock_code { get; set; }
        public string stock_name { get; set; }
        public decimal profit_all { get; set; }
    }
}
