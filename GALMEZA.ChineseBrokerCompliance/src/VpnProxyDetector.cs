/*
 * Decides whether this Windows machine routes traffic through a VPN or proxy by combining three
 * independent probes. The first looks for an Up, addressed adapter whose name or type looks like a
 * tunnel. The second checks whether the default route's preferred usable interface looks like one.
 * The third reads the system HTTP proxy from WinHTTP or the Internet Settings registry key. Detect
 * runs all three each time, records every hit with a reason, sets IsActive when any probe hits and
 * logs the details. DetectionMode changes only the proxy probe, and a failed probe counts as no
 * hit.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using GALMEZA.Common.Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace GALMEZA.ChineseBrokerCompliance
{
    public enum DetectionMode
    {
        /// Only triggers on explicit proxy / VPN signals — fewest false positives.
        Strict,
        /// Also triggers on Auto-Detect / PAC being configured (more sensitive,
        /// but may report "on" even when user never opened a VPN).
        Loose
    }

    /// <summary>
    /// Holds the per-probe flags and their reasons; the setters are internal so only this assembly
    /// fills it in, and ToString flattens it into one log line.
    /// </summary>
    public sealed class VpnProxyDetectionResult
    {
        public bool IsActive { get; internal set; }
        public bool VpnInterfaceHit { get; internal set; }
        public bool DefaultRouteHit { get; internal set; }
        public bool SystemProxyHit { get; internal set; }
        /// <summary>
        /// Holds one entry per probe that hit, prefixed with the probe name, in the order
        /// interface, route, proxy.
        /// </summary>
        public List<string> Hits { get; } = new List<string>();

        public override string ToString() =>
            string.Format(
                "IsActive={0}; VpnIf={1}; DefaultRoute={2}; SystemProxy={3}; Hits=[{4}]",
                IsActive, VpnInterfaceHit, DefaultRouteHit, SystemProxyHit,
                string.Join(" | ", Hits));
    }

    public sealed class VpnProxyDetector
    {
        // Operational NIC names/descriptions that strongly indicate a virtual
        // adapter created by a tunneling tool. Match as lowercase substrings.
        static readonly string[] VpnNamePatterns = new[]
        {
            "ppp",     // PPPoE / L2TP / SSTP / PPTP dial-up style
            "tun",     // OpenVPN tun, generic VPN tunnel
            "tap",     // OpenVPN / WinTun tap adapter
            "ipsec",
            "wg",
            "wireguard",
            "utun"     // macOS-style, occasionally seen on Win with cross-platform clients
        };

        /// <summary>
        /// These are Win32 codes from GetIpForwardTable; 122 means the buffer was too small, and
        /// pdwSize then holds the size needed.
        /// </summary>
        const int ERROR_INSUFFICIENT_BUFFER = 122;
        const int NO_ERROR = 0;

        [DllImport("iphlpapi.dll")]
        static extern int GetIpForwardTable(IntPtr pIpForwardTable, ref int pdwSize, bool bOrder);

        /// <summary>
        /// Mirrors one row of the Windows IP forward table: fourteen 32-bit fields with sequential
        /// layout, so rows are read at a stride of 56 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MIB_IPFORWARDROW
        {
            public uint dwForwardDest;
            public uint dwForwardMask;
            public uint dwForwardPolicy;
            public uint dwForwardNextHop;
            /// <summary>
            /// Matched against each adapter's IPv4 Index in FindNicByIfIndex.
            /// </summary>
            public uint dwForwardIfIndex;
            public uint dwForwardType;
            public uint dwForwardProto;
            public uint dwForwardAge;
            public uint dwForwardNextHopAS;
            /// <summary>
            /// This is the primary metric, where a lower value is preferred; it orders the default
            /// routes.
            /// </summary>
            public uint dwForwardMetric1;
            public uint dwForwardMetric2;
            public uint dwForwardMetric3;
            public uint dwForwardMetric4;
            public uint dwForwardMetric5;
        }

        /// <summary>
        /// Layout of the WinHTTP current-user proxy settings; the three string fields are native
        /// pointers allocated by WinHTTP that the caller releases with GlobalFree.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct WINHTTP_CURRENT_USER_IE_PROXY_CONFIG
        {
            [MarshalAs(UnmanagedType.Bool)] public bool fAutoDetect;
            public IntPtr lpszAutoConfigUrl;
            public IntPtr lpszProxy;
            public IntPtr lpszProxyBypass;
        }

        [DllImport("winhttp.dll", SetLastError = true)]
        static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref WINHTTP_CURRENT_USER_IE_PROXY_CONFIG pProxyConfig);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalFree(IntPtr hMem);

        /// <summary>
        /// A shortcut that keeps only the overall flag and drops the reasons.
        /// </summary>
        public bool IsActive(DetectionMode mode = DetectionMode.Loose)
        {
            return Detect(mode).IsActive;
        }

        public VpnProxyDetectionResult Detect(DetectionMode mode = DetectionMode.Loose)
        {
            var r = new VpnProxyDetectionResult();

            string reason;
            // All three probes run even after an earlier hit, so the result lists every signal;
            // reason is reused and recorded only on success.
            if (TryDetectVpnInterface(out reason))
            {
                r.VpnInterfaceHit = true;
                r.Hits.Add("VpnInterface: " + reason);
            }
            if (TryDetectDefaultRouteViaVpn(out reason))
            {
                r.DefaultRouteHit = true;
                r.Hits.Add("DefaultRoute: " + reason);
            }
            if (TryDetectSystemProxy(mode, out reason))
            {
                r.SystemProxyHit = true;
                r.Hits.Add("SystemProxy: " + reason);
            }

            r.IsActive = r.VpnInterfaceHit || r.DefaultRouteHit || r.SystemProxyHit;

            // Nothing is logged for a clean result.
            if (r.IsActive)
            {
                Logger.Singleton.Info("VPN/Proxy environment detected: " + r.ToString());
                Logger.Singleton.Info("VPN检查明细:" + JsonConvert.SerializeObject(r.Hits));
            }

            return r;
        }

        // 1) A real VPN/tunnel NIC must be both UP and have a non-APIPA IPv4
        //    (or be a PPP link with a valid unicast). We also require it to
        //    actually look like VPN: PPP type, or matching adapter name pattern.
        static bool TryDetectVpnInterface(out string reason)
        {
            reason = null;
            try
            {
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var nic in nics)
                {
                    // Filters apply in order: not loopback, Up, and holding a usable address; only
                    // adapters that pass them are tested against the patterns.
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    if (nic.OperationalStatus != OperationalStatus.Up) continue;
                    if (!HasUsableUnicastAddress(nic)) continue;

                    // A name or description that matches a pattern counts, unless the description
                    // contains "teredo" in any case. For example, "TAP-Windows Adapter V9"
                    // lower-cases to contain "tap" and hits.
                    bool looksLikeVpnByName =
                        (NameLooksLikeVpn(nic.Name) || NameLooksLikeVpn(nic.Description)) &&
                        (nic.Description ?? string.Empty).IndexOf("teredo", StringComparison.OrdinalIgnoreCase) < 0;

                    // A PPP-type interface counts even with an ordinary name; the first adapter
                    // that matches ends the scan.
                    bool looksLikePppType =
                        nic.NetworkInterfaceType == NetworkInterfaceType.Ppp;

                    if (looksLikeVpnByName)
                    {
                        reason = string.Format("if='{0}' desc='{1}' type={2} status=Up",
                            nic.Name, nic.Description, nic.NetworkInterfaceType);
                        return true;
                    }
                    if (looksLikePppType)
                    {
                        reason = string.Format("if='{0}' type=Ppp status=Up", nic.Name);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed enumeration reports no hit, and Detect drops this reason because it
                // records reasons only for hits.
                reason = "enumerate-failed: " + ex.Message;
                return false;
            }
            return false;
        }

        /// <summary>
        /// A plain substring test on the lower-cased text, so short patterns also match inside
        /// longer words, for example "tun" inside "Tunnel".
        /// </summary>
        static bool NameLooksLikeVpn(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            var lower = s.ToLowerInvariant();
            foreach (var p in VpnNamePatterns)
                if (lower.IndexOf(p, StringComparison.Ordinal) >= 0) return true;
            return false;
        }

        static bool HasUsableUnicastAddress(NetworkInterface nic)
        {
            try
            {
                var ipProps = nic.GetIPProperties();
                foreach (var ua in ipProps.UnicastAddresses)
                {
                    var addr = ua.Address;
                    if (addr == null) continue;
                    var b = addr.GetAddressBytes();

                    if (addr.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // Skip APIPA (Automatic Private IP Addressing) — no DHCP/no VPN.
                        if (b[0] == 169 && b[1] == 254) continue;
                        if (b[0] == 0 && b[1] == 0 && b[2] == 0 && b[3] == 0) continue;
                        return true;
                    }
                    if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        if (!addr.IsIPv6LinkLocal) return true; // skip fe80::/10 only addr
                    }
                }
            }
            catch { }
            return false;
        }

        // 2) Is the system default route (0.0.0.0/0) naming a VPN/PPP interface?
        //    This is the strongest "VPN is the route" signal — looks at real
        //    routing table instead of just any virtual NIC.
        static bool TryDetectDefaultRouteViaVpn(out string reason)
        {
            reason = null;
            try
            {
                // Default routes are the rows whose destination and mask are both 0, sorted by
                // primary metric so the preferred route comes first.
                var defaultRoutes = ReadIpForwardTable()
                    .Where(r => r.dwForwardDest == 0 && r.dwForwardMask == 0)
                    .OrderBy(r => r.dwForwardMetric1)
                    .ToList();

                if (defaultRoutes.Count == 0) return false;

                var nics = NetworkInterface.GetAllNetworkInterfaces();
                // A route whose interface cannot be found or is not Up is skipped. The first
                // usable route decides, and the loop breaks when it does not look like a VPN, so a
                // VPN route with a higher metric behind it is not reported.
                foreach (var dr in defaultRoutes)
                {
                    var nic = FindNicByIfIndex(nics, (int)dr.dwForwardIfIndex);
                    if (nic == null) continue;
                    if (nic.OperationalStatus != OperationalStatus.Up) continue;

                    string name = nic.Name ?? string.Empty;
                    string desc = nic.Description ?? string.Empty;

                    if (NameLooksLikeVpn(name) || NameLooksLikeVpn(desc) ||
                        nic.NetworkInterfaceType == NetworkInterfaceType.Ppp)
                    {
                        reason = string.Format(
                            "default 0.0.0.0/0 -> if='{0}' desc='{1}' metric={2}",
                            name, desc, dr.dwForwardMetric1);
                        return true;
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                reason = "route-table-failed: " + ex.Message;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Matches the routing table's interface index against each adapter's IPv4 index; adapters
        /// with no IPv4 properties, or that throw, are skipped, and null means no match.
        /// </summary>
        static NetworkInterface FindNicByIfIndex(NetworkInterface[] nics, int ifIndex)
        {
            foreach (var nic in nics)
            {
                try
                {
                    var v4 = nic.GetIPProperties().GetIPv4Properties();
                    if (v4 != null && v4.Index == ifIndex) return nic;
                }
                catch { }
            }
            return null;
        }

        // 3) HTTP system proxy:
        //    - explicit Proxy → always VPN/proxy
        //    - AutoDetect / PAC → only counted in Loose mode (otherwise would
        //      trigger on any LAN that auto-pushes wpad.dat)
        static bool TryDetectSystemProxy(DetectionMode mode, out string reason)
        {
            reason = null;

            // Prefer WinHTTP's view; falls back to WinInet registry below.
            var cfg = TryReadIEProxyConfig();
            // When WinHTTP reports neither setting, or cannot be read, the registry is still
            // consulted.
            if (cfg != null)
            {
                if (!string.IsNullOrEmpty(cfg.Proxy))
                {
                    reason = "explicit proxy='" + cfg.Proxy + "'";
                    return true;
                }
                if (mode == DetectionMode.Loose && !string.IsNullOrEmpty(cfg.AutoConfigUrl))
                {
                    reason = "PAC url='" + cfg.AutoConfigUrl + "'";
                    return true;
                }
            }

            // Registry fallback / cross-check (also surfaces Chrome/Edge config
            // since they all share the WinInet/WinHTTP user-level settings).
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    if (key != null)
                    {
                        // ProxyEnable is a registry DWORD, read back as a boxed int; a value of
                        // any other type becomes null and fails the == 1 test.
                        var proxyEnable = key.GetValue("ProxyEnable") as int?;
                        var proxyServer = key.GetValue("ProxyServer") as string;
                        var autoUrl = key.GetValue("AutoConfigURL") as string;

                        // ProxyEnable 1 with a non-empty ProxyServer hits in both modes, while
                        // ProxyEnable 0 with a server set does not.
                        if (proxyEnable == 1 && !string.IsNullOrEmpty(proxyServer))
                        {
                            reason = "registry ProxyEnable=1 ProxyServer='" + proxyServer + "'";
                            return true;
                        }
                        if (mode == DetectionMode.Loose && !string.IsNullOrEmpty(autoUrl))
                        {
                            reason = "registry AutoConfigURL='" + autoUrl + "'";
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A registry read failure returns no hit, even though the WinHTTP settings were
                // already checked.
                reason = "registry-failed: " + ex.Message;
                return false;
            }

            return false;
        }

        // ---------- raw IpHelper / WinHTTP plumbing ----------

        static List<MIB_IPFORWARDROW> ReadIpForwardTable()
        {
            var rows = new List<MIB_IPFORWARDROW>();
            int size = 0;
            // The first call passes no buffer only to learn the required size. The method gives up
            // with an empty list only when that call fails with some other error and reports size
            // 0.
            int ret = GetIpForwardTable(IntPtr.Zero, ref size, bOrder: true);
            if (ret != ERROR_INSUFFICIENT_BUFFER && ret != NO_ERROR)
            {
                if (size == 0) return rows;
            }

            // The unmanaged buffer is freed in finally, whatever the second call returns.
            IntPtr buf = Marshal.AllocHGlobal(size);
            try
            {
                ret = GetIpForwardTable(buf, ref size, true);
                if (ret != NO_ERROR) return rows;

                // The native table is a 32-bit row count followed directly by the rows, so the
                // rows start 4 bytes in; row 2, for example, sits at buf + 4 + 2 * 56.
                int count = Marshal.ReadInt32(buf);
                IntPtr ptr = IntPtr.Add(buf, 4);
                int rowSize = Marshal.SizeOf(typeof(MIB_IPFORWARDROW));
                for (int i = 0; i < count; i++)
                {
                    IntPtr rp = IntPtr.Add(ptr, i * rowSize);
                    var row = (MIB_IPFORWARDROW)Marshal.PtrToStructure(rp, typeof(MIB_IPFORWARDROW));
                    rows.Add(row);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buf);
            }
            return rows;
        }

        /// <summary>
        /// A managed copy of the WinHTTP settings, with the native strings already converted and
        /// released.
        /// </summary>
        sealed class IEProxyConfig
        {
            public bool AutoDetect;
            public string AutoConfigUrl;
            public string Proxy;
            public string ProxyBypass;
        }

        /// <summary>
        /// Returns null when the call fails or throws, and TryDetectSystemProxy then relies on the
        /// registry alone.
        /// </summary>
        static IEProxyConfig TryReadIEProxyConfig()
        {
            var cfg = new WINHTTP_CURRENT_USER_IE_PROXY_CONFIG();
            try
            {
                if (!WinHttpGetIEProxyConfigForCurrentUser(ref cfg)) return null;
            }
            catch
            {
                return null;
            }

            return new IEProxyConfig
            {
                AutoDetect = cfg.fAutoDetect,
                AutoConfigUrl = PtrToStringAndFree(cfg.lpszAutoConfigUrl),
                Proxy = PtrToStringAndFree(cfg.lpszProxy),
                ProxyBypass = PtrToStringAndFree(cfg.lpszProxyBypass),
            };
        }

        /// <summary>
        /// Reads the UTF-16 string before releasing it with GlobalFree, because the pointer is
        /// invalid after the free; a zero pointer, meaning the setting is absent, gives null.
        /// </summary>
        static string PtrToStringAndFree(IntPtr p)
        {
            if (p == IntPtr.Zero) return null;
            string s = Marshal.PtrToStringUni(p);
            GlobalFree(p);
            return s;
        }
    }
}
