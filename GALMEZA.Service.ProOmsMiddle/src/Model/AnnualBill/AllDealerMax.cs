/*
 * Four maximum values grouped as one object and nested in AnnualBillM through allDealerMax.
 */
namespace GALMEZA.Service.ProOmsMiddle.Model.AnnualBill
{
    public class AllDealerMax
    {
        
        public decimal OneTradeMaxProfit { get; set; }
        public int MaxTradeCount { get; set; }
        public decimal MaxBalance { get; set; }
        public decimal MaxProfitRate { get; set; }
        
    }
}
