/*
 * Stock code and side of one boss cancelable order; stockCode keys BossCanCancelStockCache.
 */
namespace GALMEZA.Service.ProOmsMiddle.Model
{
    public class BossCanCancelStock
    {
        public string stockCode { get; set; }
        public int side { get; set; }
    }
}
