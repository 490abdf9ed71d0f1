/*
 * Builds the monitoring records sent to the OMS centre. ClientMonitInfoData is the envelope:
 * monitor type, creation time, client IP, version and a ClientMonitSonDataInfo holding a sub-type
 * number and an untyped payload. MapClientMonitInfo finds the machine's IPv4 address once, in its
 * constructor. MapData then wraps each call's type, sub-type and payload in a new envelope stamped
 * with the current local time. The version property must be set on the shared instance before
 * MapData is called, or records carry a null version.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// 当向oms中心传数据时，传递的对象。
    /// 无论添加界面数据，还是其它数据，都以该类的格式上传
    /// </summary>
    public class ClientMonitInfoData
    {
        /// <summary>
        /// 监控的方法 对应 ClientMonitInfoType
        /// </summary>
        public ClientMonitInfoType clientMonitInfoType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createTime { get; set; }

        /// <summary>
        /// 服务器名称
        /// </summary>
        public string serverName { get; set; }

        /// <summary>
        /// 客户端ip
        /// </summary>
        public string clientIp { get; set; }

        /// <summary>
        /// 服务器ip
        /// </summary>
        public string serverIp { get; set; }

        /// <summary>
        /// 服务器端口
        /// </summary>
        public string serverPort { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 客户端子数据，对应不同的method，有不同的子格式
        /// </summary>
        public ClientMonitSonDataInfo clientMonitSonDataInfo { get; set; }
    }

    /// <summary>
    /// 客户端监控数据的子数据
    /// 根据不同的TypeData，也会有不同的数据格式
    /// </summary>
    public class ClientMonitSonDataInfo
    {
        /// <summary>
        /// 监控子方法，对应 ClientMonitInfoSonType
        /// </summary>
        public int clientMonitInfoSonType { get; set; }

        /// <summary>
        /// 数据对象信息
        /// </summary>
        public object dataInfo { get; set; }
    }


    /// <summary>
    /// 用来上传到OMS的客户端信息
    /// </summary>
    public class MapClientMonitInfo
    {
        /// <summary>
        /// Shared instance used by callers; creating it runs the host DNS lookup in the
        /// constructor.
        /// </summary>
        private static readonly MapClientMonitInfo instance = new MapClientMonitInfo();
        /// <summary>
        /// Last IPv4 address found for this host; stays null if the host reports none.
        /// </summary>
        private string clientIp;

        public string version { get; set; }

        public static MapClientMonitInfo Instance
        {
            get
            {
                return MapClientMonitInfo.instance;
            }
        }

        public MapClientMonitInfo()
        {
            IPAddress[] ips = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress ip in ips)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    clientIp = ip.ToString();
                }
            }
        }

        /// <summary>
        /// 映射要上传的信息
        /// </summary>
        /// <param name="clientMonitInfoType">要监控的类型</param>
        /// <param name="clientMonitInfoSonType">子类型</param>
        /// <param name="dataInfo">子类的详细监控数据</param>
        /// <returns></returns>
        public ClientMonitInfoData MapData(ClientMonitInfoType clientMonitInfoType, int clientMonitInfoSonType, object dataInfo)
        {
            // serverName, serverIp and serverPort are not filled here and stay null in every
            // record this method builds.
            ClientMonitInfoData omsMonitDataInfo = new ClientMonitInfoData()
            {
                clientMonitInfoType = clientMonitInfoType,
                clientMonitSonDataInfo = new ClientMonitSonDataInfo()
                {
                    clientMonitInfoSonType = clientMonitInfoSonType,
                    dataInfo = dataInfo
                },
                createTime = DateTime.Now,
                clientIp = clientIp,
                version = this.version
            };
            return omsMonitDataInfo;
        }
    }
}
