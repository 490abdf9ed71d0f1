namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 分户资金
    /// </summary>
    public class HscAccount
    {
        public decimal enableBalance { get; set; }

        public decimal frozenBalance { get; set; }

        public decimal buyingPower { get; set; }

        public decimal dayClosePositionProfit { get; set; }

        public decimal prevMarketValue { get; set; }
    }
}
