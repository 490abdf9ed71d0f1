using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade.BossModel;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// 虚拟交易
    /// </summary>
    internal interface ITrade : ILogin, ILastError
    {
        Funds GetFunds(out string failure);

        /// <summary>
        /// 持仓合约
        /// </summary>
        /// <param name="failure"></param>
        /// <returns></returns>
        Position[] GetPostions(out string failure);

        /// <summary>
        /// 委托交易
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="volume"></param>
        /// <param name="price"></param>
        /// <param name="buyOrSell"></param>
        /// <param name="type"></param>
        /// <param name="failure"></param>
        /// <returns></returns>
        bool Order(string symbol, int volume, decimal price, BuyOrSell buyOrSell, string type, out string failure);

        /// <summary>
        /// 取消委托交易
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="volume"></param>
        /// <param name="price"></param>
        /// <param name="orderId"></param>
        /// <param name="failure"></param>
        /// <returns></returns>
        bool UnOrder(string symbol, int volume, decimal price, string orderId, out string failure);

        /// <summary>
        /// 可撤单委托项
        /// </summary>
        /// <param name="failure"></param>
        /// <returns></returns>
        Entrust[] GetCancelEntrusts(out string failure);

        /// <summary>
        /// 当前委托项
        /// </summary>
        /// <param name="failure"></param>
        /// <returns></returns>
        Entrust[] GetTodayEntrusts(out string failure);

        /// <summary>
        /// 历史委托项(超过当天的历史委托)
        /// </summary>
        /// <param name="failure"></param>
        /// <returns></returns>
        Entrust[] GetHistoryEntrusts(out string failure);

        /// <summary>
        /// 当天成交项
        /// </summary>
        /// <param name="failure"></param>
        /// <returns></returns>
        Deliver[] GetTodayDeliver(out string failure);

        /// <summary>
        /// 历史成交项
        /// </summary>
        /// <param name="failure"></param>
        /// <returns></returns>
        Deliver[] GetHistoryDeliver(out string failure);
    }
}
