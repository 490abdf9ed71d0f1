using GALMEZA.StockLibrary;



namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 标签类型：包括 分时，技术指标
    /// </summary>
    public enum TabType
    {
        /// <summary>
        /// 分时
        /// </summary>
        Times,
        /// <summary>
        /// 技术指标
        /// </summary>
        TechIndex,
    }
}
