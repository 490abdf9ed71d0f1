namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 期货挂单/成交(RequestType 4、5)
    /// </summary>
    public class EntrustJson
    {
        public string Symbol { get; set; }

        public string EntrustSide { get; set; }

        public string EntrustId { get; set; }

        public decimal EntrustPrice { get; set; }

        public int EntrustAmount { get; set; }

        public string EntrustType { get; set; }

        public string EntrustTime { get; set; }

        public string Status { get; set; }

        public decimal DeliverPrice { get; set; }

        public int DeliverAmount { get; set; }
    }
}
