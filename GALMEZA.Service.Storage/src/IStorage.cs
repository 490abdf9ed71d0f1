/*
 * Declares the storage operations the service layer expects: saving, removing, editing and listing
 * stock orders per account, reading and adding symbol lists, paging stored error messages, and
 * keeping conditional orders. The interface has no access modifier, so it is internal to this
 * assembly.
 */
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage.Model;
using System.Collections.Generic;




namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// 数据存储接口
    /// </summary>
    interface IStorage
    {
        bool AddStockOrder(StockOrder order,string account);

        bool DelStockOrder(string orderNo);

        bool EditStockOrder(StockOrder order);

        IList<StockOrder> GetStockOrders(string account);

        IList<SymbolInfo> GetSymbols();

        bool AddSymbols(List<SymbolInfo> list);

        void InitSymbols();


        /// <summary>
        /// page and size choose which slice of the results is returned.
        /// </summary>
        IList<ErrorMsg> GetErrorMsg(string account, string platform, int page, int size);

        bool AddErrorMsg(ErrorMsg msg);

        void InitErrorMsg();
        #region 条件单
        /// <summary>
        /// 获取条件单列表
        /// </summary>
        /// <returns></returns>
        List<OpenedStopOrder> QueryOpenedStopOrder(string EntrustId = "");
        /// <summary>
        /// 更新条件单状态
        /// </summary>
        /// <param name="openedStopOrder"></param>
        /// <returns></returns>
        bool UpdateOpenedStopOrder(EntrustPush openedStopOrder);
        /// <summary>
        /// 保存条件单
        /// </summary>
        /// <param name="openedStopOrder"></param>
        /// <returns></returns>
        bool SaveOpenedStopOrder(OpenedStopOrder openedStopOrder);
        #endregion
    }
}
