// Stand-in for H6, the Telleza value-added server (017 TellezaValueAddedClient; Renvavan_PRO_URL/_Port): the level-2
// switch and query answer from the level-2 right H2 registered with the session's sid (SidRegistry).
using GALMEZA.Service.Market.StockMarket.Model;

namespace StandIns.Market
{
    internal sealed class ValueAddedServer : TellezaHost
    {
        public ValueAddedServer(int port)
            : base("H6 quote value-added", port)
        {
        }

        protected override PBResponse Handle(TellezaSession session, PBRequest request)
        {
            string lv2 = SidRegistry.HasLv2(request.Sid) ? "1" : "0";
            switch (request.RequestMsgType)
            {
                case RequestMsgType.Lv2SwitchRequestMsgType:
                    return Reply(request, ResponseMsgType.Lv2SwitchResponseMsgType, new Lv2SwitchResponse { Success = lv2 });
                case RequestMsgType.Lv2QueryRequestMsgType:
                    return Reply(request, ResponseMsgType.CommonStringResponseMsgType, new CommonStringResponse { Data = lv2 });
                default:
                    return Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10001, "不支持的请求类型:" + request.RequestMsgType);
            }
        }
    }
}
