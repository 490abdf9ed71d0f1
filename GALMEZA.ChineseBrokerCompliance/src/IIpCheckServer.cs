/*
 * Checks whether an IP is mainland Chinese and whether a local VPN runs, keeping both results.
 */
using System.Threading.Tasks;

namespace GALMEZA.ChineseBrokerCompliance
{
    public interface IIpCheckServer
    {
        Task<bool> IsChinaMainlandIP(string clientIp);
        bool CheckLocalVpn();
        bool isOpenVpn { get; set; }
        bool isChinaIp { get; set; }
    }
}
