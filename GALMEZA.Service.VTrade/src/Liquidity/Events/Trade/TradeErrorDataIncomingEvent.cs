/*
 * Defines an empty event class with no fields or members.
 */
namespace Liquidity.Events.Trade
{
    public class TradeErrorDataIncomingEvent
    {
    }
}
