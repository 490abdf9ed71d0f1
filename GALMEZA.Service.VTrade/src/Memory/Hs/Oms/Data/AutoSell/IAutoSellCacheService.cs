using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace GALMEZA.Service.VTrade.Memory.Hs.Oms.Data.AutoSell
{
    public interface IAutoSellCacheService
    {
        #region 缓存的自动止盈/损记录
        /// <summary>
        /// 缓存的自动止盈/损记录
        /// </summary>
        List<AutoSellRecord> autoSellRecords { get; set; }

        /// <summary>
        /// 下单请求时更新/增加自动止盈/损记录
        /// </summary>
        /// <param name="autoSellOrder"></param>
        /// <returns>是否成功</returns>
        bool AddORUpdataAutoSellRecordByOrderRequset(AutoSellOrder autoSellOrder);
        /// <summary>
        /// 下单响应时更新/增加自动止盈/损记录
        /// </summary>
        /// <param name="autoSellOrder"></param>
        /// <returns></returns>
        Task AddORUpdataAutoSellRecordByOrderResponse(AutoSellOrder autoSellOrder);

        /// <summary>
        /// 推送时更新/增加自动止盈/损记录
        /// </summary>
        /// <param name="autoSellOrder"></param>
        /// <returns></returns>
        Task AddORUpdataAutoSellRecordByPush(AutoSellRecord autoSellOrder);

        /// <summary>
        /// 拉取时更新/增加自动止盈/损数据
        /// </summary>
        /// <param name="autoSellRecords"></param>
        /// <returns></returns>
        Task AddORUpdataAutoSellRecordsByPull(List<AutoSellRecord> autoSellRecords);

        /// <summary>
        /// 添加改价编辑中的自动止盈记录
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <param name="autoSellPrice"></param>
        void AddAutoSellStockEditingDic(int entrustNo, decimal autoSellPrice);

        /// <summary>
        /// 移除改价编辑中的自动止盈记录
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <param name="isFromSelf">是否是编辑中移除，默认是</param>
        void RemoveAutoSellStockEditingDic(int entrustNo, bool isFromSelf = true);

        /// <summary>
        /// 正在自动止盈/损编辑的成功改价记录键值对，key:entrustNo, value:newPrice
        /// </summary>
        ConcurrentDictionary<int, decimal> autoSellStockEditingDic { get; set; }

        /// <summary>
        /// 成功自动止盈/损记录集合
        /// </summary>
        ConcurrentDictionary<int, AutoSellOrder> autoSellStockReportingDic { get; set; }

        /// <summary>
        /// 获取替代择时自动止盈Txt创建时保存的自动止盈价格 默认创建时委托价格的5%
        /// </summary>
        /// <param name="entrutNo"></param>
        /// <returns></returns>
        decimal GetInitTxtAutoSellPrice(string entrutNo);

        /// <summary>
        /// 委托是否处于自动止盈状态
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        AutoSellStatus GetAutoSellStatus(string entrustNo);

        /// <summary>
        /// 移除被撤单的本地自动止盈
        /// </summary>
        /// <param name="cancelList">撤单集合</param>
        void RemoveAutoSellDicByCancelList(List<Entrust> cancelList);

        /// <summary>
        /// 成功自动止盈/损记录集合
        /// </summary>
        ConcurrentDictionary<string, AutoSellRecord> autoSellStockReportedDic { get; set; }

        #endregion
    }
}
