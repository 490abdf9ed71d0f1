namespace GALMEZA.Service.TradeModel.Hs.Oms
{
    /// <summary>
    /// 分户持仓
    /// </summary>
    public class HscPositin
    {
        public string stockCode { get; set; }

        public string stockName { get; set; }

        public string clientId { get; set; }

        /// <summary>
        /// 持仓数量
        /// </summary>
        public int longQty { get; set; }

        /// <summary>
        /// 持仓成本
        /// </summary>
        public decimal costValue { get; set; }

        public HscPositin Clone()
        {
            return (HscPositin)MemberwiseClone();
        }
    }
}
