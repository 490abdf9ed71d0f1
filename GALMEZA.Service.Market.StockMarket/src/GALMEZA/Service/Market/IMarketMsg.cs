/*
 * Market news and chart service contract. One-shot fetches deliver results through an
 * Action<object, object> callback. SubscribeMsg returns a certificate that must be kept for
 * UnsubscribMsg; passing an existing certificate adds symbols to that subscription. It also
 * exposes the subscription client it uses and two concurrent string-keyed caches, one of decimals
 * and one of HKStockInfo.
 */
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.ClientAbstract;
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using System;
using System.Collections.Concurrent;

namespace GALMEZA.Service.Market
{
    /// <summary>
    /// 资讯消息推送服务
    /// </summary>
    public interface IMarketMsg
    {
        /// <summary>
        /// 拉取一次股票资讯
        /// </summary>
        /// <param name="action">回调方法</param>
        /// <param name="area">市场</param>
        /// <param name="symbol">股票code</param>
        void GetMsg(Action<object, object> action, MarketType area, string symbol, MsgType type);

        /// <summary>
        /// 订阅股票资讯
        /// <para>注意：一定要把返回的ISubscribeCert保留以备Unsubscribe调用</para>
        /// </summary>
        /// <param name="action">订阅回调</param>
        /// <param name="symbols">股票列表</param>
        /// <param name="cert">执行者为已订阅过的用户，订阅令牌。若该参数不为null则执行追加订阅</param>
        /// <returns>cert 该用户订阅的令牌 取消订阅时该标识</returns>
        ISubscribeCert SubscribeMsg(Action<object, object> action, MarketType area, string symbols, MsgType type, ISubscribeCert cert = null);

        /// <summary>
        /// 拉取一次k线
        /// </summary>
        /// <param name="action">回调方法</param>
        /// <param name="area">市场</param>
        /// <param name="symbol">股票code</param>
        /// <param name="type">k线类型</param>
        /// <param name="SymbolType">股票类型：美股1 石油2 基金个股3</param>
        /// <param name="fqType">复权类型</param>
        /// <param name="limit">k线数量</param>
        /// <param name="offset">k线时间(左开右闭)格式201805252100</param>
        void GetChartMsg(Action<object, object> action, MarketType area, string symbol, MsgType type, int SymbolType, FqType fqType = FqType.Prev, int limit = 0, int offset = 0);

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="cert">订阅该用户订阅的令牌</param>
        void UnsubscribMsg(ISubscribeCert cert);

        /// <summary>
        /// 基本面市值数据缓存
        /// </summary>

        ConcurrentDictionary<string, decimal> tosCachDic { get; set; }

        /// <summary>
        /// 订阅客户端
        /// </summary>
        ITellezaSubscribeClient subscribeClient { get; set; }
        /// <summary>
        /// Concurrent cache of HKStockInfo keyed by string. The property is settable, so callers
        /// can replace the whole dictionary, and code still holding the old reference keeps seeing
        /// the previous instance.
        /// </summary>
        ConcurrentDictionary<string, HKStockInfo> basicDataCachDic { get; set; }
    }
}
