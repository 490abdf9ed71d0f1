/*
 * Declares conversions from raw JSON trade messages into typed event objects, one method for each
 * kind of message.
 */
using Liquidity.Events.Trade;
using Newtonsoft.Json.Linq;
using GALMEZA.Service.VTrade.Map.HS.HK;

namespace GALMEZA.Service.VTrade.Map
{
    public interface ITradeModelMapping
    {
        GetEntrustDataIncomingEvent MapToEntrusts(JObject js);

        OrderDataIncomingEvent MapToOrder(JObject js);

        GetFundsDataIncomingEvent MapToFunds(JObject js);

        GetDeliverDataIncomingEvent MapToDelivers(JObject js);

        GetPositionDataIncomingEvent MapToPositions(JObject js);

        GetCanCancelDataIncomingEvent MapToCanCancels(JObject js);

        TradeErrorDataIncomingEvent MapToTradeError(JObject js);

        /// <summary>
        /// The returned type's constructor decides whether a push becomes an entrust record or a
        /// deliver record.
        /// </summary>
        PushEntrustDataIncomingEvent MapToPushEntrust(JObject js);
    }
}
