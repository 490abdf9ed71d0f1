using GALMEZA.Service.RiskMgt.ServerImp;
using System;
using System.Threading.Tasks;

namespace GALMEZA.Service.RiskMgt.HsRiskServer
{
    /// <summary>
    /// 风控和后端的请求相应处理
    /// </summary>
    public interface IHsRiskServerIo
    {
        /// <summary>
        /// 回调事件
        /// </summary>
        event EventHandler riskStatusEvert;

        /// <summary>
        /// 获取风控状态
        /// </summary>
        /// <returns></returns>
        Task GetRiskStatus();

        /// <summary>
        /// 获取风控信息
        /// </summary>
        /// <returns></returns>
        Task GetRiskInfo();

        /// <summary>
        /// 获取风控设置
        /// </summary>
        /// <returns></returns>
        Task GetRiskSet();

        /// <summary>
        /// 获取风控信息事件
        /// </summary>
        event EventHandler riskInfoEvert;

        /// <summary>
        /// 获取风控设置事件
        /// </summary>
        event EventHandler riskSetEvert;

        /// <summary>
        /// 风控登录成功
        /// </summary>
        event EventHandler riskLogined;

        /// <summary>
        /// 风控平仓操作信息
        /// </summary>
        event EventHandler riskClosePositionEvert;
    }
}
