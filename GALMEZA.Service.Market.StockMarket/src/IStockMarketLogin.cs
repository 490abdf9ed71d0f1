/*
 * Exposes a read-only Token string used for market login.
 */
namespace GALMEZA.Service.Market.StockMarket
{
    public interface IStockMarketLogin
    {
      string Token { get; }

    }
}
