/*
 * Immutable payload for AppEvent.GroupStockChange, carrying a one-character group id and a stock
 * symbol, both fixed at construction.
 */
namespace GALMEZA.Common
{
    public class GroupStockChangeEventArgs
    {
        public char GroupId { get; private set; }
        public string Symbol { get; private set; }

        public GroupStockChangeEventArgs(char groupId, string symbol)
        {
            GroupId = groupId;
            Symbol = symbol;
        }
    }
}
