/*
 * One slow market push as uploaded in JSON. Every field is a string, holding millisecond times
 * from the source and device, the delays derived from them, and client details filled by
 * PushMarketDelayServer.
 */
using System;

namespace GALMEZA.Service.Market.StockMarket.PushMarketDelay
{
    public class MarketDelay
    {
        public String recvdelaytime { get; set; }
        public String processsdelaytime { get; set; }
        public String totledelaytime { get; set; }
        public String pushdelaytime { get; set; }
        public String sourcePushTime { get; set; }
        public String deviceVersion { get; set; }
        public String netType { get; set; }
        public String topicId { get; set; }
        public String stockcode { get; set; }
        public String dataType { get; set; }
        public String sourceRecvTime { get; set; }
        public String deviceRecTime { get; set; }
        public String memberId { get; set; }
        public String sourceTime { get; set; }
        public String sellclient { get; set; }
        public String ip { get; set; }
        public String hgconnIp { get; set; }

    }
}
