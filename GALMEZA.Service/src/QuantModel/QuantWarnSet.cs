namespace GALMEZA.Service.QuantModel
{
    /// <summary>
    /// 量化预警窗口设置
    /// </summary>
    public class QuantWarnSet
    {
        /// <summary>
        /// 量化类型
        /// </summary>
        public QuantType quantType { get; set; }

        /// <summary>
        /// 是否显示预警窗口
        /// </summary>
        public bool isShowQuantWarn { get; set; }

        /// <summary>
        /// 开盘后多少分钟开始显示预警窗口
        /// </summary>
        public int startShowQuantWarnMin { get; set; }

        /// <summary>
        /// 预警窗口显示时长
        /// </summary>
        public int showQuantFrmPeriodMin { get; set; }
    }
}
