/*
 * Decides whether a client IP is in mainland China and whether the local machine is running a VPN
 * or proxy. IsChinaMainlandIP first looks the address up in the local ip2region database that is
 * loaded at construction. It asks an HTTP geolocation service instead when that lookup yields no
 * record, yields a record whose second and third fields are both "0", or throws. Except for an
 * unparseable address, each outcome of the lookup is also written to isChinaIp. CheckLocalVpn
 * likewise stores its answer in isOpenVpn, so callers can read the last results later from the
 * properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Logs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace GALMEZA.ChineseBrokerCompliance
{
    public class IpCheckServer : IIpCheckServer
    {
        /// <summary>
        /// Stays null when the database file could not be loaded; Search then throws inside
        /// IsChinaMainlandIP, and the catch there falls back to the geolocation service.
        /// </summary>
        private NativeXdbSearcher searcher;
        public bool isOpenVpn { get; set; }
        public bool isChinaIp { get; set; }

        /// <summary>
        /// Shared by all geolocation requests; the 3-second timeout makes a slow service surface as
        /// an exception, which CheckChinaIpByGeoApiAsync turns into false.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

        /// <summary>
        /// Compared case-insensitively against process names by HasVpnProcessRunning; entries are
        /// bare names because Process.ProcessName carries no ".exe" extension.
        /// </summary>
        private readonly HashSet<string> VpnProcessList = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            // === VPN客户端 ===
            "openvpn",
            "clash",
            "clash-core",
            "clashforwindows",
            "v2ray",
            "v2rayn",
            "trojan",
            "trojan-go",
            "shadowrocket",
            "surge",
            "quantumult",
            "lantern",
            "psiphon",
            "windscribe",
            "nordvpn",
            "expressvpn",

            // === 代理工具 ===
            "ss",
            "sslocal",
            "hiddify"

        };
        public IpCheckServer()
        {
            // isChinaIp reads true until the first lookup replaces it.
            isChinaIp = true;
            InitIpDB();
        }

        private void InitIpDB()
        {
            try
            {
                // The database is expected beside the application's binaries; a missing file makes
                // the NativeXdbSearcher constructor throw, and that is only logged here.
                string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ip2region_v4.xdb");
                // 加载原生验证代码
                searcher = new NativeXdbSearcher(dbPath);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"初始化ip库异常{ex}");
            }
        }

        public async Task<bool> IsChinaMainlandIP(string clientIp)
        {
            try
            {

                Logger.Singleton.Info("检查是否为国内ip：" + clientIp);


                // Both IPv4 and IPv6 text pass this check; a plain IPv6 address such as
                // "2001:db8::1" has no four dot-separated parts, so Search returns null and the
                // geolocation service decides.
                if (!System.Net.IPAddress.TryParse(clientIp, out _))
                {
                    return false;
                }

                string raw = searcher.Search(clientIp);

                if (string.IsNullOrEmpty(raw))
                {
                    var geoResult = await CheckChinaIpByGeoApiAsync(clientIp);
                    isChinaIp = geoResult;
                    return geoResult;
                }

                // 国内IP判断
                if (raw.StartsWith("中国|", StringComparison.Ordinal))
                {
                    // A pipe-separated record such as "中国|0|0|..." is not accepted on its own and
                    // is re-checked with the geolocation service.
                    var parts = raw.Split('|');
                    if (parts.Length >= 3 && parts[1] == "0" && parts[2] == "0")
                    {
                        var geoResult = await CheckChinaIpByGeoApiAsync(clientIp);
                        isChinaIp = geoResult;
                        return geoResult;
                    }

                    // A record under this country name that mentions 香港, 澳门 or 台湾 anywhere returns
                    // false; any other such record counts as mainland.
                    if (!raw.Contains("香港") && !raw.Contains("澳门") && !raw.Contains("台湾"))
                    {
                        isChinaIp = true;
                        return true;
                    }
                    isChinaIp = false;
                    return false;
                }

                // A record with any other country prefix is not mainland, with no second opinion.
                isChinaIp = false;
                return false;
            }
            catch (Exception ex)
            {
                // Any failure of the local lookup, such as a null searcher or a non-numeric IPv4
                // part, falls back to the remote check.
                Logger.Singleton.Error($"查询ip库异常{ex}");
                var geoResult = await CheckChinaIpByGeoApiAsync(clientIp);
                isChinaIp = geoResult;
                return geoResult;
            }
        }

        private async Task<bool> CheckChinaIpByGeoApiAsync(string ip)
        {
            try
            {
                // The base URL comes from the IpCheck_GeoIp_URL setting, defaulting to the public
                // ip-api.com service; only the status, country code and coordinates are requested.
                var url = $"{GALMEZA.Common.ConfigHelper.GetAppSetting("IpCheck_GeoIp_URL", "http://ip-api.com")}/json/{ip}?fields=status,countryCode,lat,lon";
                var json = await httpClient.GetStringAsync(url);
                var obj = JObject.Parse(json);

                if (obj["status"]?.ToString() == "success")
                {
                    var countryCode = obj["countryCode"]?.ToString();
                    // Missing coordinates become 0.0, which fails the box test below.
                    double lat = obj["lat"]?.Value<double>() ?? 0.0;
                    double lon = obj["lon"]?.Value<double>() ?? 0.0;

                    // The country code and a latitude/longitude box must both agree: code CN with
                    // lat 31.2, lon 121.5 passes, while CN with lat 0 fails. Any failure status,
                    // network error, timeout or parse error yields false.
                    if (lat > 18 && lat < 54 && lon > 73 && lon < 135 && countryCode == "CN")
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Scans for the first interface that is Up and is PPP or tunnel type, or whose lower-cased
        /// description contains "tap", "wan miniport" or "vpn".
        /// </summary>
        public bool HasActiveVpnNic()
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    bool isPPP = nic.NetworkInterfaceType == NetworkInterfaceType.Ppp;
                    bool isTun = nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel || nic.Description.ToLower().Contains("tap") ||
                                     nic.Description.ToLower().Contains("wan miniport") ||
                                     nic.Description.ToLower().Contains("vpn") ||
                                     nic.Description.ToLower().Contains("ssl vpn");
                    if (isPPP || isTun)
                        return true;
                }
            }
            return false;
        }

        public bool HasVpnProcessRunning()
        {
            foreach (var proc in Process.GetProcesses())
            {
                try
                {
                    // The name is lower-cased and trimmed; a name containing spaces matches on its
                    // first word, and otherwise the whole name must be in VpnProcessList. A
                    // process whose name cannot be read is skipped.
                    string name = proc.ProcessName.ToLower().Trim();
                    string[] parts = name.Split(' ');
                    if (parts.Length > 1 && VpnProcessList.Contains(parts[0]))
                        return true;
                    if (VpnProcessList.Contains(name))
                        return true;
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Runs VpnProxyDetector in Loose mode, so a configured PAC URL also counts, and records
        /// the result in isOpenVpn. HasActiveVpnNic and HasVpnProcessRunning are not consulted
        /// here.
        /// </summary>
        public bool CheckLocalVpn()
        {
            DetectionMode mode = DetectionMode.Loose;
             VpnProxyDetector detector = new VpnProxyDetector();
                isOpenVpn = detector.IsActive(mode);
                return isOpenVpn;
        }
    }
}
