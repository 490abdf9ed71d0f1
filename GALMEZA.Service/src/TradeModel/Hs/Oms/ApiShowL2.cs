namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// API弹出L2
    /// </summary>
    public class ApiShowL2
    {
        public string symbol { get; set; }

        public bool showSelectPrieAndQty { get; set; }

        public decimal price { get; set; }

        public string qty { get; set; }

        public bool openAutoSell { get; set; }

        public decimal autoSellPrice { get; set; }

        /// <summary>
        /// 数量已填入L2
        /// </summary>
        public bool haveFinishSetQty { get; set; }
    }
}
