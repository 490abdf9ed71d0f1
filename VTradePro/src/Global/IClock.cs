using GALMEZA.Common;
using System;

namespace VTradePro.Global
{
    /// <summary>
    /// 时间服务
    /// </summary>
    public interface IClock
    {
        DateTime Now { get; }
    }

    /// <summary>
    /// 本地时间按行情推送测得的网络时间差校正（与 025 委托推送的时间校正一致）
    /// </summary>
    public class Clock : IClock
    {
        public DateTime Now => DateTime.Now.AddMilliseconds(-NetworkTimeHttp.netTimeDiffMillSecconds);
    }
}
