/*
 * Limits how often each API request type may be called in a rolling 30-second window. It keeps one
 * mixed queue of timestamped calls. Each check first drops entries older than the window from the
 * head, then counts the remaining entries of the requested type. If the count is below that type's
 * limit, the call is enqueued and allowed. Rejected calls are not enqueued, and types with no case
 * pass without being recorded.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using GALMEZA.Service.TradeOpenApi.Model;

namespace GALMEZA.Service.TradeOpenApi.TradeServeLimit
{

    /// <summary>
    /// API接口30秒内调用次数限制
    /// </summary>
    public class CheckApiTradeLimit30sServer
    {
        /// <summary>
        /// Allowed calls per 30 seconds: 20 orders, 10 cancels, and 30 of each query type.
        /// </summary>
        private int orderSecondLimit = 20;
        private int unOrderSecondLimit = 10;
        private int queryFundSecondLimit = 30;
        private int queryEntrustSecondLimit = 30;
        private int queryPositionSecondLimit = 30;

        /// <summary>
        /// Window length in seconds, used both for expiry and in the error messages.
        /// </summary>
        private int secondPeroid = 30;

        //显示L2窗体，30秒150次
        private int showL2SecondLimit = 150;


        /// <summary>
        /// Entries are enqueued in time order, so expired entries are always at the head and the
        /// oldest entry is looked at first.
        /// </summary>
        private ConcurrentQueue<ApiRequest> apiRequests = new ConcurrentQueue<ApiRequest>();


        /// <summary>
        /// Returns true with errorMsg null when allowed. A rejection gives an error object whose
        /// message names the window and limit.
        /// </summary>
        public bool CheckApiTradeLimit(string reqID, ApiRequestType apiRequestType,
            out object errorMsg)
        {
            switch (apiRequestType)
            {
                case ApiRequestType.Order:
                    if (!CheckLimitByApiRequestType(apiRequestType, orderSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType,
                            $"下单接口{secondPeroid}秒内不能超过{orderSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.UnOrder:
                    if (!CheckLimitByApiRequestType(apiRequestType, unOrderSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType,
                            $"撤单接口{secondPeroid}秒内不能超过{unOrderSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.Funds:
                    if (!CheckLimitByApiRequestType(apiRequestType, queryFundSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType,
                            $"查询资金接口{secondPeroid}秒内不能超过{queryFundSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.Entrust:
                    if (!CheckLimitByApiRequestType(apiRequestType, queryEntrustSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType,
                            $"查询订单接口{secondPeroid}秒内不能超过{queryEntrustSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.Position:
                    if (!CheckLimitByApiRequestType(apiRequestType, queryPositionSecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType,
                            $"查询持仓接口{secondPeroid}秒内不能超过{queryPositionSecondLimit}次");
                        return false;
                    }

                    break;

                case ApiRequestType.ShowL2:
                    if (!CheckLimitByApiRequestType(apiRequestType, showL2SecondLimit))
                    {
                        errorMsg = GetErrorOrderMsg(reqID, (int)apiRequestType,
                            $"弹窗L2窗体接口{secondPeroid}秒内不能超过{showL2SecondLimit}次");
                        return false;
                    }

                    break;
            }

            // Login and any other unlisted type reach here without being counted.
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
            // Expired entries are removed before counting, so only calls within the last 30
            // seconds count toward the limit.
            RemoveOverTimeApiRequest();

            if (apiRequests.Count > 0)
            {
                // The check is strictly below the limit. With 150 show-L2 calls in the window, the
                // 151st is rejected until the oldest call is 30 seconds old.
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
            // Uses local wall-clock time, which the expiry loop compares against DateTime.Now.
            apiRequest.dateTime = DateTime.Now;

            apiRequests.Enqueue(apiRequest);
        }

        /// <summary>
        /// 移除超过30秒的队列
        /// </summary>
        private void RemoveOverTimeApiRequest()
        {
            ApiRequest apiRequest;

            //需要移除的队列
            while (apiRequests.TryPeek(out apiRequest))
            {
                var span = DateTime.Now - apiRequest.dateTime;

                //未超30秒
                if (span.TotalMilliseconds < (1000 * secondPeroid))
                {
                    break;
                }

                // The loop only removes entries from the head of the queue. It stops at the first
                // one still inside the window, because every entry behind it is newer.
                apiRequests.TryDequeue(out apiRequest);
            }
        }

        private object GetErrorOrderMsg(string reqID, int requestType, string msg)
        {
            return new { reqID = reqID, requestType = requestType, statues = -1, requestId = reqID, msg = msg };
        }
    }

}
