/*
 * Checks that a parsed request carries RequestId and RequestType and stores both on the instance,
 * where AnalyzeMsg reads them right after a successful check. A missing field yields an error
 * object with status -1.
 */
using Newtonsoft.Json.Linq;

namespace GALMEZA.Service.TradeOpenApi.CheckData
{
    /// <summary>
    /// 数据检查
    /// </summary>
    public class CheckDataServer
    {
        public string reqID
        {
            get;
            set;
        }

        public int getRequestType
        {
            get;
            set;
        }

        /// <summary>
        /// 检查数据是否合法
        /// </summary>
        /// <param name="js"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool CheckJsData(JObject js, out object errorMsg)
        {
            errorMsg = null;

            if (!js.ContainsKey("RequestId"))
            {
                errorMsg = GetErrorOrderMsg("-1", -1, "发送消息需包含字段:RequestId");
                return false;
            }

            // reqID is stored before RequestType is checked, so the missing-RequestType error can
            // echo the caller's id.
            reqID = js["RequestId"].ToString();


            if (!js.ContainsKey("RequestType"))
            {
                errorMsg = GetErrorOrderMsg(reqID, -1, "发送消息需包含字段:RequestType");
                return false;
            }

            // int.Parse throws on a non-integer RequestType such as "abc". AnalyzeReqMsg's catch
            // turns that into a null reply.
            getRequestType = int.Parse(js["RequestType"].ToString());

            return true;
        }


        private object GetErrorOrderMsg(string reqID, int requestType, string msg)
        {
            return new { reqID = reqID, requestType = requestType, statues = -1, requestId = reqID, msg = msg };
        }
    }
}
