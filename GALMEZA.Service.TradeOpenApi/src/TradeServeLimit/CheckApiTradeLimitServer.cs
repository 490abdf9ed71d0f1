/*
 * Limits each API request type to a few calls within a rolling 1-second window. It works the same
 * way as the 30-second limiter: a mixed queue of timestamped calls, head expiry, then a per-type
 * count compared with a strict limit. Only allowed calls are recorded. Show-L2 and other unlisted
 * types have no case and pass unrecorded. AnalyzeMsg runs this check before the 30-second one.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using GALMEZA.Service.TradeOpenApi.Model;

namespace GALMEZA.Service.TradeOpenApi.TradeServeLimit
{
    /// <summary>
    /// API下单限制
    /// </summary>
    public class CheckApiTradeLimitServer
    {
        /// <summary>
        /// Allowed calls per second: 4 orders, 2 cancels, and 4 of each query type.
        /// </summary>
        private int orderSecondLimit = 4;
        private int unOrderSecondLimit = 2;
        private int queryFundSecondLimit = 4;
        private int queryEntrustSecondLimit = 4;
        private int queryPositionSecondLimit = 4;


        /// <summary>
        /// The queue is shared by all request types and is held in time order by enqueue sequence.
        /// </summary>
        private ConcurrentQueue<ApiRequest> apiRequests = new ConcurrentQueue<ApiRequest>();


        /// <summary>
        /// Returns true with errorMsg null when allowed. Otherwise it returns an error object with
        /// status -1 that names the per-second limit.
        /// </summary>
        public bool CheckApiTradeLimit(string reqID, ApiRequestType apiRequestType,
            out object errorMsg)
        {
            switch (apiRequestType)
            {
                case ApiRequestType.Order:
                    if (!CheckLimitByApiRequestType(apiRequestType, orderSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType, $"下单接口1秒内不能超过{orderSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.UnOrder:
                    if (!CheckLimitByApiRequestType(apiRequestType, unOrderSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType, $"撤单接口1秒内不能超过{unOrderSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.Funds:
                    if (!CheckLimitByApiRequestType(apiRequestType, queryFundSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType, $"查询资金接口1秒内不能超过{queryFundSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.Entrust:
                    if (!CheckLimitByApiRequestType(apiRequestType, queryEntrustSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType, $"查询订单接口1秒内不能超过{queryEntrustSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.Position:
                    if (!CheckLimitByApiRequestType(apiRequestType, queryPositionSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType, $"查询持仓接口1秒内不能超过{queryPositionSecondLimit}次");
                        return false;
                    }

                    break;
            }

            // Requests of any type without a case, such as show-L2, are always allowed here.
            errorMsg = null;
            return true;
        }
        /// <summary>
        /// 检测反馈下单请求
        /// </summary>
        /// <param name="apiRequestType"></param>
        /// <param name="limitCount"></param>
        /// <returns></returns>
        public bool CheckLimitByApiRequestType(ApiRequestType apiRequestType, int limitCount)
        {
            // Entries at least 1000 ms old are dropped first, so the count covers only the last
            // second.
            RemoveOverTimeApiRequest();

            if (apiRequests.Count > 0)
            {
                // Example with a limit of 4: four orders within one second are allowed and
                // recorded. A fifth is rejected and not recorded. Orders are allowed again once
                // the first one is 1000 ms old.
                if (apiRequests.Where(request => request.apiRequestType == apiRequestType).Count() < limitCount)
                {
                    AddNewApiRequestToQueue(apiRequestType);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                AddNewApiRequestToQueue(apiRequestType);
                return true;
            }
        }

        private void AddNewApiRequestToQueue(ApiRequestType apiRequestType)
        {
            ApiRequest apiRequest = new ApiRequest();
            apiRequest.apiRequestType = apiRequestType;
            apiRequest.dateTime = DateTime.Now;

            apiRequests.Enqueue(apiRequest);
        }

        /// <summary>
        /// 移除超过1秒的队列
        /// </summary>
        private void RemoveOverTimeApiRequest()
        {
            ApiRequest apiRequest;

            //需要移除的队列
            while (apiRequests.TryPeek(out apiRequest))
            {
                var span = DateTime.Now - apiRequest.dateTime;

                //未超过1秒
                if (span.TotalMilliseconds < 1000)
                {
                    break;
                }

                apiRequests.TryDequeue(out apiRequest);
            }
        }

        private object GetErrorOrderMsg(string reqID, int requestType, string msg)
        {
            return new { reqID = reqID, requestType = requestType, statues = -1, requestId = reqID, msg = msg };
        }
    }

}
