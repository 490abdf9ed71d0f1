/*
 * Contract for the I/O side of the middle service. It offers an asynchronous send that takes a
 * request type, a payload and a request record, plus an event for responses. It also holds state:
 * the configuration, the annual bill with its availability flag, a strategy-fetched flag and
 * client delay figures.
 */
using GALMEZA.Service.MidelModel;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.Model.AnnualBill;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer
{
    public interface IProOmsMiddleServerIo
    {
        /// <summary>
        /// 发送数据给计算公网
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="payload"></param>
         Task SendDataToOmsMiddleClient(OmsMiddleRequestType requestType, object payload, OmsMiddleRequstRecord omsMiddleRequstRecord);

        event EventHandler omsMiddleResponseEvent;

        bool haveAnnualBill { get; set; }
        OmsMiddleConfig omsMiddleConfig { get; set; }
        AnnualBillM annualBillM { get; set; }

        bool haveGetQuantStrategys { get; set; }
        double clientDelaySeconds { get; set; }
        double recordDelaySecondMin { get; set; }
    }
}
