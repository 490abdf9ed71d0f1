namespace GALMEZA.Service.Model
{
    /// <summary>
    /// l2
    /// </summary>
    public class L2
    {
        /// <summary>
        /// 档位
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 买价经纪商
        /// </summary>
        public string BidBroker { get; set; }

        /// <summary>
        /// 量
        /// </summary>
        public string BidSize { get; set; }

        /// <summary>
        /// 买价
        /// </summary>
        public string BidPrice { get; set; }

        /// <summary>
        /// 卖价
        /// </summary>
        public string AskPrice { get; set; }

        /// <summary>
        /// 量
        /// </summary>
        public string AskSize { get; set; }

        /// <summary>
        /// 卖价经纪商
        /// </summary>
        public string AskBroker { get; set; }
    }
}
