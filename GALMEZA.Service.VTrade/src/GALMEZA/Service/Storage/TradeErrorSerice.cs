/*
 * Records trade errors through static helpers: each fills an ErrorMsg with a message, platform,
 * account, symbol and operate type, stores it through SqliteStorage and raises
 * AppEvent.OnRefreshErrorMsg so listeners reload. Platform and account come from the stock login
 * singleton or, for futures, from the futures login singleton.
 */
using System;
using GALMEZA.Service.Model;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Common.Extends;

namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// 交易错误日志服务 增加错误的日志记录，多个地方调用抽提一个类
    /// </summary>
    public class TradeErrorSerice
    {
        /// <summary>
        /// 增加止盈止损错误日志
        /// </summary>
        public static void AddStopOrderErrorMsg(TradeType tradeType, string symbol, string bs)
        {
            VTrade.VTradeLogin instance = VTrade.VTradeLogin.GetInstance();
            ErrorMsg errorMsg = new ErrorMsg();
            // Trade types other than Stock and Futures leave Msg, Platform and Account unset, and
            // the record is still stored.
            switch (tradeType)
            {
                case TradeType.Stock:
                    errorMsg.Msg = "行情不稳定，建议使用交易面板下单";
                    errorMsg.Platform = instance.Platform;
                    errorMsg.Account = instance.Account;
                    break;
                case TradeType.Futures:
                    errorMsg.Msg = "行情不稳定，建议使用交易面板下单";
                    errorMsg.Platform = VTrade.VTradeFuturesLogin.Instance.Platform;
                    errorMsg.Account = VTrade.VTradeFuturesLogin.Instance.Account;
                    break;
            }
            errorMsg.ErrorCode = 0;
            // Only "1" maps to 委买; any other value, such as "2", is stored as 委卖.
            errorMsg.OperateType = bs.Equals("1") ? "委买" : "委卖";
            errorMsg.Symbol = symbol;
            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(null, null);
        }

        /// <summary>
        /// 增加止盈止损不在可交易时间日志
        /// </summary>
        public static void AddNoRightTradeTimeErrorMsg(OrderType orderType, string symbol, string bs)
        {
            ErrorMsg errorMsg = new ErrorMsg();

            var login = VTrade.VTradeLogin.GetInstance();
            // Only the two bidding order types are recorded, both with the stock login's platform
            // and account; any other OrderType returns without storing anything.
            switch (orderType)
            {
                case OrderType.Bidding:
                    errorMsg.Msg = "非竞价时段,不能下单";
                    errorMsg.Platform = login.Platform;
                    errorMsg.Account = login.Account;
                    Logger.Singleton.Info(errorMsg.Msg);
                    break;
                case OrderType.BiddingAndLimited:
                    errorMsg.Msg = "非竞价限价时段,不能下单";
                    errorMsg.Platform = login.Platform;
                    errorMsg.Account = login.Account;
                    Logger.Singleton.Info(errorMsg.Msg);
                    break;
                default:
                    return;
            }
            errorMsg.ErrorCode = 0;
            errorMsg.OperateType = bs.Equals("1") ? "委买" : "委卖";
            errorMsg.Symbol = symbol;
            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(null, null);
        }

        /// <summary>
        /// 显示权限错误日志
        /// </summary>
        public static void ShowPermissionError(TradeType tradeType, string symbol, string bs)
        {
            var instance = VTrade.VTradeLogin.GetInstance();
            ErrorMsg errorMsg = new ErrorMsg();
            // Other trade types leave Msg unset.
            switch (tradeType)
            {
                case TradeType.Stock:
                    errorMsg.Msg = "您没有股票交易权限,请先开通权限！";
                    errorMsg.Platform = instance.Platform;
                    break;
                case TradeType.Futures:
                    errorMsg.Msg = "您没有期货交易权限,请先开通权限！";
                    errorMsg.Platform = VTrade.VTradeFuturesLogin.Instance.Platform;
                    break;
            }
            // The account comes from the stock login when it has one, otherwise from the futures
            // login, whatever the trade type; ErrorCode is not set in this method.
            errorMsg.Account = string.IsNullOrEmpty(instance.Account) ? VTrade.VTradeFuturesLogin.Instance.Account : instance.Account;
            errorMsg.Symbol = symbol;
            errorMsg.OperateType = bs.Equals("1") ? "委买" : "委卖";
            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(null, null);
        }

        /// <summary>
        /// 添加券商合规检测错误日志
        /// </summary>
        public static void AddChineseBrokerComplianceErrorMsg(string symbol, string bs, string errorinfo, string strategyNo)
        {
            VTrade.VTradeLogin instance = VTrade.VTradeLogin.GetInstance();
            ErrorMsg errorMsg = new ErrorMsg();
            // The caller's text becomes the message, and bs is stored unchanged rather than mapped
            // to 委买 or 委卖.
            errorMsg.Msg = errorinfo;
            errorMsg.Platform = instance.Platform;
            errorMsg.Account = instance.Account;
            errorMsg.ErrorCode = 0;
            errorMsg.OperateType = bs;
            errorMsg.Symbol = symbol;
            SqliteStorage.Instance.AddErrorMsg(errorMsg);
            AppEvent.OnRefreshErrorMsg(null, null);
        }
    }
}
