// Stands in for H22, the internet utilities of 009 IPAddressHelper / NetworkTimeHttp and 008 IpCheckServer:
// GET /ip answers the caller's public address as plain text (config.json "publicIps" maps the address a request comes
// from to the one the outside world would see); GET /json/{ip}?fields=status,countryCode,lat,lon answers the ip-api.com
// style {status, countryCode, lat, lon} from the ranges in config.json "geoIp"; HEAD or GET / answers with the server's
// clock in the Date header (and in the body).
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class NetUtilServer
    {
        public static void Start(int port)
        {
            HttpHost.Start("H22 net util", port, Handle);
        }

        private static HttpReply Handle(HttpListenerRequest request, byte[] body)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/ip")
            {
                string caller = request.RemoteEndPoint.Address.ToString();
                return HttpReply.Text(((string)Store.Config["publicIps"][caller] ?? caller) + "\n");
            }
            if (path.StartsWith("/json/"))
            {
                string ip = path.Substring(6);
                JObject range = IPAddress.TryParse(ip, out IPAddress address)
                    ? Store.Config["geoIp"].Children<JObject>().FirstOrDefault(r => Within(address, (string)r["from"], (string)r["to"]))
                    : null;
                return range == null
                    ? HttpReply.Json(new { status = "fail", message = "reserved range", query = ip })
                    : HttpReply.Json(new { status = "success", countryCode = (string)range["countryCode"], lat = (double)range["lat"], lon = (double)range["lon"] });
            }
            if (path == "/")
            {
                // HttpListener writes the Date header itself, from this machine's clock.
                return HttpReply.Text(DateTime.UtcNow.ToString("R"));
            }
            return null;
        }

        private static bool Within(IPAddress address, string from, string to)
        {
            if (address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            {
                return false;
            }
            uint value = Number(address);
            return value >= Number(IPAddress.Parse(from)) && value <= Number(IPAddress.Parse(to));
        }

        private static uint Number(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }
    }
}
