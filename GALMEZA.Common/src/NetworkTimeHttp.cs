/*
 * Reads the current time from the Date header of an HTTP HEAD response. It tries a configured
 * primary URL first and a configured fallback URL only if that request throws, and it returns
 * local machine time when both fail or give no Date header.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace GALMEZA.Common
{
    public class NetworkTimeHttp
    {
        public static long netTimeDiffMillSecconds { get; set; }

        public static async Task<DateTime> GetNetworkTimeAsync()
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Head, ConfigHelper.GetAppSetting("NetworkTime_URL", "https://www.baidu.com/.com"));
                    var resp = await client.SendAsync(request);
                    if (resp.Headers.Date.HasValue)
                        return resp.Headers.Date.Value.DateTime.ToLocalTime();
                    // A response without a Date header does not move on to the fallback URL; only
                    // an exception does.
                    return DateTime.Now;
                }
                catch
                {
                    try
                    {
                        var resp2 = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, ConfigHelper.GetAppSetting("NetworkTime_URL_2", "https://www.gov.cn/")));
                        if (resp2.Headers.Date.HasValue)
                            return resp2.Headers.Date.Value.DateTime.ToLocalTime();
                        return DateTime.Now;
                    }
                    catch (Exception)
                    {
                        return DateTime.Now; // 全部失败则返回本地时间
                    }
                }
            }
        }
    }
}
