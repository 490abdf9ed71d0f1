using System.Collections.Generic;
using System.Threading.Tasks;
using GALMEZA.Service.Model;

namespace GALMEZA.Service.VTrade.Memory.Hs.Oms.Data
{
    /// <summary>
    /// 交易缓存服务接口
    /// </summary>
    public interface ITradeCacheService
    {
        #region 交易数据属性
        /// <summary>
        /// 委托列表
        /// </summary>
        List<Entrust> entrusts { get; }

        /// <summary>
        /// 可撤单列表
        /// </summary>
        List<Entrust> canCancelEntrusts { get; }

        /// <summary>
        /// 成交列表
        /// </summary>
        List<Deliver> delivers { get; }
        #endregion

        #region 方法
        /// <summary>
        /// 更新委托集合
        /// </summary>
        /// <param name="inComeData"></param>
        Task UpdataEntrusts(List<Entrust> inComeData);
        /// <summary>
        /// 增加/更新委托
        /// </summary>
        /// <param name="entrust"></param>
        Task UpdataEntrust(Entrust entrust);

        /// <summary>
        /// L2上传图片获取的委托
        /// </summary>
        Entrust l2SelectEntrust { get; set; }

        /// <summary>
        /// tradeInfo中最新选择的委托
        /// </summary>
        Entrust tradeInfoSelectEntrust { get; set; }
        #endregion
    }
}
