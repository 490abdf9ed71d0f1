/*
 * Two independent clients for the risk-control backend share this file. RiskLogin is a lazily
 * created singleton that logs in over HTTP with an MD5-hashed password, caches the returned token
 * and quietly logs in again when a token is read after 23 hours. A successful login raises
 * RiskLoginTradeEvent, which is how the socket client in HsRiskClient learns it can send its own
 * login frame. RiskMgtServer is an eagerly created singleton holding an HP-Socket pack-mode TCP
 * connection. Requests are 3DES-encrypted, and each reply is routed to the callbacks registered
 * under the reply's "Key" string.
 */
using HPSocketCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Storage;
using GALMEZA.Service.Storage.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;


namespace GALMEZA.Service.RiskMgt
{
    public class RiskLogin
    {
        #region 构造函数
        /// <summary>
        /// 风控交易登录
        /// </summary>
        public static object lockObj = new object();
        /// <summary>
        /// Base login endpoint; isDaliy and Platform decide which of the four configured endpoints
        /// LoginRisk posts to.
        /// </summary>
        public static string url = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress");

        public static string url_Daliy = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress_Daliy");

        //模拟盘
        private static readonly string url_Sim = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress_Sim");
        private static readonly string url_Sim_Daliy = ConfigHelper.GetConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress_Sim_Daliy");

        public static string Role = ConfigHelper.GetConfig("RiskMgt", "VTrade_Trade_Role");

        private static readonly object _lock = new object();

        private static RiskLogin _instance;
        /// <summary>
        /// Creation uses double-checked locking on _lock, so concurrent first reads still produce a
        /// single instance.
        /// </summary>
        public static RiskLogin Instance => GetInstance();

        public bool isDaliy { get; set; }
        /// <summary>
        /// Static and shared by every caller; it only ever becomes true after a login that returned
        /// a non-empty token.
        /// </summary>
        public static bool HKStockPermission = false;
        private string postData;
        /// <summary>
        /// Stamped by LoginRisk at the start of each attempt and compared by LoginToken to decide
        /// when to log in again.
        /// </summary>
        public DateTime lastLoginTime;

        public ChannelInfo channelInfo { get; set; }
        public string Password { get; set; }

        public string Platform { get; set; }

        public string Account { get; set; }

        private string LoginTokenValue;

        /// <summary>
        /// Raised with the new token as sender and null arguments; HsRiskClient subscribes to it to
        /// send its socket login.
        /// </summary>
        public  EventHandler<StringEventArgs> RiskLoginTradeEvent { get; set; }

        private static RiskLogin GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                        _instance = new RiskLogin();
                }
            }
            return _instance;
        }
        private RiskLogin()
        {
            lastLoginTime = DateTime.MinValue;
            Account = string.Empty;
            Password = string.Empty;
            LoginTokenValue = string.Empty;
        }


        public static string token
        {
            get
            {
                // Locks the singleton itself, so concurrent readers cannot trigger overlapping
                // automatic re-logins through this property.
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
                // Re-login happens when the token is empty or older than 23 × 60 = 1380 minutes.
                // For example, a login at 08:00 read again at 07:30 the next day is 1410 minutes
                // old and refreshes.
                if (string.IsNullOrEmpty(LoginTokenValue) || (DateTime.Now - lastLoginTime).TotalMinutes > 23 * 60)
                {
                    // Credentials are only stored after a successful login, so before the first
                    // success this getter returns the empty token without contacting the server.
                    if (!string.IsNullOrEmpty(Account) && !string.IsNullOrEmpty(Password))
                    {
                        LoginRisk(Account, Password);
                    }
                }
                return LoginTokenValue;
            }
            set
            {
                // Guards only the write; the getter reads LoginTokenValue without this lock.
                lock (lockObj)
                {
                    LoginTokenValue = value;
                }
            }
        }

        #region 登录风控

        private bool LoginRisk(string StockAccount, string StockPwd)
        {
            // Stamped before the request, so a failed attempt also restarts the 23-hour window. An
            // empty token still forces another try on the next read.
            lastLoginTime = DateTime.Now;

            string curl;

            // Platform "1" selects the simulation endpoints. Any other value uses the live ones,
            // and isDaliy picks the daily variant of either.
            if (isDaliy)
            {
                curl = Platform.Equals("1") ? url_Sim_Daliy : url_Daliy;
            }
            else
            {
                curl = Platform.Equals("1") ? url_Sim : url;
            }

            // Only the MD5 hash leaves the process; the plain password is kept in memory for
            // automatic re-login.
            var StockPwdMD5 = Md5Util.GetMD5str(StockPwd);

            // Platform must be a numeric string because it is parsed into Channel, and channelInfo
            // must be set before the first login.
            var content = new
            {
                TradeType = channelInfo.channelCodePro,
                UserId = StockAccount,
                Password = StockPwdMD5,
                Channel = int.Parse(Platform),
                ReadOnly = true
            };
            var postData = JsonConvert.SerializeObject(content, Formatting.None);
            string fundJsonData = HttpHelper.HttpPostJson(curl, postData);

            if (string.IsNullOrEmpty(fundJsonData))
            {
                Logger.Singleton.Error("登录错误！请求后返回的信息为空。");
                return false;
            }

            // The token value is masked in the log by the regex, which matches a "token" JSON
            // field case-insensitively.
            Logger.Singleton.Info("登陆风控回报:" + Regex.Replace(fundJsonData, "\"token\"\\s*:\\s*\"[^\"]*\"", "\"token\":\"***\"", RegexOptions.IgnoreCase));
            JObject json = JObject.Parse(fundJsonData);

            // 是否成功
            if ((bool)json["success"])
            {
                // The setter is used here so the write goes through lockObj.
                LoginToken = json["model"]["token"].ToString();
                // Credentials are saved only when a non-empty token arrives, so a failed login
                // leaves the previous Account and Password in place.
                if (!string.IsNullOrEmpty(LoginTokenValue))
                {
                    HKStockPermission = true;
                    Account = StockAccount;
                    Password = StockPwd;
                    // Reading LoginToken here cannot trigger another login, because the token is
                    // non-empty and lastLoginTime was just set.
                    RiskLoginTradeEvent?.Invoke(LoginToken, null);
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Uses the stored credentials, which are empty until a LoginTradeAsync call has succeeded.
        /// </summary>
        public void Login()
        {
            LoginRisk(Account, Password);
        }

        public async Task<bool> LoginTradeAsync(string StockAccount, string StockPwd)
        {
            // Moves the blocking HTTP post onto the thread pool; the result is LoginRisk's success
            // flag.
            return await Task.Run(() =>
            {
                return LoginRisk(StockAccount, StockPwd);
            });
        }
    }

    #endregion


    /// <summary>
    /// Its single instance is built by the static constructor, which connects at once, so touching
    /// Instance opens the connection.
    /// </summary>
    public class RiskMgtServer
    {
        /// <summary>
        /// 全局对象实例
        /// </summary>
        public static RiskMgtServer Instance { get; set; }

        /// <summary>
        /// 设置是否已连接成功
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// 添加子账户到风控服务消息
        /// </summary>
        public event EventHandler AddTradeStaff;

        /// <summary>
        /// Not read or written anywhere in this file.
        /// </summary>
        public static object form;

        /// <summary>
        /// 静态构造
        /// </summary>
        static RiskMgtServer()
        {
            Instance = new RiskMgtServer();
        }

        /// <summary>
        /// 风控连接对象
        /// </summary>
        TcpPackClient tpClient;


        /// <summary>
        /// 请求后，需要处理的委托集合
        /// </summary>
        Dictionary<Action<object, object>, string> dicMsg;

        /// <summary>
        /// 构造
        /// </summary>
        private RiskMgtServer()
        {
            // Maps each callback delegate to the reply key it waits for. A delegate appears at
            // most once, so re-registering the same delegate only changes its key.
            dicMsg = new Dictionary<Action<object, object>, string>();
            //初始化风控连接客户端
            tpClient = new TcpPackClient();
            // HP-Socket pack mode frames every message with a header that carries this flag and a
            // length. The server side must use the same flag and a compatible size limit or frames
            // are rejected.
            tpClient.PackHeaderFlag = 0xff;
            // 2 × 1024 × 1024 = 2,097,152 bytes is the largest frame accepted in either direction.
            tpClient.MaxPackSize = 2 * 1024 * 1024;
            //连接配置事件
            tpClient.OnPrepareConnect += (s, e) => { return HandleResult.Ok; };
            //连接回调
            tpClient.OnConnect += (s) => { IsConnected = true; return HandleResult.Ok; };
            //发送
            tpClient.OnSend += (s, bytes) => { return HandleResult.Ok; };
            //接收的事件
            tpClient.OnReceive += TpClient_OnReceive;
            //断开连接
            tpClient.OnClose += (s, option, error) => { IsConnected = false; return HandleResult.Ok; };

            // The connect is started from the constructor, so IsConnected only turns true later,
            // when OnConnect fires.
            StartServer();
        }

        /// <summary>
        /// 风控提供方 接收消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private HandleResult TpClient_OnReceive(TcpClient sender, byte[] bytes)
        {
            try
            {
                // Replies are UTF-16 text holding 3DES-CBC ciphertext. The key and IV come from
                // app settings and must match those used in SendMessage.
                JObject json = JObject.Parse(RiskMgtDataEncryption.Decrypt3Des(System.Text.Encoding.Unicode.GetString(bytes), ConfigHelper.GetConfigByAppset("AppSetData", "riskmgtdeskey"), System.Security.Cryptography.CipherMode.CBC, ConfigHelper.GetConfigByAppset("AppSetData", "riskmgtdesiv")));
                if (json["Key"] != null)
                {
                    string key = json["Key"].ToString().Trim();
                    // Both stay null for keys not listed in the switch, and the callbacks
                    // registered for such keys then receive nulls.
                    object result = null;
                    object content = null;
                    switch (key)
                    {
                        //验证登录
                        case "Login":
                            // A missing Result gives a null bool rather than false.
                            result = json["Result"]?.Value<bool>();
                            content = json["Content"] == null ? "未知的系统异常" : json["Content"].ToString();
                            Logger.Singleton.Debug("风控系统登录返回结果:" + json.ToString());
                            break;
                        case "AddTradeStaff":
                            result = json["Result"]?.Value<bool>();
                            content = json["Account"]?.ToString();

                            //激发添加子账户到风控后端时的委托
                            AddTradeStaff?.BeginInvoke(content, null, null, null);
                            break;
                        case "SelectMyStock":
                            result = json["Result"]?.Value<bool>();
                            content = json["Content"]?.ToString();
                            lock (dicMsg)
                            {
                                var action = dicMsg.ElementAt(0).Key;
                                if (dicMsg[action].Equals(key))
                                {
                                    action?.Invoke(result, content);
                                    dicMsg.Remove(action);
                                }
                            }
                            break;
                        case "GetSocketTip":
                        case "GetLayout":
                            result = json["Result"]?.Value<bool>();
                            // All whitespace, including line breaks inside the content, is removed
                            // before it reaches the callbacks.
                            content = Regex.Replace(json["Content"].ToString(), @"\s", "");
                            break;
                    }
                    // The loop walks backwards so removing an entry does not shift the entries
                    // still to be visited. Each matching callback runs once and is then dropped.
                    lock (dicMsg)
                    {
                        for (int i = dicMsg.Count - 1; i >= 0; i--)
                        {
                            var action = dicMsg.ElementAt(i).Key;
                            if (dicMsg[action].Equals(key))
                            {
                                action?.Invoke(result, content);
                                dicMsg.Remove(action);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Decryption, parse and callback errors are only logged; returning Ok keeps the
                // connection open.
                Logger.Singleton.Error("接收系统服务器消息异常！" + ex.Message);
            }
            return HandleResult.Ok;
        }


        /// <summary>
        /// 启动服务
        /// </summary>
        private void StartServer()
        {
            try
            {
                string ip = ConfigHelper.GetConfig("RiskMgt", "VTrade_RiskMgt_IPAddress");
                // A missing or non-numeric port throws here and ends up in the log instead of
                // propagating.
                ushort port = Convert.ToUInt16(ConfigHelper.GetConfig("RiskMgt", "VTrade_RiskMgt_Port"));

                //开启连接风控服务
                tpClient.Connect(ip, port, true);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"风控系统服务连接错误！", ex);
            }
        }

        /// <summary>
        /// 向风控后端发送请求
        /// </summary>
        /// <returns></returns>
        public bool SendMessage(Action<object, object> action, string msg, string content = "")
        {
            bool ret = false;

            try
            {
                // 不要回复的请求(如 InsertMyStock)不带回调: 空键进字典会抛出, 请求就发不出去
                if (action != null)
                {
                    lock (dicMsg)
                {
                    // The callback is registered before sending, so a reply cannot arrive before
                    // its handler exists.
                    dicMsg.AddOrUpdate(action, msg);
                }
                }
                Logger.Singleton.Debug($"发送消息到风控系统。 msg:{msg}");

                byte[] bytes = null;
                // The content string is encrypted as given; the caller is responsible for its
                // format.
                string aesJson = RiskMgtDataEncryption.Encrypt3Des(content, ConfigHelper.GetConfigByAppset("AppSetData", "riskmgtdeskey"), System.Security.Cryptography.CipherMode.CBC, ConfigHelper.GetConfigByAppset("AppSetData", "riskmgtdesiv"));
                bytes = System.Text.Encoding.Unicode.GetBytes(aesJson);
                // When disconnected, nothing is sent and a reconnect is started instead. The
                // method then returns false, but any registered callback stays in dicMsg.
                if (IsConnected)
                {
                    ret = tpClient.Send(bytes, bytes.Length);
                }
                else
                {
                    StartServer();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("风控系统请求异常！" + ex.Message);
            }
            return ret;
        }
    }
}
