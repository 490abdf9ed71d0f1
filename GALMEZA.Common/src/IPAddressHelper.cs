/*
 * Finds this machine's public IP address by asking up to three configured lookup services in turn;
 * it returns the first reply that parses as an IPv4 or IPv6 address, or null when none does.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace GALMEZA.Common
{
    public class IPAddressHelper
    {
        /// <summary>
        /// One client is shared for the whole process with a three-second timeout, so each service
        /// costs at most about three seconds before the next one is tried.
        /// </summary>
        static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(3) };

        public static async Task<string> GetPublicIpAsync()
        {
            string[] sites = {
                ConfigHelper.GetAppSetting("PublicIp_URL_1", "https://api.ipify.org"),
                ConfigHelper.GetAppSetting("PublicIp_URL_2", "https://icanhazip.com"),
                ConfigHelper.GetAppSetting("PublicIp_URL_3", "https://ifconfig.me/ip")
            };
            foreach (var u in sites)
            {
                try
                {
                    var text = await client.GetStringAsync(u);
                    text = text.Trim();
                    IPAddress address;
                    // A reply that is not an address, such as an HTML page, is skipped in the same
                    // way as a failed request.
                    if (IPAddress.TryParse(text, out address))
                        return text;
                }
                catch
                {
                    // ignore failure, try next
                }
            }
            return null;
        }
    }
}
