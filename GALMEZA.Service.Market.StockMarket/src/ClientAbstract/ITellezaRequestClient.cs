/*
 * Request/response client contract: SendAsync awaits one matching response, while BeginSend sends
 * a request and can hand its response to an optional callback.
 */
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Market.StockMarket.Model;
using GALMEZA.Service.Model;
using GALMEZA.StockLibrary;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace GALMEZA.Service.Market.StockMarket.ClientAbstract
{
    public interface ITellezaRequestClient : ITellezaClient
    {
        Task<PBResponse> SendAsync(PBRequest request);
        void BeginSend(PBRequest request, Action<PBResponse> callback = null);
    }
}
