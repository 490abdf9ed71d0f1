namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 止损类型
    /// </summary>
    public enum StopOrderType
    {
        /// <summary>
        /// 止损
        /// </summary>
        Loss = 0,
        /// <summary>
        /// 止盈
        /// </summary>
        Profit = 1
    }
}
