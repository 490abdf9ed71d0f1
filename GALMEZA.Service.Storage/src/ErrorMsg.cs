/*
 * Mutable record for an error entry: the request, platform, account, symbol and operation it
 * concerns, a numeric code, message text, creation time and long count.
 */
using System;

namespace GALMEZA.Service.Storage
{
    public class ErrorMsg
    {
        public string RequestId { set; get; }
        public string Platform { set; get; }
        public string Account { set; get; }
        public string Symbol { set; get; }
        public string OperateType { set; get; }
        public int ErrorCode { set; get; }
        public string Msg { set; get; }
        public DateTime CreateTime { set; get; }
        public long TatalCount { get; set; }
    }
}
