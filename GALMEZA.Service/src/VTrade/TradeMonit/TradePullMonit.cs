using GALMEZA.Service.Model;
using System;

namespace GALMEZA.Service.VTrade.TradeMonit
{
    /// <summary>
    /// 拉取的请求列表数据
    /// </summary>
    public class TradePullMonit
    {
        /// <summary>
        /// 请求 数据类型
        /// </summary>
        public int requestType { get; set; }

        /// <summary>
        /// 请求时间
        /// </summary>
        public DateTime requestTime { get; set; }

        /// <summary>
        /// 服务器响应时间
        /// </summary>
        public DateTime responseTime { get; set; }

        /// <summary>
        /// 是否响应  0未响应  1 已响应
        /// </summary>
        public int haveResponse { get; set; }

        /// <summary>
        /// 请求到响应的时间 单位 秒 
        /// </summary>
        public double delaySeconds { get; set; }

        /// <summary>
        /// 请求数据字符串
        /// </summary>
        public string requestDataStr { get; set; }

        /// <summary>
        /// 客户端的请求委托Id
        /// </summary>
        public string requestId { get; set; }

        /// <summary>
        /// oms的委托Id
        /// </summary>
        public string entrustId { get; set; }
    }
}
