namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 下单内容(data.placeOrder)
    /// </summary>
    public class PlaceOrder
    {
        public string securityId { get; set; }

        public decimal price { get; set; }

        public int qty { get; set; }

        public int side { get; set; }

        public int orderType { get; set; }
    }
}
