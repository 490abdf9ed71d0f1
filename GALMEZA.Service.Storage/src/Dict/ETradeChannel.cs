namespace GALMEZA.Service.Storage.Dict
{
    /// <summary>
    /// Values are spaced by 10000 rather than sequential, so code or stored data may rely on these
    /// exact numbers.
    /// </summary>
    public enum ETradeChannel
    {
        /// <summary>
        /// 华盛
        /// </summary>
        HS=10000,

        /// <summary>
        /// 金信
        /// </summary>
        JX=20000
    }
}
