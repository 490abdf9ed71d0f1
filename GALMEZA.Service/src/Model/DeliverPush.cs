/*
 * Carries one fill pushed from the trading side. It holds the order's symbol, price, amount, side,
 * type, time and id, and the fill's price, amount, balance, time and fee. It also records whether
 * the request succeeded, with any reject reason and code.
 */
namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 成交推送模型
    /// </summary>
    public class DeliverPush
    {
        public string Symbol { get; set; }

        public decimal EntrustPrice { get; set; }

        public int EntrustAmount { get; set; }
        public EntrustSide EntrustSide { get; set; }

        public string EntrustType { get; set; }

        public string EntrustTime { get; set; }

        public string EntrustId { get; set; }

        public decimal DeliverPrice { get; set; }

        public int DeliverAmount { get; set; }

        public decimal DeliverBalance { get; set; }

        public string DeliverTime { get; set; }

        public decimal FeeTotal2C { get; set; }
        /// <summary>
        /// Direction is held twice, as EntrustSide and as this integer; nothing here keeps them in
        /// step.
        /// </summary>
        public int Side { get; set; }

        #region 操作返回结果
        /// <summary>
        /// 下单是否成功
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// 拒绝原因
        /// </summary>
        public string RejectReason { get; set; }

        /// <summary>
        /// 拒绝代码
        /// </summary>
        public string RejectCode { get; set; }

        #endregion
    }
}
