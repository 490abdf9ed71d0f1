namespace GALMEZA.Service.Storage.Model
{
    /// <summary>
    /// 价格单位
    /// </summary>
    public class PriceUnitInfo
    {
        /// <summary>
        /// 最低价格
        /// </summary>
        public decimal LowPrice { get; set; }
        /// <summary>
        /// 最高价格
        /// </summary>
        public decimal HightPrice { get; set; }

        /// <summary>
        /// 价格单位
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 产品种类
        /// </summary>
        public CodeType codeType { get; set; }

    }
}
