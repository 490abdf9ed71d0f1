/*
 * Declares the client contract the server io uses: sending JSON over TCP, a responseEvent carrying
 * raw frame bodies, login, starting and stopping the connection, and the isLogined and isInited
 * flags.
 */
using GALMEZA.Service.ProOmsMiddle.Model;
using System;
using System.Threading.Tasks;

namespace GALMEZA.Service.ProLoginManage.ServerImp
{
    public interface IProLoginManageClient
    {
        bool isLogined { get; set; }
        bool isInited { get; set; }
        void CloseVTrade();
        string clientIp { get; }

        Task SendDataToTcp(object obj);
        event EventHandler responseEvent;
        Task LoginProOmsMiddle();
        void StopTradeClient();
        LoginMonit loginMonit { get; set; }
        string channelCodeStr { get; set; }

        void StartServer();
    }
}
