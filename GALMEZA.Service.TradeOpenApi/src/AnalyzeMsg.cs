/*
 * Takes one raw JSON request string from the API, checks it and either replies at once with an
 * object or forwards it to the trading backend. Control runs in a fixed order: a length check,
 * JSON parsing, required fields (CheckDataServer), login, token check (IApiLoginService), the
 * 1-second limit, the 30-second limit, and finally a switch that builds a backend message per
 * request type. Any rejection returns an error object to the caller. Forwarded requests and thrown
 * exceptions both return null, so the backend's reports carry the real answer. Parsed results pass
 * between steps through properties on the helper instances held in fields.
 */
using System;
using System.Threading.Tasks;
using GALMEZA.Service.TradeOpenApi.CheckData;
using GALMEZA.Service.TradeOpenApi.Login;
using GALMEZA.Service.TradeOpenApi.Map.MapToHs;
using GALMEZA.Service.TradeOpenApi.Model;
using GALMEZA.Service.TradeOpenApi.TradeServeLimit;
using GALMEZA.Service.TradeModel.Hs.Oms;
using GALMEZA.Service.VTrade;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Service.ProOmsMiddle.Model;
using GALMEZA.Service.ProOmsMiddle.ProOmsMiddleServer;

namespace GALMEZA.Service.TradeOpenApi
{
    /// <summary>
    /// 解析API消息
    /// </summary>
    public class AnalyzeMsg : IAnalyzeMsg
    {
        /// <summary>
        /// In ApiLoginService the token issued by JugeLogin is kept on the instance and compared by
        /// CheckToken, so logins and later requests must reach the same service instance.
        /// </summary>
        private readonly IApiLoginService apiLoginService;
        private readonly IProOmsMiddleServerIo proOmsMiddleServerIo;
        /// <summary>
        /// Prefix for the log lines written when a request is rejected after login.
        /// </summary>
        private string responsePre = "Api回报:";

        /// <summary>
        /// Process-wide TCP client that carries every forwarded request to the backend.
        /// </summary>
        private HsTradeClient stockTradeMsg = HsTradeClient.Instance;
        /// <summary>
        /// Mapping results (placeOrder, cancelEntrustNo, errorObject) are left on this shared
        /// instance and read straight after each mapping call.
        /// </summary>
        private MapToHsOrder mapToHsOrder = new MapToHsOrder();
        /// <summary>
        /// CheckJsData writes reqID and getRequestType onto this instance; AnalyzeReqMsg reads them
        /// right after the call.
        /// </summary>
        private CheckDataServer checkDataServer = new CheckDataServer();
        /// <summary>
        /// The limiter keeps its request history in its own queue, so the 1-second counts span
        /// every call made through this AnalyzeMsg instance.
        /// </summary>
        private CheckApiTradeLimitServer checkApiTradeLimitServer = new CheckApiTradeLimitServer();


        /// <summary>
        /// Separate history queue for the 30-second window; a request is counted here only if it
        /// already passed the 1-second limit.
        /// </summary>
        private CheckApiTradeLimit30sServer checkApiTradeLimit30SServer = new CheckApiTradeLimit30sServer();

        //交易登录信息（含Tocken）
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();

        public AnalyzeMsg(IApiLoginService apiLoginService, IProOmsMiddleServerIo proOmsMiddleServerIo)
        {
            this.apiLoginService = apiLoginService;
            this.proOmsMiddleServerIo = proOmsMiddleServerIo;
        }

        /// <summary>
        /// Returns an error or login reply object when the request is answered at once, the plain
        /// string below for oversized input, or null when the request was forwarded or an exception
        /// was caught.
        /// </summary>
        public object AnalyzeReqMsg(string Msg,string tock)
        {

            try
            {
                //当前使用的账户信息
                string channelName = vTradeLogin.channelInfo.channelName.Trim().ToString();
              


                object errorObject = null;

                // The length is checked before parsing, so oversized input is never parsed; 1200
                // characters is allowed and 1201 is rejected. This reply is a plain string, not an
                // error object.
                if (Msg.Length > 1200)
                {
                    //消息过长，报错
                    return "字符过长，请控制在1200个字符以内";
                }

                // Invalid JSON, or JSON that is not an object, throws here and the catch below
                // returns null.
                JObject js = JObject.Parse(Msg);

                //检查API请求发送的数据
                if (!checkDataServer.CheckJsData(js, out errorObject))
                {
                    //APIID或者API类型不存在
                    return errorObject;
                }

                string getRequestID = checkDataServer.reqID;

                int getRequestType = checkDataServer.getRequestType;

                // An integer with no matching enum member still passes the limiters, which only
                // count listed types, and matches no switch case, so the method returns null.
                ApiRequestType getApiRequestType = (ApiRequestType)getRequestType;

                //请求的类型为登录
                if (getApiRequestType == ApiRequestType.Login)
                {
                    // Login is handled before the token check because the client has no token yet.
                    // The bool result is ignored, since errorObject holds both the success and the
                    // failure reply.
                    apiLoginService.JugeLogin(getRequestID, getRequestType, js, out errorObject);

                    return errorObject;
                }

                //检查Tocken
                if (!apiLoginService.CheckToken(getRequestID, getRequestType, js, out errorObject))
                {
                    SaveTradeInfoLog(responsePre + JsonConvert.SerializeObject(errorObject, Newtonsoft.Json.Formatting.None));
                    return errorObject;
                }

                //检验下单的限制次数
                if (!checkApiTradeLimitServer.CheckApiTradeLimit(getRequestID, getApiRequestType, out errorObject))
                {
                    SaveTradeInfoLog(responsePre + JsonConvert.SerializeObject(errorObject, Newtonsoft.Json.Formatting.None));
                    return errorObject;
                }

                //检测30秒的交易限制
                if (!checkApiTradeLimit30SServer.CheckApiTradeLimit(getRequestID, getApiRequestType, out errorObject))
                {
                    SaveTradeInfoLog(responsePre + JsonConvert.SerializeObject(errorObject, Newtonsoft.Json.Formatting.None));
                    return errorObject;
                }

                //发往后台的请求
                object sendObject = null;

                switch (getApiRequestType)
                {
                    //查询资金列表
                    case ApiRequestType.Funds:
                        // The backend request codes (2, 3, 5, 7, 8) are hard-coded per case and do
                        // not depend on the incoming RequestType. The token sent is the trading
                        // session token from VTradeLogin, not the API token the client supplied.
                        sendObject = new { requestId = getRequestID, requestType = 2, token = vTradeLogin.token, data = new { channelName = channelName } };
                        stockTradeMsg.ApiSendDataToTcp(sendObject);
                        break;
                    //查询持仓列表
                    case ApiRequestType.Position:
                        // Positions are always requested as page 1 with up to 1000 rows. Client
                        // paging fields are ignored.
                        sendObject = new { requestId = getRequestID, requestType = 3, token = vTradeLogin.token, data = new { pageSize = 1000, pageNo = 1, channelName = channelName } };
                        stockTradeMsg.ApiSendDataToTcp(sendObject);
                        break;
                    //查询委托列表
                    case ApiRequestType.Entrust:
                        // Defaults are page 1 with 10 rows. If PageSize or PageNo is present but
                        // not an integer, TryParse writes 0 into the variable, so the default is
                        // replaced by 0.
                        int pageSize = 10;
                        int pageNo = 1;

                        if (js.ContainsKey("PageSize"))
                        {
                            int.TryParse(js["PageSize"].ToString(), out pageSize);
                        }

                        if (js.ContainsKey("PageNo"))
                        {
                            int.TryParse(js["PageNo"].ToString(), out pageNo);
                        }

                        sendObject = new { requestId = getRequestID, requestType = 5, token = vTradeLogin.token, data = new { pageSize = pageSize, pageNo = pageNo, channelName = channelName } };
                        stockTradeMsg.ApiSendDataToTcp(sendObject);
                        break;
                    //下单
                    case ApiRequestType.Order:

                        //将JS映射为HS下单请求的消息
                        if (mapToHsOrder.MapJsToHsOrder(getRequestID, getRequestType, js))
                        {
                            // placeOrder is read only after a true mapping result, when every
                            // field has been filled.
                            sendObject = new { requestId = getRequestID, requestType = 7, token = vTradeLogin.token, data = new { placeOrder = mapToHsOrder.placeOrder, channelName = channelName } };
                            stockTradeMsg.ApiSendDataToTcp(sendObject);

                            // Orders go to the OMS middle client as well as the TCP backend.
                            // Cancels and queries do not.
                            proOmsMiddleServerIo.SendDataToOmsMiddleClient(OmsMiddleRequestType.PlaceOrderApi, mapToHsOrder.placeOrder, null);

                            GALMEZA.Common.Logs.Logger.Singleton.Info("API订单:" + Msg);
                        }
                        else
                        {
                            //映射错误消息，返回到客户端
                            return mapToHsOrder.errorObject;
                        }

                        break;
                    //撤单
                    case ApiRequestType.UnOrder:

                        //将JS映射为HS撤单请求的消息
                        if (mapToHsOrder.MapJsToHsUnOrder(getRequestID, getRequestType, js))
                        {
                            sendObject = new { requestId = getRequestID, requestType = 8, token = vTradeLogin.token, data = new { placeOrder = new { cancelEntrustNo = mapToHsOrder.cancelEntrustNo }, channelName = channelName } };
                            stockTradeMsg.ApiSendDataToTcp(sendObject);

                            GALMEZA.Common.Logs.Logger.Singleton.Info("API撤单:" + Msg);
                        }
                        else
                        {
                            //映射错误消息，返回到客户端
                            return mapToHsOrder.errorObject;
                        }

                        break;

                    case ApiRequestType.ShowL2:

                        ApiShowL2 apiShowL2;

                        //将JS映射为弹窗L2请求的消息
                        if (mapToHsOrder.MapJsApiShowL2(getRequestID, getRequestType, js, out apiShowL2))
                        {
                            // Show-L2 requests raise a local application event and send nothing to
                            // the backend.
                            GALMEZA.Common.AppEvent.OnApiShowL2Event(apiShowL2);
                        }
                        else
                        {
                            //映射错误消息，返回到客户端
                            return mapToHsOrder.errorObject;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // The raw message goes into the warning log. A null return here cannot be told
                // apart from a successfully forwarded request.
                GALMEZA.Common.Logs.Logger.Singleton.Warn("解析请求类型异常" + ex.Message + "异常消息" + Msg);
                return null;
            }

            //对API请求不返回，提交给委托回报手动返回
            return null;
        }



        /// <summary>
        /// 保存交易日志
        /// </summary>
        /// <param name="logData">日志数据</param>
        /// <returns></returns>
        private Task SaveTradeInfoLog(string logData)
        {
            // Logs synchronously and returns an already completed task, so callers do not need to
            // await it.
            GALMEZA.Common.Logs.Logger.Singleton.Info(logData);
            return Task.CompletedTask;
        }
    }
}
