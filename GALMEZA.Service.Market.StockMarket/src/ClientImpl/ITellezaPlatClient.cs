/*
 * Small client contract with a stop method and a method to refresh the server address and restart.
 */
namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    public interface ITellezaPlatClient
    {
        void RefrashIpAndReStartServer();

        void Stop();
    }
}
