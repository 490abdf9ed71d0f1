namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 复权类型
    /// </summary>
    public enum FqType : int
    {
        /// <summary>
        /// 不复权
        /// </summary>
        Non = 0,
        /// <summary>
        /// 前复权
        /// </summary>
        Prev = 1,
        /// <summary>
        /// 后复权
        /// </summary>
        Next = 2
    }
}
