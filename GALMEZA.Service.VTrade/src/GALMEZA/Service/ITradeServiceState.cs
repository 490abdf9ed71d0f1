using System;
using System.Data;

namespace GALMEZA.Service
{
    /// <summary>
    /// 交易过程事件通知
    /// 原则上实时计算是不自动重连的，提供语句供自己实现。
    /// 行情则自动重连。
    /// </summary>
    public interface ITradeServiceState
    {
        /// <summary>
        /// Read and written by callers; nothing in this interface sets it.
        /// </summary>
        bool isStopOrder { get; set; }

        /// <summary>
        /// 状态改变
        /// </summary>
        event EventHandler<ConnectionState> StateChange;

        /// <summary>
        /// 重新连接，去掉该接口实现自动重新连接
        /// </summary>
        /// <remarks>
        /// 
        /// this.Reconnect += (s, e) =>
        ///                  {
        ///                      this.Broker.Logout();
        ///                      this.Broker.Login();
        ///                  }
        /// </remarks>
        event EventHandler Reconnect;

        /// <summary>
        /// 状态:打开，关闭
        /// </summary>
        ConnectionState State { get; }
    }
}
