namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 市场类型
    /// </summary>
    public enum ChannelCode : int
    {
        /// <summary>
        /// 港股
        /// </summary>
        hk = 4,

        /// <summary>
        /// 新加坡
        /// </summary>
        hk_sg = 12,

        /// <summary>
        /// 纽些兰
        /// </summary>
        hk_nz = 10
    }
}
