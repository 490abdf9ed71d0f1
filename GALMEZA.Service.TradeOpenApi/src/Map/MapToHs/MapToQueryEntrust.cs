/*
 * Holds only a private error-object builder with the shared status -1 shape; there is no public
 * member to call.
 */
namespace GALMEZA.Service.TradeOpenApi.Map.MapToHs
{
    /// <summary>
    ///将委托查询转换为交互获得协议
    /// </summary>
    public class MapToQueryEntrust
    {
        private object GetErrorOrderMsg(string reqID, int requestType, string msg)
        {
            return new { reqID = reqID, requestType = requestType, statues = -1, requestId = reqID, msg = msg };
        }
    }
}
