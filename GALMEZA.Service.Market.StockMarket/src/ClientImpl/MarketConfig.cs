/*
 * Builds an endpoint from a server's first URL, using its literal IP when set, otherwise the first
 * address DNS returns for its domain, with the port parsed from text.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace GALMEZA.Service.Market.StockMarket.ClientImpl {
    public class MarketConfig {
        public static IPEndPoint GetIPEndPoint(Server server) {
            List<Url> urls = server.urls;
            string ip = urls[0].ip;
            if (String.IsNullOrEmpty(ip))
                ip= Dns.GetHostEntry(urls[0].domain).AddressList[0].ToString();
            int port= int.Parse(urls[0].port);
            return new IPEndPoint(IPAddress.Parse(ip), port);
        }
    }
}
