/*
 * Contract for the TCP client that talks to the middle service: login, sending objects, a response
 * event, stop and close operations, login and init flags, the client IP, and the LoginMonit record
 * of the session.
 */
using GALMEZA.Service.ProOmsMiddle.Model;
using System;
using System.Threading.Tasks;

namespace GALMEZA.Service.ProOmsMiddle.ServerImp
{
    public interface IProOmsMiddleClient
    {
        bool isLogined { get; set; }
        bool isInited { get; set; }
        void CloseVTrade();
        string clientIp { get; }

        Task SendDataToTcp(object obj);
        event EventHandler responseEvent;
        /// <summary>
        /// 登录计算公网
        /// </summary>
        Task LoginProOmsMiddle();
        /// <summary>
        /// 停止Tcp服务端
        /// </summary>
        void StopTradeClient();

        LoginMonit loginMonit { get; set; }
        void StartServer();
    }
}
