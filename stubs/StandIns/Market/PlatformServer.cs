// Stand-in for H5, the Telleza platform server "pc-platform-socket" (017 TellezaPlatClient): the client only
// initialises the session and sends heartbeats, then listens for notifies; both are answered by TellezaHost.
// The node list (H1) of this machine never changes, so no SocketServerIpChanged notify is sent.
using GALMEZA.Service.Market.StockMarket.Model;

namespace StandIns.Market
{
    internal sealed class PlatformServer : TellezaHost
    {
        public PlatformServer(int port)
            : base("H5 quote platform", port)
        {
        }

        protected override PBResponse Handle(TellezaSession session, PBRequest request)
        {
            return Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10001, "不支持的请求类型:" + request.RequestMsgType);
        }
    }
}
