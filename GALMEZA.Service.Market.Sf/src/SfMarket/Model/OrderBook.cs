/*
 * One price level of a book: the price as an int, the total quantity and the number of orders.
 */
namespace GALMEZA.Service.SfMarket.Model
{
    public class OrderBook
    {
        //
        // 摘要:
        //     价格
        public int price { get; set; }
        //
        // 摘要:
        //     汇总数量
        public int quantity { get; set; }
        //
        // 摘要:
        //     笔数
        public int orderCount { get; set; }
    }
}
