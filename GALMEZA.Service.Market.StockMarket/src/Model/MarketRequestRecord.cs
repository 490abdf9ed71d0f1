/*
 * Keeps one pending market request: message type, symbol, optional protobuf parameters, a callback
 * for the PBResponse and the request id, stamped with the local time it was created. GetPbRequest
 * turns the record into a PBRequest for sending, adding the current HsLogin session id and a fresh
 * timestamp. The parameters are packed into the Any payload only when present.
 */
using Google.Protobuf;
using GALMEZA.Service.Market.StockMarket.Model;
using System;
using System.Collections.Concurrent;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using GALMEZA.Common.Extends;

namespace GALMEZA.Service.Market.StockMarket.Model
{
    public class MarketRequestRecord
    {

        public RequestMsgType msgType { get; set; }
        public string symbol { get; set; }
        public IMessage subParam { get; set; }
        public Action<PBResponse> callback { get; set; }
        public string requestId { get; set; }
        public DateTime requestTime { get; set; }



        public MarketRequestRecord(RequestMsgType msgType, string symbol, IMessage subParam, Action<PBResponse> callback, string requestId)
        {
            requestTime = DateTime.Now;
            this.msgType = msgType;
            this.symbol = symbol;
            this.subParam = subParam;
            this.callback = callback;
            this.requestId = requestId;
        }
        public PBRequest GetPbRequest()
        {
            // Taken anew on each call and shadowing the requestTime property, so a resent record
            // carries a new send time while the property keeps the creation time.
            long requestTime = DateTime.Now.GetTime();
            var request = new PBRequest()
            {
                RequestMsgType = msgType,
                RequestId = this.requestId,
                RequestTime = requestTime,
                Sid = HsLogin.Instance.SID,
            };
            if (subParam != null)
                request.Payload = Any.Pack(subParam);
            return request;
        }



    }
}
