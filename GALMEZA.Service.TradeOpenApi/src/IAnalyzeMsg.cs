/*
 * Declares the contract the TCP server uses to turn each received request string into a response
 * object.
 */
using GALMEZA.Service.TradeOpenApi.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Logs;
using GALMEZA.Service.TradeOpenApi.Model;

namespace GALMEZA.Service.TradeOpenApi
{
    public interface IAnalyzeMsg
    {
        object AnalyzeReqMsg(string msg, string dfd);
    }
}
