using System;

namespace GALMEZA.Service.VTrade.TradeMonit
{
    /// <summary>
    /// 推送数据的监控
    /// </summary>
    public class TradePushMonit
    {
        /// <summary>
        /// 响应  数据类型
        /// </summary>
        public int responseType { get; set; }

        /// <summary>
        /// 委托Id标记
        /// </summary>
        public string entrustId { get; set; }

        /// <summary>
        /// 交易方式  1 买入  2卖出
        /// </summary>
        public int side { get; set; }

        /// <summary>
        /// 委托证券代码
        /// </summary>
        public string stockCode { get; set; }

        /// <summary>
        /// 响应委托状态
        /// </summary>
        public int entrustStatus { get; set; }

        /// <summary>
        /// 延时数据
        /// </summary>
        public double delaySeconds { get; set; }

        /// <summary>
        /// 中心的委托时间
        /// </summary>
        public DateTime entrustTime { get; set; }

        /// <summary>
        /// 成交时间s
        /// </summary>
        public DateTime transactTime { get; set; }

        /// <summary>
        /// 客户端被服务的时间
        /// </summary>
        public DateTime clientRecieverTime { get; set; }
    }
}
