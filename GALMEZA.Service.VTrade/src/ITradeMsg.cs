using GALMEZA.ChineseBrokerCompliance;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade.Map.HS.HK;
using System;
using System.Net;

namespace GALMEZA.Service.VTrade
{
    
    /// <summary>
    /// Hub for pushed trade messages, with connection state and reconnect handling inherited from
    /// ITradeServiceState.
    /// </summary>
    public interface ITradeMsg : ITradeServiceState
    {
       
        void StartServer();

        
        #region 老代码

        
        /// <summary>
        /// 获取推送信息
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area"></param>
        /// <param name="type"></param>
        /// <param name="isNotify"></param>
        /// <param name="param"></param>
        void GetMsg(Action<object, object> action, MarketType area, MsgType type, bool isNotify, params object[] param);

        /// <summary>
        /// 移除推送
        /// </summary>
        /// <param name="action"></param>
        void RemovePushMsg(Action<object, object> action);

        /// <summary>
        /// 对应接口委托方法
        /// </summary>
        #region 委托，旧逻辑
        GetEntrustDataIncomingEvent getEntrustDataIncoming { get; set; }
        
        #endregion
        
        /// <summary>
        /// 对应接口持仓方法
        /// </summary>
        #region 持仓，旧逻辑
        GetPositionDataIncomingEvent getPositionDataIncomingEvent { get; set; }
        
        /// <summary>
        /// 订阅信息
        /// </summary>
        /// <param name="action"></param>
        void SubscribeMsg(Action<object, object> action, MarketType area, MsgType type);
        #endregion

        #region 自动止盈
        /// <summary>
        /// 下单自动止盈
        /// </summary>
        /// <param name="action"></param>
        /// <param name="area">市场类型</param>
        /// <param name="stockCode">证券代码</param>
        /// <param name="entrustNo">委托编号</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="autoSellStatus">自动止盈/损状态</param>
        void PlaceAutoSellOrder(Action<object, object> action, MarketType area, string stockCode, string entrustNo, decimal entrustPrice, AutoSellStatus autoSellStatus, OrderFrmType orderFrmType, TriggerStatus triggerStatus);
        
        #endregion

        #region 定制代码

        /// <summary>
        /// Network address of the trading endpoint.
        /// </summary>
        IPEndPoint addressHouseTrade { get; set; }
        

        IIpCheckServer ipCheckServer { get; set; }

        ISymbolDataService symbolDataService { get; set; }
        #endregion

        #endregion
    }
}
