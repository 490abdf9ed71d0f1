/*
 * Declares a contract for a symbol data service. It has one asynchronous sync call that returns a
 * success flag, and it exposes lookup collections that callers share.
 */
using GALMEZA.Service.Storage.Model;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// SymbolInfos is the only get-only member. Every other collection here has a public setter, so
    /// any consumer may replace it entirely instead of only changing its contents.
    /// </summary>
    public interface ISymbolDataService
    {
        /// <summary>
        /// 股票同步服务
        /// </summary>
        Task<bool> SyncSymbolDataAsync();

        /// <summary>
        /// 产品代码【600050.SH】信息
        /// </summary>
        IEnumerable<SymbolInfo> SymbolInfos { get; }

        /// <summary>
        /// 小数点信息
        /// </summary>
        List<GALMEZA.Service.Storage.Model.PriceUnitInfo> PriceUnitInfos { get; set; }


        /// <summary>
        /// 国内股指期货主力代码，用于股指期货背离
        /// </summary>
        Dictionary<string, string> putStockCodeDic { get; set; }


        /// <summary>
        /// 暂不启用
        /// </summary>
        List<GALMEZA.Service.Storage.Model.ChannelInfo> channelInfos { get; set; }

        /// <summary>
        /// 策略号对应账户
        /// </summary>
        Dictionary<string, GALMEZA.Service.Storage.Model.StrategyNoAccount> strategyNoAccountDic { get; set; }

    }
}
