namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 期货持仓(RequestType 3)
    /// </summary>
    public class PositionJson
    {
        public string Symbol { get; set; }

        public string StockName { get; set; }

        public int Side { get; set; }

        public int Amount { get; set; }

        public decimal CostPrice { get; set; }

        public decimal LastPrice { get; set; }

        /// <summary>
        /// 保证金
        /// </summary>
        public decimal MortgageFunds { get; set; }
    }
}
