/*
 * Declares the contract for sending a request code and payload to the middle office, with an
 * optional two-argument callback.
 */
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.TradeModel.Hs.Oms;
using System;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage
{
    /// <summary>
    /// Alias names in the request enum share wire codes, so either name sends the same request.
    /// </summary>
    public interface IProOmsMiddleManageServer
    {
        /// <summary>
        /// 发送数据给计算公网
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="payload"></param>
        void SendDataToOmsMiddle(OmsMiddleRequestType requestType, object payload, Action<object, object> action = null);
    }
}
