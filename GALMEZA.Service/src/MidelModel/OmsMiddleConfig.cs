namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// Middle-layer settings read from OMS; the two time thresholds use different units.
    /// </summary>
    public class OmsMiddleConfig
    {
        //量化专用，平仓单标志
        public int closePutLogo { get; set; }

        //是否有权限执行 Active 操作
        public int activeAuthority { get; set; }

        /// <summary>
        /// Flag for whether the enabled position is saved.
        /// </summary>
        public bool SaveEnablePosition { get; set; }

        /// <summary>
        /// 若延迟时间,大于配置时间,则将记录到数据库      单位/秒
        /// </summary>
        public double recordDelaySecondMin { get; set; }

        /// <summary>
        /// 标记是否需要发送数据到 OMS  行情延时 大于配置的值时 才发送数据 
        /// </summary>
        public bool isUploadDelayMarket { get; set; }

        /// <summary>
        ///  计算延时时，若延迟时间，大于配置值时，才发送到 OMS  单位/毫秒
        /// </summary>
        public long minDelayUpMillSecconds { get; set; }

    }
}
