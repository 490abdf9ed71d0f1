/*
 * Pairs a pushed protobuf message with the local time it was received.
 */
namespace GALMEZA.Service.Market.StockMarket.PushMarketDelay
{
    public class PushMessgeTime
    {
        public long clientReciverTime { get; set; }

        public Google.Protobuf.IMessage message { get; set; }
    }
}
