/*
 * Holds one conditional order as plain settable properties. The entrust side and the stop side
 * each carry an amount and a decimal price, the flags are ints, and the creation time is kept as a
 * string.
 */
namespace GALMEZA.Service.Storage.Model
{
    /// <summary>
    /// OpenedStopOrder
    /// 条件单模型
    /// </summary>
    public class OpenedStopOrder
    {
        public string ConditionId { get; set; }

        public string EntrustId { get; set; }

        public string Symbol { get; set; }

        public int EntrustAmount { get; set; }

        public decimal EntrustPrice { get; set; }

        public int StopAmount { get; set; }

        public decimal StopPrice { get; set; }

        public int IsStopOrder { get; set; }

        public string CreateTime { get; set; }

        public string EntrustSide { get; set; }

        public string StopType { get; set; }

        public int IsFillDeliver { get; set; }

        public string StopId { get; set; }
    }
}
