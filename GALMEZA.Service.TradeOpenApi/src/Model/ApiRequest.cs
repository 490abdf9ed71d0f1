/*
 * One timestamped record of an API call, used by the rate limiters to count calls per type inside
 * their time window.
 */
using System;

namespace GALMEZA.Service.TradeOpenApi.Model
{
    /// <summary>
    /// API接口记录
    /// </summary>
    public class ApiRequest
    {
        public ApiRequestType apiRequestType { get; set; }

        public DateTime dateTime { get; set; }
    }
}
