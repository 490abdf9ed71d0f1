/*
 * Stock code and long quantity of one boss position; stockCode keys BossPositionStockCache.
 */
namespace GALMEZA.Service.ProOmsMiddle.Model
{
    public class BossPositionStock
    {
        public string stockCode { get; set; }
        public int longQty { get; set; }
    }

}
