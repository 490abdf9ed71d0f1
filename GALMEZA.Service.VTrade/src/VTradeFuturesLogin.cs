/*
 * Holds one futures trading login and hands out its token, logging in again over HTTP when the
 * token is empty or stale. The static constructor creates Instance; callers set Platform and the
 * credentials or call LoginTradeAsync, and the static token property reads through Instance.
 * LoginTrade posts form data to the live or simulation endpoint chosen by Platform and stores the
 * returned token.
 */
using System;
using System.Net.Http;

using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using GALMEZA.Common;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Storage.Model;

namespace GALMEZA.Service.VTrade
{
    public class VTradeFuturesLogin
    {
        public static readonly object lockObj = new object();
        /// <summary>
        /// Set true after a login returns a non-empty token.
        /// </summary>
        public static bool FuturesPermission;


        public static VTradeFuturesLogin Instance { get; set; }
        public string Password { get; set; }
        public string Platform{ get; set; }
        public string Account { get; set; }
        public static string LoginIP = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_LoginIPAddress");
        public static string LoginPort = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_LoginPort");
        private static readonly string LoginIP_Sim = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_LoginIPAddress_Sim");
        private static readonly string LoginPort_Sim = ConfigHelper.GetConfig("VTrade", "VTrade_FTrade_LoginPort_Sim");
        /// <summary>
        /// Both endpoints are built from config values; url_Sim is shared by every instance.
        /// </summary>
        readonly string url = "http://" + LoginIP + ":" + LoginPort + "/api/login";
        private static readonly string url_Sim = "http://" + LoginIP_Sim + ":" + LoginPort_Sim + "/api/login";
        public static string Role = ConfigHelper.GetConfig("VTrade", "FVTrade_Trade_Role");
        private string postData = null;
        public DateTime lastLoginTime;
        public EventHandler<StringEventArgs> LoginTradeEvent { get; set; }

        private string LoginTokenValue;
        private VTradeFuturesLogin()
        {
            lastLoginTime = DateTime.MinValue;
            Account = string.Empty;
            Password = string.Empty;
            LoginTokenValue = string.Empty;
        }
        static VTradeFuturesLogin()
        {
            Instance = new VTradeFuturesLogin();
        }
        public static string token
        {
            get
            {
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
                // 9,000,000,000 ticks is 900 seconds, so a re-login runs when the token is empty
                // or the last attempt is over 15 minutes old. It runs only if Account and Password
                // are both set; otherwise the current value, possibly empty, is returned.
                if (string.IsNullOrEmpty(LoginTokenValue) || (DateTime.Now.Ticks - lastLoginTime.Ticks) > 9000000000)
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
            // The time is stamped before the request, so a failed login also waits out the window
            // before the next retry.
            lastLoginTime = DateTime.Now;
            string loginUrl = url;
            //判断券商模拟环境标志
            if (Platform.Equals("1")) loginUrl = url_Sim;
            // "0" is rewritten to "2" and kept on the property, so later logins send "2".
            if (Platform.Equals("0")) Platform = "2";
            postData = "account=" + StockAccount + "&password=" + StockPwd + "&role=" + Role + "&platform=" + Platform + "&market=HKFE";
            var res = HttpHelper.HttpPost(loginUrl, postData);
            if (string.IsNullOrEmpty(res))
            {
                Logger.Singleton.Error("登录错误！请求后返回的信息为空。");
                return false;
            }
            else
            {
                var jObject = JObject.Parse(res);
                LoginToken = jObject["token"].ToString();
                // The event fires before the token is checked; credentials are stored only when
                // the token is non-empty.
                LoginTradeEvent?.Invoke(LoginTokenValue, null);
                if (!string.IsNullOrEmpty(LoginTokenValue))
                {
                    FuturesPermission = true;
                    Account = StockAccount;
                    Password = StockPwd;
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
