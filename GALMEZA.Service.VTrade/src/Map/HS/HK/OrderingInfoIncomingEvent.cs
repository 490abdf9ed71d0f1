/*
 * Holds one order's id, price, amount, pair symbol and creation timestamp. The constructor copies
 * its arguments into get-only properties, so the values cannot change after construction.
 */
namespace GALMEZA.Service.VTrade.Map.HS.HK
{
    public class OrderingInfoIncomingEvent
    {
        public string Order_id { get; }

        public double Price { get; }

        public double Amount { get; }

        public string Pair_symbol { get; }

        public long Create_timestamp { get; }

        public OrderingInfoIncomingEvent(string order_id, double price, double amount, string pair_symbol, long create_timestamp)
        {
            Order_id = order_id;
            Price = price;
            Amount = amount;
            Pair_symbol = pair_symbol;
            Create_timestamp = create_timestamp;
        }
    }
}
