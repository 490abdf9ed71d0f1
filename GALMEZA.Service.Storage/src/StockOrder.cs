/*
 * Mutable holder for one stock order's code, side, prices, quantities and status flags, plus a
 * computed percentage change of the newest price against cost.
 */
namespace GALMEZA.Service.Storage
{
    public class StockOrder
    {
        public string StockCode { get; set; }
        public string OrderType { set; get; }
        public string OrderNo { set; get; }
        public string BuyOrSell { set; get; }
        public decimal Price { set; get; }
        public double Ratio { set; get; }
        public decimal CostPrice { set; get; }
        public int StockNum { set; get; }
        public bool IsCreate { set; get; }
        public bool IsOrder { set; get; }
        public decimal NewestPrice { set; get; }

        public string AssetBalanceRatio
        {
            get
            {
                string result = string.Empty;
                // A cost price of zero or below gives an empty string, so the division below never
                // runs with a zero divisor.
                if (this.CostPrice > decimal.Zero)
                {
                    // Example: cost 10 and newest 11.5 give (1.5 / 10) * 100 = 15, formatted
                    // "15.00"; a third decimal shows only when it is nonzero.
                    result = string.Format("{0}", ((this.NewestPrice - this.CostPrice) / this.CostPrice * 100).ToString("0.00#"));
                }
                return result;
            }
        }
        public int Level { get; set; }
        public int ConditionStockNum { get; set; }
        public string CreateTime { set; get; }
        public string State { set; get; }
        public bool IsStart { set; get; }
    }
}
