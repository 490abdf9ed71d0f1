/*
 * SetCondition copies Type and TriggerPrice from an ITosTrigger into a new condition, using
 * TriggerPrice as both the trigger price and the order price.
 */
using System;

namespace GALMEZA.Service.Trade.Abstract
{
    public interface ITosTrigger
    {
        ConditionEntrustType Type { get; }
        decimal TriggerPrice { get; }
        bool IsTrigger(decimal newsetPrice);
    }

    public partial class FuturesTosTrigger : ITosTrigger
    {
        public ConditionEntrustType Type { get; set; }

        public decimal TriggerPrice { get; set; }

        public string Symbol { get; set; }
    }
}
