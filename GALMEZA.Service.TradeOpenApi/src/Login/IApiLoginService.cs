/*
 * Declares login checks on parsed JSON requests, each returning a bool plus an out response or
 * error, and the logged-in flag the server reads.
 */
using Newtonsoft.Json;
using GALMEZA.Common;
using Newtonsoft.Json.Linq;
using GALMEZA.Service.TradeOpenApi.Model;

namespace GALMEZA.Service.TradeOpenApi.Login
{
    public interface IApiLoginService
    {
        bool JugeLogin(string getRequestId , int getRequestType, JObject js, out object responseObj);


        bool CheckToken(string reqID , int requestType, JObject js, out object errorMsg);

        bool isLogined { get; set; }
    }
}
