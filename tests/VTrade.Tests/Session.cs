using System;
using System.IO;
using GALMEZA.Common;
using GALMEZA.Service.Storage.Model;
using GALMEZA.Service.VTrade;

namespace VTrade.Tests
{
    /// <summary>
    /// The trade session both gateways use: simulation platform "1", logged in with tokens, the
    /// application data folder in a temporary place (Mono follows XDG_CONFIG_HOME).
    /// </summary>
    internal static class Session
    {
        static Session()
        {
            string appData = Path.Combine(Path.GetTempPath(), "vt-vtrade-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            ConfigHelper.InitConfigService();

            VTradeLogin login = VTradeLogin.GetInstance();
            login.Platform = "1";
            login.Account = "A1";
            login.LoginToken = "T1";
            login.lastLoginTime = DateTime.Now;
            login.channelInfo = new ChannelInfo { channelName = "ch1" };
            login.strategyNoAccount = new StrategyNoAccount { checkip = false, checkvpn = false };
            login.HKStockPermission = true;
            VTradeFuturesLogin.Instance.LoginToken = "FT1";
            VTradeFuturesLogin.Instance.lastLoginTime = DateTime.Now;
        }

        public static void Start()
        {
        }
    }
}
