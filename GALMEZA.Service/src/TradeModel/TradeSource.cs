namespace GALMEZA.Service.TradeModel
{
   /// <summary>
   /// CN gets the value 1 implicitly.
   /// </summary>
   public enum TradeSource
    {
        /// <summary>
        /// 港股
        /// </summary>
        HK=0,
        /// <summary>
        /// a股
        /// </summary>
        CN,
        /// <summary>
        /// 自动（未选择交易来源时）
        /// </summary>
        Auto
    }
}
