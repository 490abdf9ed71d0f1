namespace GALMEZA.Service.Storage.Model
{
    /// <summary>
    /// 证券类型
    /// </summary>
    public enum CodeType
    {
        /// <summary>
        /// 股票
        /// </summary>
        stock = 10000,
        /// <summary>
        /// 基金
        /// </summary>
        fund = 10002,

        /// <summary>
        /// 权证
        /// </summary>
        warrant = 10004
    }
}
