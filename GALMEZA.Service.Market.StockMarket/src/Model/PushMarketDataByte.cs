/*
 * Pairs a MessageHeader with the raw bytes of one pushed market message.
 */
using static GALMEZA.Service.Market.StockMarket.ClientImpl.ProtoBufDefinition;

namespace GALMEZA.Service.Market.StockMarket.Model
{
    public class PushMarketDataByte
    {
        public MessageHeader messageHeader { get; set; }
        public byte[] dataBytes { get; set; }

    }
}
