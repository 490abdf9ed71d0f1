/*
 * Account identity pair used to find this account's saved entry.
 */
namespace GALMEZA.Service.Trade.Abstract.Interface
{
    public interface IConditionInfo
    {
        string UserID { get; set; }
        string TradeEnvironment { get; set; }

    }
}
