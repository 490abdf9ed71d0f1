/*
 * Holds the signing key and socket-init settings that a Telleza TCP client sends to the server.
 */
namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public class TellezaTcpOption
    {
        public byte[] Signkey { get; set; }

        public string SellClient { get; set; }

        public string SellChannel { get; set; }

        public int AppType { get; set; }
    }
}
