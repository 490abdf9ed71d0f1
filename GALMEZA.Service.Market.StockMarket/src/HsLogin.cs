/*
 * Logs in to a market-data passport service over HTTP and keeps the session id in one lazily
 * created, process-wide instance. Login RSA-encrypts the password, builds a base/buzz/format form
 * string, signs it with HMAC-SHA1 using the configured agent key, posts it and parses the JSON
 * reply. On success it stores the sid, the credentials, the Lv2 flag and the Hong Kong stock
 * account, then raises LoginEvent. Reading LoginSid runs Login again with the stored credentials
 * whenever loginSidValue is empty and no login is running. A failed attempt clears loginSidValue,
 * so the next read tries again.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket
{
    public class HsLogin
    {

        static string agentKey = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentKey");
        static string rsaKey = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_RSAKey");
        /// <summary>
        /// Set to true while Login runs. The LoginSid getter skips its automatic login while this
        /// is true, so a read during a login returns the current loginSid without waiting.
        /// </summary>
        bool isLogining = false;
        public string loginSidValue;
        string baseURL = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_URL");
        string agentId = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AgentId");
        string appType = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_AppType");
        string clientType = Common.ConfigHelper.GetConfig("RenvaVan", "Renvavan_Interface_ClientType");
        /// <summary>
        /// Static initializers run in text order, so this only works because agentKey is declared
        /// above it.
        /// </summary>
        static byte[] agentByteKey = Encoding.UTF8.GetBytes(agentKey);
        string password;
        private DateTime lastLoginTime;

        public System.EventHandler<StringEventArgs> LoginEvent { get; set; }

        public string httpRequestParam;

        string areaTpye;
        
        public bool isTradeLogined { get; set; }

        public object lockObj = new object();

        private static HsLogin _instance;
        public static HsLogin Instance
        {
            get
            {
                return GetInstance();
            }
        }

        const int LONGIN_TIMEOUT = 3480;

        private static readonly object _lock = new object();

        private HsLogin()
        {
            lastLoginTime = DateTime.Now;
            Account = string.Empty;
            password = string.Empty;
            loginSid = string.Empty;
            loginSidValue = string.Empty;
            agentByteKey = Encoding.UTF8.GetBytes(agentKey);
           
        }

        public string Account { get; set; }

        public string strategyNo { get; set; }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        private static HsLogin GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new HsLogin();
                    }
                }
            }
            return _instance;
        }

        public string SID { get { return Instance.LoginSid; } }

        private string loginSid;

        public string LoginSid 
        { 
            get 
            {
                // The check is repeated inside the lock so that a caller who waited there does not
                // start a second login once the first one has filled loginSidValue.
                if (!isLogining&&string.IsNullOrEmpty(loginSidValue))
                {
                    lock (Instance)
                    {
                        if (!isLogining && string.IsNullOrEmpty(loginSidValue))
                            Login(areaTpye, Account, password);
                    }
                }    
                // The getter returns loginSid, not loginSidValue, and a failed login clears only
                // loginSidValue.
                return loginSid; 
            } 
            set { loginSid = value; } 
        }

        public bool IsLv2 { get; set; }//是否是高级行情
        
        public string HKStockAccount { get; set; }

        public string LastError
        {
            get; set;
        }
        public JObject LastJSON
        {
            get;
            set;
        }
        private bool Login(string areaType, string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return false;

            string RSAkey = Rsa.RSAPublicKeyJava2DotNet(rsaKey);

            string tpwd = Rsa.RSAEncrypt(password, RSAkey);
            // Every '+' in the Base64 ciphertext becomes a space before the password goes into the
            // request body.
            tpwd = tpwd.Replace("+", " ");//把+转换成空格
            isLogining = true;

            bool isLogin = false;
            string url = baseURL + "/passport/login";
            long timestamp = ExDateTime.GetTime(DateTime.Now);

            StringBuilder strb = new StringBuilder();
            string areacode = string.Empty;
            Service.AreaType type = Service.AreaType.CH;

            // The area is chosen by account length: 11 characters selects CH ("0086"), fewer
            // selects HK ("0852"), and more keeps the CH default. For example, an 8-character
            // account is sent with "0852".
            if(username.Length ==11)
            {
                type = Service.AreaType.CH;
            }
            else if(username.Length<11)
            {
                type = Service.AreaType.HK;
            }

            switch (type)
            {
                case Service.AreaType.NZL:
                    areacode = "NZL";
                    break;
                case Service.AreaType.HK:
                    areacode = "0852";
                    break;
                case Service.AreaType.CH:
                    areacode = "0086";
                    break;
            }

            if (areacode.Equals(Service.AreaType.NZL))
                areacode = Service.AreaType.NZL.ToString();

            strb.Append("base=").Append($"{{\"timestamp\":\"{timestamp}\",\"agentId\":\"{agentId}\",\"appType\":\"{appType}\",\"clientType\":\"{clientType}\"}}");
            strb.Append("&buzz=").Append($"{{\"account\":\"{username}\",\"password\":\"{tpwd}\",\"countryCode\":\"{areacode}\"}}");
            strb.Append("&format=json");
            httpRequestParam = strb.ToString();
            // The signature covers the whole string built so far, in base, buzz, format order, and
            // is appended after it. Changing any field or the order changes the sign.
            string sign = Convert.ToBase64String(Common.HMACSHA1Util.Encrypt(httpRequestParam, agentByteKey));
            httpRequestParam = httpRequestParam + "&sign=" + sign;
            try
            {
                string httpResult = HttpHelper.HttpPost(url, httpRequestParam);
                JObject jo = JObject.Parse(httpResult);
                if (jo["sid"] != null && !string.IsNullOrEmpty(jo["sid"].ToString()))
                {
                    lastLoginTime = DateTime.Now;
                    LastJSON = jo;
                    loginSidValue = jo["sid"].ToString();
                    LoginSid = jo["sid"].ToString();
                    Logger.Singleton.Info("登陆行情返回sid");
                    LoginEvent?.Invoke(this, new StringEventArgs(loginSid));
                    this.Account = username;
                    this.areaTpye = areaType;
                    this.password = password;
                    // If "member" or "lv2" is missing, the exception goes to the catch below. That
                    // catch clears loginSidValue after LoginSid has been set and LoginEvent has
                    // been raised.
                    this.IsLv2 = jo["member"]["lv2"].Value<int>() != 0;
                    if (this.IsLv2)
                        this.HKStockAccount = jo["member"]["stockAccount"].Value<string>();
                    isLogin = true;
                }
                else
                {
                    loginSidValue = null;
                    this.LastError = jo["ro"]["respMsg"].ToString();
                }
            }
            catch (Exception ex)
            {
                loginSidValue = null;
                LastError = "登录失败,请稍后重新登录";
                Logger.Singleton.Info("华盛平台账号登录错误", ex);
            }
            // The catch handles every Exception, so the flag is reset on both success and failure.
            isLogining = false;
            return isLogin;
        }

        /// <summary>
        /// This reuses the credentials stored by the last successful login. It returns false until
        /// one has happened, because the constructor leaves Account and password empty.
        /// </summary>
        public bool Login()
        {
            if (string.IsNullOrEmpty(this.Account) || string.IsNullOrEmpty(this.password))
                return false;

            return Login(areaTpye, Account, password);
        }

        /// <summary>
        /// 异步登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task<bool> LoginAsync(string areatype,string username, string password)
        {
           // The blocking Login runs on a thread-pool thread, so the caller does not wait on the
           // HTTP post.
           return await Task<bool>.Run(() =>
           {
              return Login(areatype,username, password);
           });
        }

        /// <summary>
        /// This uses the stored credentials and returns to its caller before the login finishes.
        /// Its result is not surfaced.
        /// </summary>
        public async void LoginAsync()
        {
            await LoginAsync(areaTpye,Account, password);
        }
    }
}
