namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 订单类型
    /// </summary>
    public enum EntrustSide:int
    {
        /// <summary>
        /// (延后功能) 多开仓
        /// </summary>
        [System.ComponentModel.Description("多开")]
        buy = 1,
        /// <summary>
        /// (延后功能) 多平仓
        /// </summary>
        [System.ComponentModel.Description("多平")]
        sell = 2,
        /// <summary>
        /// Values 3 and 4 are listed in reverse pair order compared with 1 and 2. Only the numbers
        /// matter.
        /// </summary>
        [System.ComponentModel.Description("空平")]
        putSell=3,
        [System.ComponentModel.Description("空开")]
        putBuy=4,
    }
}
