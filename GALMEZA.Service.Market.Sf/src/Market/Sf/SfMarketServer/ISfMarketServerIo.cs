/*
 * Contract for the server side that sends requests to the market client and hands market data to
 * callers' callbacks. Each send carries a request type, a payload and a request record. Two delay
 * values are kept as settable doubles in seconds.
 */
using GALMEZA.Service.Market.Sf.Model;
using GALMEZA.Service.Market.Sf.ServerImp;
using GALMEZA.Service.SfMarket.SfMarketSubManage;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.Sf.SfMarketServer
{
    public interface ISfMarketServerIo
    {
        /// <summary>
        /// 发送数据中心
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="payload"></param>
        /// <param name="omsMiddleRequstRecord"></param>
        /// <returns></returns>
        Task SendDataToSfMarketClient(SfMarketRequestType requestType, object payload, SfMarketRequstRecord omsMiddleRequstRecord);
        /// <summary>
        /// The returned SfSubscribe carries the subId that SfMarketSubManageServer.AddItem and
        /// RemoveItem match on, so a caller keeps it in order to cancel later.
        /// </summary>
        SfSubscribe SubscribeMarket(Action<object,object> action,string symbol, SfMarketRequestType sfMarketRequestType);
        /// <summary>
        /// 拉取行情的
        /// </summary>
        /// <param name="symbol"></param>
        void GetMarket(Action<object, object> action, string symbol, SfMarketRequestType sfMarketRequestType);
        /// <summary>
        /// 客户端容忍时间
        /// </summary>
        double clientDelaySeconds { get; set; }
        double recordDelaySecondMin { get; set; }
    }
}
