namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// 网络事件子类型,对应 ClientMonitInfoType.NetEvent
    /// </summary>
    public enum ClientNetEventType
    {
        /// <summary>
        /// 连接交易服务器
        /// </summary>
        关键事件1 = 1,
        /// <summary>
        /// 交易服务断开
        /// </summary>
        关键事件2 = 2
    }
}
