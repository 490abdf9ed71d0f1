namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 权证 牛熊 香港行情相关
    /// </summary>
    public enum CategoryDirectionType:int
    {
        /// <summary>
        /// 牛证
        /// </summary>
        Call = 1,
        /// <summary>
        /// 熊证
        /// </summary>
        Put = 2,
    }
}
