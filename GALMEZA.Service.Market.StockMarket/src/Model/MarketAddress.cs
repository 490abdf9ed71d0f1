/*
 * Data holders for a market entry, with its id, code, names, weight and servers, each server given
 * by name, IP, port and owner type.
 */
using System.Collections.Generic;

namespace GALMEZA.Service.Market.StockMarket.Model
{
    public class MarketAddress
    {
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string tc_name { get; set; }
        public int weight { get; set; }
        public List<Servers> servers { get; set; }
    }

    public class Servers
    {
        public string name { get; set; }
        public string ip { get; set; }
        public int port { get; set; }
        public string owner_type { get; set; }
    }
}
