/*
 * Implements ITradeModelMapping by building the matching event type for each kind of JSON reply.
 * Each call constructs a new event, so parsing runs again every time and nothing is cached. How a
 * bad payload is handled depends on the event: the can-cancel event rethrows, the entrust-list
 * event logs, and the order event swallows errors.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade;
using GALMEZA.Service.VTrade.Map.HS.HK;

namespace GALMEZA.Service.VTrade.Map
{
    /// <summary>
    /// Wraps each JSON reply in the event type that parses it in its constructor.
    /// </summary>
    internal class TradeModelMapping : ITradeModelMapping
    {
        public GetDeliverDataIncomingEvent MapToDelivers(JObject js)
        {
            return new GetDeliverDataIncomingEvent(js);
        }

        public GetCanCancelDataIncomingEvent MapToCanCancels(JObject js)
        {
            // The can-cancel constructor rethrows, so a malformed payload escapes from this call.
            return new GetCanCancelDataIncomingEvent(js);
        }

        public GetEntrustDataIncomingEvent MapToEntrusts(JObject js)
        {
            // Never returns null; on a parse error the lists may be empty or partly filled.
            return new GetEntrustDataIncomingEvent(js);
        }

        public OrderDataIncomingEvent MapToOrder(JObject js)
        {
            // Never returns null; on failure the Entrust inside may be only partly filled.
            return new OrderDataIncomingEvent(js);
        }

        public GetFundsDataIncomingEvent MapToFunds(JObject js)
        {
            return new GetFundsDataIncomingEvent(js);
        }

        public GetPositionDataIncomingEvent MapToPositions(JObject js)
        {
            return new GetPositionDataIncomingEvent(js);
        }

        /// <summary>
        /// Always returns null; callers must handle a missing trade error event.
        /// </summary>
        public Liquidity.Events.Trade.TradeErrorDataIncomingEvent MapToTradeError(JObject js)
        {
            return null;
        }

        public PushEntrustDataIncomingEvent MapToPushEntrust(JObject js)
        {
            return new PushEntrustDataIncomingEvent(js);
        }
    }
}
