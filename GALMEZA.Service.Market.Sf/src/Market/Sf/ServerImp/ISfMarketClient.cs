/*
 * Contract for one market client connection. It exposes login and init flags that can be set from
 * outside, the client IP, an async send of any object, a response event, an async login call and
 * start/stop operations.
 */
using GALMEZA.Service.Market.Sf.Model;
using GALMEZA.Service.SfMarket.SfMarketSubManage;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
namespace GALMEZA.Service.Market.Sf.ServerImp
{
    public interface ISfMarketClient
    {
        /// <summary>
        /// 终端的登录状态
        /// </summary>
        bool isLogined { get; set; }
        void CloseVTrade();
        string clientIp { get; }
        bool isInited { get; set; }
        /// <summary>
        /// 推送数据-终端发送异步请求
        /// </summary>
        /// <returns></returns>
        Task SendDataToTcp(object obj);
        event EventHandler responseEvent;
        /// <summary>
        /// OmsMiddle登录
        /// </summary>
        /// <returns></returns>
        Task LoginProOmsMiddle();
        void StopTradeClient();
        /// <summary>
        /// 启动OmsMiddle服务器
        /// </summary>
        void StartServer();
    }
}
