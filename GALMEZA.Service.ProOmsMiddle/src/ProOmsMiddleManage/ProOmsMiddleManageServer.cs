using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;
using System;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleManage
{
    /// <summary>
    /// 界面发往计算公网的入口：为每个请求建立请求记录后交给中台服务器
    /// </summary>
    public class ProOmsMiddleManageServer : IProOmsMiddleManageServer
    {
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;

        public ProOmsMiddleManageServer(IProOmsMiddleServerIo proOmsMiddleServerIo)
        {
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
        }

        /// <summary>
        /// 发送数据给计算公网
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="payload"></param>
        /// <param name="action">回报后的回调</param>
        public void SendDataToOmsMiddle(OmsMiddleRequestType requestType, object payload, Action<object, object> action = null)
        {
            OmsMiddleRequstRecord omsMiddleRequstRecord = new OmsMiddleRequstRecord();
            omsMiddleRequstRecord.requestType = requestType;
            omsMiddleRequstRecord.payload = payload;
            omsMiddleRequstRecord.firstRequstTime = DateTime.Now;
            omsMiddleRequstRecord.lastRequstTime = DateTime.Now;
            omsMiddleRequstRecord.action = action;
            proOmsMiddleServerIo.SendDataToOmsMiddleClient(requestType, payload, omsMiddleRequstRecord);
        }
    }
}
