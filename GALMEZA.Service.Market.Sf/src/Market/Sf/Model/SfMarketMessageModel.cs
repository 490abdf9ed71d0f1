using GALMEZA.Service.Market.Sf.Model;
using GALMEZA.Service.Market.Sf.ServerImp;
using System.Net.Sockets;
namespace GALMEZA.Service.Market.Sf.Model
{
    /// <summary>
    /// 报文
    /// </summary>
    public enum SfMarketRequestType
    {
        //
        // 摘要:
        //     心跳
        heartBeat = 0,
        //
        // 摘要:
        //     登录
        login = 1,
        //
        // 摘要:
        //     订阅行情L2
        subMarketL2 = 2,
        //
        // 摘要:
        //     取消订阅行情L2
        unSubMarketL2 = 3,
        //
        // 摘要:
        //     拉取L2行情
        pullMarketL2 = 4
    }
}
namespace GALMEZA.Service.Market.Sf.Model
{
    /// <summary>
    /// Kinds of message the feed pushes back: heartbeat, level-2 snapshot, or tick-by-tick trade
    /// data.
    /// </summary>
    public enum SfMarketResponseType
    {
        //
        // 摘要:
        //     心跳
        heartBeat = 0,
        //
        // 摘要:
        //     Level2(L2)行情数据
        l2 = 1,
        //
        // 摘要:
        //     Tick逐笔数据
        tos = 2
    }
}
