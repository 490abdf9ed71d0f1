/*
 * Holds the account user ID and trade environment that ConditionOperate uses to find this
 * account's entry in the saved file.
 */
using System.Security.Policy;
using GALMEZA.Service.Trade.Abstract.Interface;

namespace GALMEZA.Service.Trade.Abstract
{
    public class ConditionInfo : IConditionInfo
    {
        public string UserID { get; set; }
        public string TradeEnvironment { get; set; }
    }
}
