using System;

namespace GALMEZA.Control.Charts.LineChart
{
    /// <summary>
    /// One day of figures plus its screen position, which ChartPanel writes during each paint.
    /// </summary>
    public class ChartModel
    {
        /// <summary>
        /// 当前X轴日期值
        /// </summary>
        public DateTime CurDate { get; set; }

        /// <summary>
        /// 净盈亏
        /// </summary>
        public decimal NPL { get; set; }

        /// <summary>
        /// 交易胜率
        /// </summary>
        public decimal ProfitRatio { get; set; }


        /// <summary>
        /// 交易笔数        
        /// </summary>
        public decimal DeliverCount { get; set; }


        /// <summary>
        /// 交易总额
        /// </summary>
        public decimal TradeVolumn { get; set; }


        /// <summary>
        /// 当前X坐标位置
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// 当前Y坐标位置
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// 当前坐标位置
        /// </summary>
        public System.Drawing.PointF PF { get { return new System.Drawing.PointF(this.X, this.Y); } }
    }
}
