namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 成交查询(RequestType 6)
    /// </summary>
    public class DeliverJson
    {
        public string Symbol { get; set; }

        public string StockName { get; set; }

        public string EntrustSide { get; set; }

        public decimal DeliverPrice { get; set; }

        public int DeliverAmount { get; set; }

        public string DeliverTime { get; set; }

        public decimal DeliverBalance { get; set; }

        public decimal Fee { get; set; }

        public string EntrustId { get; set; }

        public int EntrustAmount { get; set; }
    }
}
