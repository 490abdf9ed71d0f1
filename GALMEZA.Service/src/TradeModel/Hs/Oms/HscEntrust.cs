namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 分户委托
    /// </summary>
    public class HscEntrust
    {
        public string entrustNo { get; set; }

        public string stockCode { get; set; }

        public string stockName { get; set; }

        public string clientId { get; set; }

        public int side { get; set; }

        public decimal entrustPrice { get; set; }

        public int entrustQty { get; set; }

        public int entrustStatus { get; set; }

        public int orderType { get; set; }

        public string createTime { get; set; }

        public string entrustTime { get; set; }

        public decimal deliverPrice { get; set; }

        public int deliverQty { get; set; }

        public decimal deliverFee { get; set; }

        public string deliverTime { get; set; }

        public int cumQty { get; set; }

        public HscEntrust Clone()
        {
            return (HscEntrust)MemberwiseClone();
        }
    }
}
