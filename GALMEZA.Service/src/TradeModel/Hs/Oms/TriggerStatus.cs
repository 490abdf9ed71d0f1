namespace GALMEZA.Service.TradeModel.Hs.Oms
{
   /// <summary>
   /// TriggerFail gets the value 2 implicitly.
   /// </summary>
   public enum TriggerStatus
    {
        /// <summary>
        /// 未触发
        /// </summary>
        NoTriggered=0,
        /// <summary>
        /// 已触发
        /// </summary>
        Triggered,
        TriggerFail
    }
}
