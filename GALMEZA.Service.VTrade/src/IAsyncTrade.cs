/*
 * Declares a task-based version of the virtual trading operations (funds, positions, placing and
 * cancelling orders, entrust and deliver queries); login and error retrieval are inherited, and
 * the interface is marked obsolete.
 */
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade.BossModel;
using System.Threading.Tasks;

namespace GALMEZA.Service.VTrade
{
    [System.Obsolete]
    public interface IAsyncTrade : ILogin, ILastError
    {
        /// <summary>
        /// No method here returns failure text; the inherited GetLastError is the only error
        /// channel this interface declares.
        /// </summary>
        Task<Funds> GetFundsAsync();

        Task<Position[]> GetPostionsAsync();

        Task<bool> OrderAsync(string symbol, int volume, decimal price, BuyOrSell buyOrSell, string type);

        Task<bool> UnOrderAsync(string symbol, int volume, decimal price, string orderId);

        Task<Entrust[]> GetCancelEntrustsAsync();

        Task<Entrust[]> GetTodayEntrustsAsync();

        Task<Entrust[]> GetHistoryEntrustsAsync();

        Task<Deliver[]> GetTodayDeliverAsync();

        Task<Deliver[]> GetHistoryDeliverAsync();
    }
}
