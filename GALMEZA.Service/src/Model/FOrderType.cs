namespace GALMEZA.Service.Model
{
  /// <summary>
  /// Uses different numbers from OrderType for the same names. For example, Limited is 0 here but 3
  /// in OrderType, so convert by name, not by casting.
  /// </summary>
  public  enum FOrderType
    {
        /// <summary>
        /// 限价单
        /// </summary>
        [System.ComponentModel.Description("限价单")]
        Limited = 0,
        /// <summary>
        /// 市价单
        /// </summary>
        [System.ComponentModel.Description("市价单")]
        Market = 1,
        /// <summary>
        /// 竞价限价单
        /// </summary>
        [System.ComponentModel.Description("竞价限价单")]
        BiddingAndLimited = 2,
        /// <summary>
        /// 竞价单
        /// </summary>
        [System.ComponentModel.Description("竞价单")]
        Bidding = 3,
        /// <summary>
        /// 增强限价单
        /// </summary>
        [System.ComponentModel.Description("增强限价单")]
        EnhanceLimited = 4,
        /// <summary>
        /// 追保单
        /// </summary>
        [System.ComponentModel.Description("追保单")]
        Margin = 5
    }
}
