namespace GALMEZA.Service.Model
{
    /// <summary>
    /// Oms报价提醒内容：
    /// 提醒Id
    /// 股票代码
    /// 预警价格
    /// 预警状态 1 波动还未达到预警值 2 波动已经达到预警值  
    /// 预警开关
    /// 报价条件 buy 价格上涨  sell价格下跌
    /// </summary>
    public class PriceReachWarn
    {
        /// <summary>
        /// 提醒Id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string symbol { get; set; }

        /// <summary>
        /// 预警价格
        /// </summary>
        public decimal warnPrice { get; set; }

        /// <summary>
        /// 价格波动标志 1 未波动 2已波动 
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 价格触发开关  if true 则执行报警  if false 则忽略报警信息 
        /// </summary>
        public bool isOpen { get; set; }

        /// <summary>
        ///  报价提醒条件   buy价格上涨   sell价格下跌
        /// </summary>
        public string operate { get; set; }
    }
}
