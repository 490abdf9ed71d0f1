/*
 * Authenticates API clients against the trading login's account and password and checks the token
 * on later requests. A successful login creates a new GUID token and keeps it in a private field.
 * CheckToken accepts a request only when its Token field equals that value. Login replies carry
 * statues 0 on success and -1 on failure, and any exception is folded into a failure reply.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using GALMEZA.Service.VTrade;

namespace GALMEZA.Service.TradeOpenApi.Login
{

    /// <summary>
    /// API登陆服务
    /// </summary>
    public class ApiLoginService : IApiLoginService
    {
        //登陆消息
        public string errorMsg { get; set; }
        //是否已经登陆
        public bool isLogined { get; set; }
        /// <summary>
        /// One token per service instance, shared by every client. Until the first successful login
        /// it stays empty, and CheckToken rejects empty tokens, so no request can pass before a
        /// login.
        /// </summary>
        private string loginToken = "";

        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        /// <summary>
        /// 检测请求的Tocken
        /// </summary>
        /// <returns></returns>
        public bool CheckToken(string reqID, int requestType, JObject js, out object errorMsg)
        {
            errorMsg = null;

            // A missing Token field and a mismatched token give different error messages with the
            // same shape.
            if (js.ContainsKey("Token"))
            {
                string token = js["Token"].ToString();
                // The comparison is ordinal and case-sensitive, and each new login replaces the
                // value, so a token from an earlier login no longer matches.
                if ((!string.IsNullOrEmpty(token))
                    && token.Equals(loginToken))
                {
                    return true;
                }
                else
                {
                    errorMsg = GetErrorOrderMsg(reqID, requestType, "tocken与登陆tocken不一致");
                    return false;
                }
            }
            else
            {
                errorMsg = GetErrorOrderMsg(reqID, requestType, "接口未包含登陆tocken");
                return false;
            }
        }


        private object GetErrorOrderMsg(string reqID, int requestType, string msg)
        {
            return new { reqID = reqID, requestType = requestType, statues = -1, requestId = reqID, msg = msg };
        }

        /// <summary>
        /// 判断是登陆
        /// </summary>
        /// <returns></returns>
        public bool JugeLogin(string getRequestId, int getRequestType, JObject js, out object responseObj)
        {
            try
            {
                // Both fields must be present. Values are compared as strings after ToString, so a
                // numeric JSON password is compared by its text.
                if (js.ContainsKey("Account") && js.ContainsKey("Password"))
                {
                    string account = js["Account"].ToString();
                    string pwd = js["Password"].ToString();

                    //验证登陆
                    if (account.Equals(vTradeLogin.Account) && pwd.Equals(vTradeLogin.Password))
                    {
                        // A new GUID on every success invalidates the token given to any earlier
                        // client.
                        loginToken = Guid.NewGuid().ToString();
                        SaveTradeInfoLog(account + "登录成功");

                        isLogined = true;

                        // The token is returned only in this success reply. The client must echo
                        // it back as Token on every later request.
                        responseObj = new { reqID = getRequestId, requestType = getRequestType,statues = 0,canReturn = 100, account = account, isLogin = true, loginToken = loginToken, msg = "登录成功" };

                        return true;
                    }
                    else
                    {
                        isLogined = false;
                        SaveTradeInfoLog(account + "登录失败");

                        responseObj = new { reqID = getRequestId, requestType = getRequestType, statues = -1, canReturn = 100, account = account, isLogin = false, loginToken = "", msg = "登录失败，账号或者密码错误!" };

                        return false;
                    }
                }
                else
                {
                    // A reply for missing fields leaves isLogined and loginToken unchanged.
                    responseObj = new { reqID = getRequestId, requestType = getRequestType, statues = -1, canReturn = 100, isLogin = false, loginToken = "", msg = "登录时,未传入账号或者密码字段" };
                    return false;
                }
            }
            catch (Exception e)
            {
                //登录异常
                responseObj = new { reqID = getRequestId, requestType = getRequestType, statues = -1, canReturn = 100, isLogin = false, loginToken = "", msg = "登录异常:" + e.Message };
                return false;
            }
        }

        /// <summary>
        /// 保存交易日志
        /// </summary>
        /// <param name="logData">日志数据</param>
        /// <returns></returns>
        private Task SaveTradeInfoLog(string logData)
        {
            GALMEZA.Common.Logs.Logger.Singleton.Info(logData);
            return Task.CompletedTask;
        }
    }
}
