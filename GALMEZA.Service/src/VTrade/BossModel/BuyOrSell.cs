namespace GALMEZA.Service.VTrade.BossModel
{
    /// <summary>
    /// Sell gets the value 1, unlike Side.Sell, which is 2, so the two enums can't be cast into
    /// each other.
    /// </summary>
    public enum BuyOrSell
    {
        /// <summary>
        /// 买
        /// </summary>
        Buy = 0,
        /// <summary>
        /// 卖
        /// </summary>
        Sell,
    }
}
