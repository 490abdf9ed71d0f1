/*
 * Carries one order-status push: the client-generated RequestId, the OMS EntrustId, the order
 * details, and a status held as text, as an integer and as an OrdStatus value, plus success and
 * reject details.
 */
using GALMEZA.Service.TradeModel.Hs.Oms;

namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 委托推送
    /// </summary>
    public class EntrustPush
    {
        public string RequestId { get; set; }

        public string Symbol { get; set; }

        public decimal EntrustPrice { get; set; }

        public int EntrustAmount { get; set; }
        public EntrustSide EntrustSide { get; set; }

        public string EntrustType { get; set; }

        public string EntrustTime { get; set; }

        public string EntrustId { get; set; }

        /// <summary>
        /// Status, EntrustStateInt and ordStatus are separate fields; nothing here derives one from
        /// another.
        /// </summary>
        public string Status { get; set; }
        public int EntrustStateInt { get; set; }

        public int Side { get; set; }

        #region 操作返回结果

        public GALMEZA.Service.TradeModel.Hs.Oms.OrdStatus ordStatus { get; set; }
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
