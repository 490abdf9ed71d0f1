namespace GALMEZA.Service.Storage.Model
{
	/// <summary>
	/// One row of channellist.xlsx, mapped by column name through ToList.
	/// </summary>
	public class ChannelInfo
    {
        /// <summary>
        /// 序列
        /// </summary>
        public int number { get; set; }

        /// <summary>
        /// 渠道号
        /// </summary>
        public string numberName { get; set; }

        /// <summary>
        ///渠道名称
        /// </summary>
        public string channelName { get; set; }

        /// <summary>
        /// 专业版渠道
        /// </summary>
        public int channelCodePro { get; set; }
        /// <summary>
        /// 超级版渠道
        /// </summary>
        public int channelCodeBoss { get; set; }
	}
}
