using GALMEZA.Service.Model;

namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 分户交易请求,以JSON发送: {requestId, requestType, token, data}
    /// </summary>
    public class HsTradeRequest
    {
        public string requestId { get; set; }

        public int requestType { get; set; }

        public string token { get; set; }

        public object data { get; set; }

        public HsTradeRequest(string requestId, int requestType, string token, object data)
        {
            this.requestId = requestId;
            this.requestType = requestType;
            this.token = token;
            this.data = data;
        }
    }

    /// <summary>
    /// 心跳
    /// </summary>
    public class Heart
    {
        public int requestType { get; set; }

        public Heart(int requestType)
        {
            this.requestType = requestType;
        }
    }

    /// <summary>
    /// 初始化分户交易
    /// </summary>
    public class InitTrade : HsTradeRequest
    {
        public InitTrade(string requestId, int requestType, string token, TradeInitPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 查询资金
    /// </summary>
    public class HKAccount : HsTradeRequest
    {
        public HKAccount(string requestId, int requestType, string token, TradeInitPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 查询持仓
    /// </summary>
    public class GetPostion : HsTradeRequest
    {
        public GetPostion(string requestId, int requestType, string token, PositionPayLoad data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 分页查询委托
    /// </summary>
    public class QueryOrder : HsTradeRequest
    {
        public QueryOrder(string requestId, int requestType, string token, EntrustPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 分页查询委托,请求ID为消息类型名
    /// </summary>
    public class GetEntrustDataRequest : HsTradeRequest
    {
        public GetEntrustDataRequest(MsgType requestId, int requestType, string token, EntrustPayload data) : base(requestId.ToString(), requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 按日期查询成交
    /// </summary>
    public class QueryDeliver : HsTradeRequest
    {
        public QueryDeliver(string requestId, int requestType, string token, string startDate, string endDate) : base(requestId, requestType, token, new { startDate = startDate, endDate = endDate })
        {
        }
    }

    /// <summary>
    /// 下单
    /// </summary>
    public class EntrustRequest : HsTradeRequest
    {
        public EntrustRequest(string requestId, int requestType, string token, TradeEntrustPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 撤单
    /// </summary>
    public class CancelEntrustRequest : HsTradeRequest
    {
        public CancelEntrustRequest(string requestId, int requestType, string token, TradeCancelEntrustPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 改单
    /// </summary>
    public class ChangeEntrustRequest : HsTradeRequest
    {
        public ChangeEntrustRequest(string requestId, int requestType, string token, HCSModeifyPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 设置自动卖出
    /// </summary>
    public class AutoSellOrderRequest : HsTradeRequest
    {
        public AutoSellOrderRequest(string requestId, int requestType, string token, AutoSellOrderRequestPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 查询自动卖出
    /// </summary>
    public class AutoSellPullRequest : HsTradeRequest
    {
        public AutoSellPullRequest(string requestId, int requestType, string token, PullPayload data) : base(requestId, requestType, token, data)
        {
        }
    }

    /// <summary>
    /// 当日交易统计
    /// </summary>
    public class UserAccountStrategyAnanyReqeust : HsTradeRequest
    {
        public UserAccountStrategyAnanyReqeust(string requestId, int requestType, string token, StatisticDataPayload data) : base(requestId, requestType, token, data)
        {
        }
    }
}
