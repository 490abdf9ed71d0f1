namespace GALMEZA.Service.ProOmsMiddle.DealerBossCompair
{
    /// <summary>
    /// 交易员与boss数据对比服务(构造后按分钟定时对比并重发)
    /// </summary>
    public interface IDealerBossCompairServer
    {
    }
}
