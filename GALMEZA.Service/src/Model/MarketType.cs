namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 市场类型
    /// </summary>
    public enum MarketType
    {
        /// <summary>
        /// 香港
        /// </summary>
        HK = 0,
        /// <summary>
        /// 香港指数
        /// </summary>
        HKIndex,
        /// <summary>
        /// 美股
        /// </summary>
        USA,
        /// <summary>
        /// 香港杠杆（行情 dataType 20000）
        /// </summary>
        HKLever,
        /// <summary>
        /// 期货
        /// </summary>
        Futures
    }
}
