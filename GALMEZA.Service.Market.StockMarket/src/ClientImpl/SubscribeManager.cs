/*
 * Specializes the shared protocol subscription base for protobuf messages and Subscribe entries,
 * adding nothing beyond the base constructor.
 */
using Google.Protobuf;
using GALMEZA.Service.Market.Abstract;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    /// <summary>
    /// 订阅管理者
    /// </summary>
    internal class SubscribeManager : ProtocolSubManagerBase<IMessage, Subscribe>
    {
        public SubscribeManager() : base()
        {
        }
    }
}
