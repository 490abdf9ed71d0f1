#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using Google.Protobuf.Reflection;
namespace GALMEZA.Service.Market.StockMarket.Model {

  #region Enums
  /// <summary>
  /// The values are sparse and not in declaration order: 77 is declared before 30. The number, not
  /// the position, identifies a request, so every member must keep its explicit value when members
  /// are added or moved.
  /// </summary>
  public enum RequestMsgType {
    /// <summary>
    /// Zero is the protobuf default, so a request-type field that was never set reads as
    /// CommonRequestType.
    /// </summary>
    [pbr::OriginalName("CommonRequestType")] CommonRequestType = 0,
    [pbr::OriginalName("SocketInitRequestMsgType")] SocketInitRequestMsgType = 5,
    [pbr::OriginalName("Lv2SwitchRequestMsgType")] Lv2SwitchRequestMsgType = 7,
    [pbr::OriginalName("Lv2QueryRequestMsgType")] Lv2QueryRequestMsgType = 8,
    [pbr::OriginalName("PushsubscribeRequestMsgType")] PushsubscribeRequestMsgType = 9,
    [pbr::OriginalName("PushunsubscribeRequestMsgType")] PushunsubscribeRequestMsgType = 10,
    [pbr::OriginalName("StockLoginRequestMsgType")] StockLoginRequestMsgType = 13,
    [pbr::OriginalName("StockEntrustRequestMsgType")] StockEntrustRequestMsgType = 17,
    [pbr::OriginalName("StockLogoutRequestMsgType")] StockLogoutRequestMsgType = 18,
    [pbr::OriginalName("StockQueryCancelListRequestMsgType")] StockQueryCancelListRequestMsgType = 20,
    [pbr::OriginalName("StockQueryHistoryDeliverListRequestMsgType")] StockQueryHistoryDeliverListRequestMsgType = 21,
    [pbr::OriginalName("StockQueryHistoryEntrustListRequestMsgType")] StockQueryHistoryEntrustListRequestMsgType = 22,
    [pbr::OriginalName("StockQueryHoldsListRequestMsgType")] StockQueryHoldsListRequestMsgType = 24,
    [pbr::OriginalName("StockQueryMarginFundRequestMsgType")] StockQueryMarginFundRequestMsgType = 25,
    [pbr::OriginalName("StockQueryRealDeliverListRequestMsgType")] StockQueryRealDeliverListRequestMsgType = 26,
    [pbr::OriginalName("StockQueryRealEntrustListRequestMsgType")] StockQueryRealEntrustListRequestMsgType = 27,
    /// <summary>
    /// Its value is 77, yet it sits between 27 and 30; a new member needs a number that no other
    /// member uses, not simply the one after its neighbour.
    /// </summary>
    [pbr::OriginalName("StockModifyEntrustRequestMsgType")] StockModifyEntrustRequestMsgType = 77,
    [pbr::OriginalName("StockCancelEntrustRequestMsgType")] StockCancelEntrustRequestMsgType = 30,
    /// <summary>
    /// The C# identifier writes "Bsocket" in lower case, while OriginalName keeps
    /// "B2BSocketInitRequestMsgType". Lookups by schema name must use the attribute text.
    /// </summary>
    [pbr::OriginalName("B2BSocketInitRequestMsgType")] B2BsocketInitRequestMsgType = 95,
    [pbr::OriginalName("HqBasicDataQueryBasicRequestMsgType")] HqBasicDataQueryBasicRequestMsgType = 31,
    [pbr::OriginalName("HqHistoryQueryKlineRequestMsgType")] HqHistoryQueryKlineRequestMsgType = 34,
    /// <summary>
    /// The C# name spells "Hkcode", but the schema name is "HKCode". The same split applies to the
    /// HK trade-data member below, so name-based parsing goes through OriginalName.
    /// </summary>
    [pbr::OriginalName("HqRealTimeQueryWarrantHKCodeRequestMsgType")] HqRealTimeQueryWarrantHkcodeRequestMsgType = 65,
    [pbr::OriginalName("HqRealTimeQueryMinuteTimeRequestMsgType")] HqRealTimeQueryMinuteTimeRequestMsgType = 67,
    [pbr::OriginalName("HqRealTimeQueryTenLevelRequestMsgType")] HqRealTimeQueryTenLevelRequestMsgType = 69,
    [pbr::OriginalName("HqRealTimeQueryHqTradeDataHKRequestMsgType")] HqRealTimeQueryHqTradeDataHkrequestMsgType = 72,
    [pbr::OriginalName("HqRealTimeQueryTradingBrokerRequestMsgType")] HqRealTimeQueryTradingBrokerRequestMsgType = 75,
    [pbr::OriginalName("HqBasicDataQueryCurrentSehkEpRequestMsgType")] HqBasicDataQueryCurrentSehkEpRequestMsgType = 80,
    /// <summary>
    /// The value 10002 lies well above the 0–95 range used by every other request code.
    /// </summary>
    [pbr::OriginalName("HqHistoryMinuteMsgType")] HqHistoryMinuteMsgType = 10002,
  }

  /// <summary>
  /// These response codes use their own numbering, so a response type cannot be found by reusing
  /// the number of its request.
  /// </summary>
  public enum ResponseMsgType {
    /// <summary>
    /// Zero is the protobuf default, so a response-type field that was never set reads as
    /// CommonResponseMsgType.
    /// </summary>
    [pbr::OriginalName("CommonResponseMsgType")] CommonResponseMsgType = 0,
    [pbr::OriginalName("Lv2SwitchResponseMsgType")] Lv2SwitchResponseMsgType = 3,
    [pbr::OriginalName("StockLoginResponseMsgType")] StockLoginResponseMsgType = 7,
    [pbr::OriginalName("CommonStringResponseMsgType")] CommonStringResponseMsgType = 9,
    [pbr::OriginalName("StockQueryHoldsListResponseMsgType")] StockQueryHoldsListResponseMsgType = 10,
    [pbr::OriginalName("StockQueryCancelListResponseMsgType")] StockQueryCancelListResponseMsgType = 11,
    [pbr::OriginalName("StockQueryHistoryDeliverListResponseMsgType")] StockQueryHistoryDeliverListResponseMsgType = 13,
    [pbr::OriginalName("StockQueryHistoryEntrustListResponseMsgType")] StockQueryHistoryEntrustListResponseMsgType = 14,
    [pbr::OriginalName("StockQueryHistoryFundJourListResponseMsgType")] StockQueryHistoryFundJourListResponseMsgType = 15,
    [pbr::OriginalName("StockQueryMarginFundResponseMsgType")] StockQueryMarginFundResponseMsgType = 16,
    [pbr::OriginalName("StockQueryRealDeliverListResponseMsgType")] StockQueryRealDeliverListResponseMsgType = 17,
    [pbr::OriginalName("StockQueryRealEntrustListResponseMsgType")] StockQueryRealEntrustListResponseMsgType = 18,
    [pbr::OriginalName("StockQueryHoldsFundInfoResponseMsgType")] StockQueryHoldsFundInfoResponseMsgType = 20,
    [pbr::OriginalName("HqQueryBasicResponseMsgType")] HqQueryBasicResponseMsgType = 23,
    [pbr::OriginalName("HqHistoryQueryKlineResponseMsgType")] HqHistoryQueryKlineResponseMsgType = 26,
    [pbr::OriginalName("HqLevelListDataResponseMsgType")] HqLevelListDataResponseMsgType = 40,
    [pbr::OriginalName("HqMinuteLineDataResponseMsgType")] HqMinuteLineDataResponseMsgType = 41,
    [pbr::OriginalName("HqSecurityDefinitionResponseMsgType")] HqSecurityDefinitionResponseMsgType = 42,
    [pbr::OriginalName("HqTradeDataResponseMsgType")] HqTradeDataResponseMsgType = 43,
    [pbr::OriginalName("HqBrokerListDataResponseMsgType")] HqBrokerListDataResponseMsgType = 51,
    [pbr::OriginalName("HqBasicDataQueryCurrentSehkEpResponseMsgType")] HqBasicDataQueryCurrentSehkEpResponseMsgType = 53,
    /// <summary>
    /// The history-minute exchange uses 10002 on the request side and 60 on the response side.
    /// </summary>
    [pbr::OriginalName("HqHistoryMinuteResponseMsgType")] HqHistoryMinuteResponseMsgType = 60,
  }

  #endregion

}

#endregion Designer generated code
