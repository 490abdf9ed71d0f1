/*
 * Static event hub that lets separate parts of the client notify each other without holding
 * references to one another: a publisher calls one of the static On… methods, and that method
 * raises the matching static event, or does nothing when no handler is attached. Because every
 * event and the unread error counter are static, subscriptions and the count are shared across the
 * whole process and last until handlers are removed. Most raisers pass their arguments on
 * unchanged. OnGroupStockChange filters by group id, OnPutErrorMsg passes only the sender, and
 * OnRefreshErrorMsg bumps UnReadErrorCount before raising, which in turn raises
 * UnReadErrorCountChanged.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Common.Extends;
using GALMEZA.Service.VTrade.BossModel;



namespace GALMEZA.Common
{
    public class AppEvent
    {
        public static event EventHandler<GALMEZA.Common.Extends.StringEventArgs> StockChange;
        /// <summary>
        /// Raisers in this class call attached handlers synchronously on the caller's thread, in
        /// subscription order; an exception thrown by one handler propagates to the caller and the
        /// handlers after it are not run.
        /// </summary>
        public static void OnStockChange(object sender, GALMEZA.Common.Extends.StringEventArgs args)
        {
            if (StockChange != null) StockChange(sender, args);
        }

        //极速股票交易,双击股票,在最上面tab上展示股票
        public static event EventHandler<StockTradeEventArgs> Lv2StockSelected;
        public static void OnLv2StockSelected(object sender, StockTradeEventArgs args)
        {
            if (Lv2StockSelected != null) Lv2StockSelected(sender, args);
        }

        //极速期货交易,双击期货合约,在最上面tab上展示期货合约
        public static event EventHandler<StockTradeEventArgs> Lv2FuturesSelected;
        public static void OnLv2FuturesSelected(object sender, StockTradeEventArgs args)
        {
            if (Lv2FuturesSelected != null) Lv2FuturesSelected(sender, args);
        }

        //面盘点击股票
        public static event EventHandler<PositionEventArgs> PositionSelected;
        public static void OnPositionSelected(object sender, PositionEventArgs args)
        {
            if (PositionSelected != null) PositionSelected(sender, args);
        }

        /// <summary>
        /// 自选股票改变事件
        /// </summary>
        public static event EventHandler<GroupStockChangeEventArgs> GroupStockChange;
        /// <summary>
        /// The event is dropped silently unless GroupId is an ASCII digit or letter: for example
        /// '3', 'B' or 'x' are raised, but '_' or a default '\0' are not. args must not be null,
        /// because GroupId is read before the subscriber check.
        /// </summary>
        public static void OnGroupStockChange(object sender, GroupStockChangeEventArgs args)
        {
            if ((args.GroupId >= '0' && args.GroupId <= '9') || (args.GroupId >= 'A' && args.GroupId <= 'Z') || (args.GroupId >= 'a' && args.GroupId <= 'z'))
            {
                if (GroupStockChange != null)
                    GroupStockChange(sender, args);
            }
        }

        /// <summary>
        /// Backing field for UnReadErrorCount. It starts at zero and is only changed through the
        /// property setter, so every change passes the equality check that raises
        /// UnReadErrorCountChanged.
        /// </summary>
        private static int _UnReadErrorCount = 0;

        /// <summary>
        /// 错误日志刷新
        /// </summary>
        public static event System.EventHandler<GALMEZA.Common.Extends.StringEventArgs> RefreshErrorMsg;

        public static event Action<int> UnReadErrorCountChanged; // RefreshErrorMsg消息的数量
        public static int UnReadErrorCount
        {
            get { return _UnReadErrorCount; }
            set
            {
                // Assigning the current value raises nothing. For example, setting 0 when the
                // count is already 0 fires no event, while setting 0 after three unread errors
                // fires UnReadErrorCountChanged(0).
                if (_UnReadErrorCount == value)
                {
                    return;
                }
                _UnReadErrorCount = value;
                // 触发事件
                if (UnReadErrorCountChanged != null)
                {
                    UnReadErrorCountChanged(value);
                }
            }
        }
        /// <summary>
        /// Each message is counted before RefreshErrorMsg is raised, so UnReadErrorCountChanged
        /// handlers see the new count ahead of RefreshErrorMsg handlers. The count still grows when
        /// RefreshErrorMsg has no subscribers; three calls starting from zero raise
        /// UnReadErrorCountChanged with 1, 2 and then 3.
        /// </summary>
        public static void OnRefreshErrorMsg(object sender, GALMEZA.Common.Extends.StringEventArgs args)
        {
            UnReadErrorCount++;
            if (RefreshErrorMsg != null)
            {
                RefreshErrorMsg(sender, args);
            }
        }

        //沪市复权切换
        public static event EventHandler<GALMEZA.Common.Extends.StringEventArgs> FqTypeChangeEvent;
        public static void OnFqTypeChangeEvent(object sender, GALMEZA.Common.Extends.StringEventArgs args)
        {
            if (FqTypeChangeEvent != null) FqTypeChangeEvent(sender, args);
        }

        //交易账户密码变动事件
        public static event EventHandler<StringEventArgs> TradeLoginEvent;
        public static void OnTradeLoginEvent(object sender, StringEventArgs args)
        {
            TradeLoginEvent?.Invoke(sender, args);
        }

        //交易账户登出事件
        public static event EventHandler MemberSessionKicked;
        public static void OnMemberSessionKicked(object sender, EventArgs args)
        {
            if (MemberSessionKicked != null) MemberSessionKicked(sender, args);
        }
        /// <summary>
        /// The type initialiser attaches an empty handler to MemberSessionKicked, so from the first
        /// use of AppEvent that event has at least this one no-op subscriber, and a kick raised
        /// before any screen subscribes reaches only it.
        /// </summary>
        static AppEvent()
        {
            MemberSessionKicked += new EventHandler(AppEvent_MemberSessionKicked);
        }
        private static void AppEvent_MemberSessionKicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 交易数据：tpb
        /// </summary>
        public static event TPBHandler TPBData;
        public delegate void TPBHandler(List<TradePositionB> tpbList);
        /// <summary>
        /// The TPB, TPC and TPBC raisers hand over the list objects themselves, so handlers see the
        /// same lists the publisher holds, and any change a handler makes is visible to later
        /// handlers and to the publisher.
        /// </summary>
        public static void OnTPBData(List<TradePositionB> tpbList)
        {
            if (TPBData != null)
                TPBData(tpbList);
        }

        /// <summary>
        /// 交易数据：tpC
        /// </summary>
        public static event TPCHandler TPCData;
        public delegate void TPCHandler(List<TradePositionC> tpcList);
        public static void OnTPCData(List<TradePositionC> tpcList)
        {
            if (TPCData != null)
                TPCData(tpcList);
        }

        /// <summary>
        /// 交易数据：按数组 
        /// </summary>
        public static event TPBCHandler TPBCData;
        public delegate void TPBCHandler(List<TradePositionB> tpbList, List<TradePositionC> tpcList);
        public static void OnTPBCData(List<TradePositionB> tpbList, List<TradePositionC> tpcList)
        {
            if (TPBCData != null)
                TPBCData(tpbList, tpcList);
        }
        /// <summary>
        /// 交易数据：统计数据集
        /// </summary>
        public static event StatisticsHandler StatisticsData;
        public delegate void StatisticsHandler(AccountBusiness accountBusiness, StatisticsTradeB statisticsTradeDay, StatisticsTradeB statisticsTradeMonth);
        /// <summary>
        /// Day and month statistics share the StatisticsTradeB type, so only argument position
        /// tells them apart; swapping them at a call site still compiles.
        /// </summary>
        public static void OnStatisticsData(AccountBusiness accountBusiness, StatisticsTradeB statisticsTradeDay, StatisticsTradeB statisticsTradeMonth)
        {
            if (StatisticsData != null)
                StatisticsData(accountBusiness, statisticsTradeDay, statisticsTradeMonth);
        }

        /// <summary>
        /// 实盘已下委托
        /// </summary>
        public static event RealentrustRealdeliver RealentrustRealdeliverData;
        public delegate void RealentrustRealdeliver(List<RealentrustRealdeliverB> realentrustRealdeliverList);
        public static void OnRealentrustRealdeliverData(List<RealentrustRealdeliverB> realentrustRealdeliverList)
        {
            RealentrustRealdeliverData?.Invoke(realentrustRealdeliverList);
        }

        /// <summary>
        /// 委托当前页面变化
        /// </summary>
        public static event RealentrustCurrentPageChangedHandler RealentrustCurrentPageChanged;
        public delegate void RealentrustCurrentPageChangedHandler(int page);
        public static void OnRealentrustCurrentPageChanged(int page)
        {
            RealentrustCurrentPageChanged?.Invoke(page);
        }
        /// <summary>
        /// 委托总页数变化
        /// </summary>
        public static event RealentrustTotalPageChangedHandler RealentrustTotalPageChanged;
        public delegate void RealentrustTotalPageChangedHandler(int page);
        public static void OnRealentrustTotalPageChanged(int page)
        {
            RealentrustTotalPageChanged?.Invoke(page);
        }
        /// <summary>
        /// 交易员ID变化
        /// </summary>
        public static event RealentrustTraderChangedHandler RealentrustTraderChanged;
        public delegate void RealentrustTraderChangedHandler(int dealerId);
        public static void OnRealentrustTraderChanged(int dealerId)
        {
            RealentrustTraderChanged?.Invoke(dealerId);
        }

        /// <summary>
        /// 委托状态变化
        /// </summary>
        public static event RealentrustStatusChangedHandler RealentrustStatusChanged;
        public delegate void RealentrustStatusChangedHandler(string status);
        public static void OnRealentrustStatusChanged(string status)
        {
            RealentrustStatusChanged?.Invoke(status);
        }


        //最新一条委托信息广播
        public static event EventHandler<StringEventArgs> FuturesEntrustInfoEvent;
        public static void OnFuturesEntrustInfo(object sender, StringEventArgs args)
        {
            FuturesEntrustInfoEvent?.Invoke(sender, args);
        }

        //条件单数量发生变化广播
        public static event EventHandler<StringEventArgs> ConditionOrderCountEvent;
        public static void OnConditionOrderCountEvent(object sender, StringEventArgs args)
        {
            ConditionOrderCountEvent?.Invoke(sender, args);
        }

        //L2页面刚按下标志
        public delegate void CommitL2AutoSellChangedHandler(string status);
        public static event CommitL2AutoSellChangedHandler CommitL2AutoSellEvent;
        /// <summary>
        /// The entrust number reaches handlers through the delegate parameter named status.
        /// </summary>
        public static void OnCommitL2AutoSellEvent(string entrustNo)
        {
            CommitL2AutoSellEvent?.Invoke(entrustNo);
        }

        //委托自动垫单
        public delegate void CommitAutoSellEventChangedHandler(string entrustNo);
        public static event CommitAutoSellEventChangedHandler CommitAutoSellEvent;
        public static void OnCommitAutoSellEvent(string entrustNo)
        {
            CommitAutoSellEvent?.Invoke(entrustNo);
        }

        //港股通推送行情
        public delegate void HsTradeDataEventChangedHandler(byte[] hsTradeBytes);
        public static event HsTradeDataEventChangedHandler HsTradeDataEvent;

        /// <summary>
        /// Every handler receives the same byte array instance, so a handler that modifies it
        /// changes what later handlers see.
        /// </summary>
        public static void OnHsTradeDataEvent(byte[] hsTradeBytes)
        {
            HsTradeDataEvent?.Invoke(hsTradeBytes);
        }

        /// <summary>
        /// 显示最新的一条错误日志
        /// </summary>
        public delegate void PutErrorMsgChangedHandler(object sender);
        public static event PutErrorMsgChangedHandler PutErrorMsgEvent;
        /// <summary>
        /// args is not passed on; PutErrorMsgEvent handlers receive only sender.
        /// </summary>
        public static void OnPutErrorMsg(object sender, StringEventArgs args)
        {
            PutErrorMsgEvent?.Invoke(sender);
        }

        public delegate void TradeInfoTxtMouseEventHandler(object sender, object type);
        /// <summary>
        /// 鼠标点击左侧交易信息，买卖时1后退，撤买卖时强制撤单。
        /// </summary>
        public static event TradeInfoTxtMouseEventHandler tradeInfoTxtMouseEvent;

        /// <summary>
        /// type is passed as a plain object, so each handler has to test or cast it itself.
        /// </summary>
        public static void OnTradeInfoTxtMouseEvent(object sender, object type)
        {
            tradeInfoTxtMouseEvent?.Invoke(sender, type);
        }

        public delegate void l2TxtMouseEventHandler(string sender, object type);
        /// <summary>
        /// 鼠标点击L2对应根K线，买卖时后退，撤买卖时强制撤单。
        /// </summary>
        public static event l2TxtMouseEventHandler l2TxtMouseEvent;

        /// <summary>
        /// The form group id is passed into the delegate's parameter named sender.
        /// </summary>
        public static void OnL2TxtMouseEvent(string frmGroupId, object type)
        {
            l2TxtMouseEvent?.Invoke(frmGroupId, type);
        }

        public delegate void ApiShowL2EventHandler(object apiShowL2);
        /// <summary>
        /// 接口显示L2窗体
        /// </summary>
        public static event ApiShowL2EventHandler ApiShowL2Event;

        public static void OnApiShowL2Event(object apiShowL2)
        {
            ApiShowL2Event?.Invoke(apiShowL2);
        }

        public delegate void ClientMonitInfoEventHandler(object apiShowL2);
        /// <summary>
        /// 客户端监控事件
        /// </summary>
        public static event ClientMonitInfoEventHandler ClientMonitInfoEvent;

        public static void OnClientMonitInfoEvent(object clientMonitInfo)
        {
            ClientMonitInfoEvent?.Invoke(clientMonitInfo);
        }

        public delegate void CmptSetEventHandller(object cmptSetType);
        /// <summary>
        /// 设置的时候触发组件
        /// </summary>
        public static event CmptSetEventHandller CmptSetEvent;

        public static void OnCmptSetEvent(object cmptSetType)
        {
            CmptSetEvent?.Invoke(cmptSetType);
        }

    }
}
