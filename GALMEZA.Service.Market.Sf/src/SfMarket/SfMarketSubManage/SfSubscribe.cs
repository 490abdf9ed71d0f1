/*
 * Holds one subscription: its subId, request id, stock code, request type and the callback to
 * invoke. The subId is the identity SfMarketSubManageServer uses to reject duplicates and to
 * remove entries within a key.
 */
using GALMEZA.Service.Market.Sf.Model;
using System;

namespace GALMEZA.Service.SfMarket.SfMarketSubManage
{
    public class SfSubscribe
    {
        public string subId { get; set; }
        public string requestId { get; set; }
        public string stockCode { get; set; }
        public Action<object, object> action { get; set; }
        public SfMarketRequestType sfMarketRequestType { get; set; }
        /// <summary>
        /// Note that the request type comes before the callback in the argument order.
        /// </summary>
        public SfSubscribe(string subId, string requestId, string stockCode, SfMarketRequestType sfMarketRequestType, Action<object, object> action)
        {
            this.subId = subId;
            this.requestId = requestId;
            this.stockCode = stockCode;
            this.action = action;
            this.sfMarketRequestType = sfMarketRequestType;
        }
    }
}
