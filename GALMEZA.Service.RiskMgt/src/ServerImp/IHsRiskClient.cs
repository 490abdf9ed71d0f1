/*
 * TCP client contract: sends request objects, declares responseEvent for replies, tracks
 * initialization and client IP.
 */
using System;
using System.Threading.Tasks;

namespace GALMEZA.Service.RiskMgt.ServerImp
{
    public interface IHsRiskClient
    {
        bool isInited { get; set; }
        void CloseVTrade();
        string clientIp { get; }
        Task SendDataToTcp(Object obj);
        event EventHandler responseEvent;
    }
}
