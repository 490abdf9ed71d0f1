/*
 * Creates one stock trading login on first use and keeps its token current, logging in again over
 * HTTP when the token is empty or older than the window. Callers set Platform, isDaliy,
 * channelInfo and the credentials, then call LoginTradeAsync or read token. LoginTrade picks one
 * of four configured endpoints, hashes the password, masks the token in its log line and raises
 * LoginTradeEvent only on success.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;

using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using GALMEZA.Common;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Common.Extends;
using System.Security.Policy;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using GALMEZA.ChineseBrokerCompliance;

namespace GALMEZA.Service.VTrade
{
    public class VTradeLogin
    {
        private static VTradeLogin Instance { get; set; }

        /// <summary>
        /// Set true once a login returns a non-empty token.
        /// </summary>
        public bool HKStockPermission;

        public ChannelInfo channelInfo { get; set; }

        public static readonly object lockObj = new object();

        public string Password { get; set; }
        private string _Platform;
        public string Platform
        {
            get { return _Platform; }
            set
            {
                _Platform = value;
            }
        }

        /// <summary>
        /// isDaliy selects the Daliy pair of endpoints, and Platform "1" selects the simulation
        /// endpoint within each pair.
        /// </summary>
        public static string url = ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginIPAddress");
        private static string url_Sim = ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginIPAddress_Sim");
        public static string url_Daliy = ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginIPAddress_Daliy");
        private static string url_Sim_Daliy = ConfigHelper.GetConfig("VTrade", "VTrade_Trade_LoginIPAddress_Sim_Daliy");

        public bool isDaliy { get; set; }
        public static string Role = ConfigHelper.GetConfig("VTrade", "VTrade_Trade_Role");
        public string Account { get; set; }
        public StrategyNoAccount strategyNoAccount { get; set; }
        private string postData = null;
        public DateTime lastLoginTime;

        public EventHandler<StringEventArgs> LoginTradeEvent { get; set; }


        /// <summary>
        /// The outer null check skips the lock once Instance exists; the inner one stops two
        /// threads that both saw null from each creating an instance.
        /// </summary>
        public static VTradeLogin GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                        Instance = new VTradeLogin();
                }
            }

            return Instance;
        }

        private static readonly object _lock = new object();

        private string LoginTokenValue;
        private VTradeLogin()
        {
            lastLoginTime = DateTime.MinValue;

            Account = string.Empty;
            Password = string.Empty;
            LoginTokenValue = string.Empty;
        }
        public string token
        {
            get
            {
                // Reads go through the static Instance under a lock on it, so concurrent callers
                // that trigger a re-login wait for one another.
                lock (Instance)
                {
                    return Instance.LoginToken;
                }
            }
        }
        public string LoginToken
        {
            get
            {
                // Example: a last attempt 1,400 minutes ago exceeds 1,380, so a re-login runs if
                // Account and Password are set; at 1,000 minutes the stored token is returned
                // unchanged.
                if (string.IsNullOrEmpty(LoginTokenValue) || (DateTime.Now - lastLoginTime).TotalMinutes > (1380))//23小时
                {
                    if (!string.IsNullOrEmpty(Account) && !string.IsNullOrEmpty(Password))
                    {
                        LoginTrade(Account, Password);
                    }
                }
                return LoginTokenValue;
            }
            set
            {
                lock (lockObj)
                {
                    LoginTokenValue = value;
                }
            }
        }
        private bool LoginTrade(string StockAccount, string StockPwd)
        {
            // Stamped before the request, so a failed attempt also waits out the window before the
            // getter retries.
            lastLoginTime = DateTime.Now;
            string loginUrl;
            if (isDaliy)
            {
                // For example, isDaliy true with Platform "0" gives url_Daliy, and isDaliy false
                // with Platform "1" gives url_Sim.
                loginUrl = Platform.Equals("1") ? url_Sim_Daliy : url_Daliy;
            }
            else
            {
                loginUrl = Platform.Equals("1") ? url_Sim : url;
            }

            string md5Pwd = Md5Util.GetMD5str(StockPwd);

            // The password goes through Md5Util.GetMD5str and is sent with encryptFlag=true;
            // channelInfo must be set before login because clientType is read from it.
            postData = "account=" + StockAccount + "&password=" + md5Pwd + "&role=" + Role + "&platform=" + Platform + "&clientType=" + channelInfo.channelCodePro.ToString() + "&encryptFlag=true";
            var res = HttpHelper.HttpPost(loginUrl, postData);
            if (string.IsNullOrEmpty(res))
            {
                Logger.Singleton.Error("登录错误！请求后返回的信息为空。");
                return false;
            }
            else
            {
                // The regex replaces the token value in the logged reply with *** so the raw token
                // does not reach the log.
                Logger.Singleton.Info("登陆交易回报:" + Regex.Replace(res, "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\""));
                var jObject = JObject.Parse(res);
                // A reply without a token yields null here, which fails the check below.
                LoginToken = jObject["token"]?.ToString();
                if (!string.IsNullOrEmpty(LoginTokenValue))
                {
                    HKStockPermission = true;
                    Account = StockAccount;
                    Password = StockPwd;
                    // LoginToken re-reads through the getter; lastLoginTime was just set, so it
                    // returns the stored value without another login.
                    LoginTradeEvent?.Invoke(LoginToken, null);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public async Task<bool> LoginTradeAsync(string StockAccount, string StockPwd)
        {
            // Runs the blocking login on a thread-pool thread.
            return await Task.Run(() =>
            {
                return LoginTrade(StockAccount, StockPwd);
            });
        }
    }
}
