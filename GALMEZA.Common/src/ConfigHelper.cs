/*
 * Central runtime configuration. The static constructor records this machine's IPv4 address in
 * clientIp. InitConfigService must be called before GetConfig: it registers (section, name, value)
 * entries, and each value comes from the appSettings key of the same name or falls back to the
 * built-in default. GetConfig searches those entries. GetConfigByAppset reads custom configuration
 * sections and caches results. GetconnectString reads connection strings from the executable's
 * config file on every call.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using System.Linq;
using System.Collections.Generic;
using System.Data;

namespace GALMEZA.Common
{
    public class ConfigHelper
    {
        /// <summary>
        /// save IP
        /// </summary>
        public static string clientIp { get; set; }

        private static Hashtable listThread = new Hashtable();

        /// <summary>
        /// Filled only by AddServerConfig, in registration order, with no duplicate check. If
        /// InitConfigService runs twice, every entry appears twice, and lookups still return the
        /// first copy.
        /// </summary>
        private static List<ServerConfig> serverConfigs = new List<ServerConfig>();

        /// <summary>
        /// Caches GetConfigByAppset results keyed by the section and key names joined together.
        /// Entries are never removed, so config changes made after the first read are not seen.
        /// </summary>
        private static readonly Hashtable ListThread = new Hashtable();

        /// <summary>
        /// The static constructor runs once, before the first use of any member, so clientIp is
        /// already set (or the failure logged) when other code reads it.
        /// </summary>
        static ConfigHelper()
        {
            InitIp();
        }

        /// <summary>
        /// get local IP
        /// </summary>
        static void InitIp()
        {
            try
            {
                IPAddress[] AddressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                // Each IPv4 address overwrites the last, so clientIp ends as the last IPv4 entry.
                // If there is none, it stays null.
                foreach (IPAddress ip in AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        clientIp = ip.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // A DNS failure is only logged, and clientIp remains null.
                Logger.Singleton.Error($"获取本地ip异常:{ex}");
            }
        }

        /// <summary>
        /// 初始化客户端为ConfigService
        /// </summary>
        public static void InitConfigService()
        {
            //获取更新地址
            AddServerConfig("VTradeUpdater", "VTradePro_Update_URL", "http://update.example/vtradeProDownload/AutoUpdateService.xml");
            // The first argument is the section name later passed to GetConfig. The second is both
            // the appSettings key and the lookup name. Keys differing only by a suffix such as
            // _Sim or _Daliy are separate entries, and the caller chooses among them by name.
            AddServerConfig("VTradeUpdater", "VTradePro_Update_Info", "http://update.example/vtradeProDownload/");

            //获取交易访问地址
            AddServerConfig("UserInfo","userInfo_URL","http://oms.example/api");
            AddServerConfig("UserInfo","userInfo_sim_URL","http://oms.example/sim-api");
            AddServerConfig("UserInfo", "userInfo_URL_daliy", "http://oms-daily.example/api");
            AddServerConfig("UserInfo", "userInfo_sim_URL_daliy", "http://oms-daily.example/sim-api");

            //获取下单地址端口
            AddServerConfig("VTrade","VTrade_Trade_TradeIPAddress_HK","203.0.113.11");
            AddServerConfig("VTrade","VTrade_Trade_TradeIPAddress","203.0.113.10");
            AddServerConfig("VTrade", "VTrade_Trade_TradeIPAddress_Daliy", "midd-uat.example");
            AddServerConfig("VTrade","VTrade_Trade_TradeIPAddress_Sim","203.0.113.12");
            AddServerConfig("VTrade", "VTrade_Trade_TradeIPAddress_Sim_Daliy", "midd-uat.example");
            AddServerConfig("VTrade","VTrade_Trade_TradePort","53001");
            AddServerConfig("VTrade", "VTrade_Trade_TradePort_Daliy", "33300");
            AddServerConfig("VTrade","VTrade_Trade_TradePort_Sim","53002");
            AddServerConfig("VTrade", "VTrade_Trade_TradePort_Sim_Daliy", "38112");

            //获取登录地址端口
            AddServerConfig("VTrade", "VTrade_Trade_LoginIPAddress", "https://oms.example/api/login");
            AddServerConfig("VTrade", "VTrade_Trade_LoginIPAddress_Daliy", "https://oms-daily.example/api/login");
            AddServerConfig("VTrade", "VTrade_Trade_LoginIPAddress_Sim", "https://oms.example/sim-api/login");
            AddServerConfig("VTrade", "VTrade_Trade_LoginIPAddress_Sim_Daliy", "http://oms-daily.example/sim-api/login");
            AddServerConfig("VTrade","VTrade_Trade_LoginPort","63000");
            AddServerConfig("VTrade","VTrade_Trade_LoginPort_Sim","63000");
            AddServerConfig("VTrade", "VTrade_FTrade_LoginIPAddress", "203.0.113.13");
            AddServerConfig("VTrade", "VTrade_FTrade_LoginIPAddress_Sim", "203.0.113.14");

            AddServerConfig("VTrade","VTrade_Trade_Role","1");
            AddServerConfig("VTrade", "FVTrade_Trade_Role", "0");

            //风控IP端口
            AddServerConfig("RiskMgt", "VTrade_RiskMgt_IPAddress", "203.0.113.14");
            AddServerConfig("RiskMgt", "VTrade_RiskMgt_Port", "65096");

            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress", "203.0.113.10");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress_Daliy", "midd-uat.example");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress_Sim", "192.168.91.177");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_IPAddress_Sim_Daliy", "192.168.91.177");

            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_Port", "7023");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_Port_Daliy", "26695");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_Port_Sim", "7023");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_Port_Sim_Daliy", "7023");
            // The same name registered under RiskMgt is a separate entry from the VTrade one,
            // because GetConfig matches on both section and name.
            AddServerConfig("RiskMgt", "VTrade_Trade_Role", "1");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress", "https://oms.example/risk/auth/dologin");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress_Sim", "https://oms-daily.example/risk/auth/dologin");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress_Daliy", "https://oms-daily.example/risk/auth/dologin");
            AddServerConfig("RiskMgt", "VTrade_HsRiskMgt_LoginIPAddress_Sim_Daliy", "https://oms-daily.example/risk/auth/dologin");

            AddServerConfig("RenvaVan","Renvavan_HQR_URL","https://hqr.example/hs/definition/definition_v3.json");
            AddServerConfig("RenvaVan", "Renvavan_Interface_URL", "https://interface.example");
            AddServerConfig("RenvaVan", "Renvavan_Interface_AgentId", "<agent-id>");
            AddServerConfig("RenvaVan", "Renvavan_Interface_AgentKey", "<agent-key>");
            AddServerConfig("RenvaVan", "Renvavan_Interface_AppType", "1");
            AddServerConfig("RenvaVan", "Renvavan_Interface_ClientType", "15");
            AddServerConfig("RenvaVan", "Renvavan_Interface_RSAKey", "<rsa-public-key>");
            AddServerConfig("RenvaVan", "Renvavan_Open_URL", "https://open.example");
            AddServerConfig("RenvaVan", "Renvavan_Open_AppId", "<app-id>");
            //正式环境秘钥
            AddServerConfig("RenvaVan", "Renvavan_Open_AppSecret", "<app-secret>");
            AddServerConfig("RenvaVan", "Renvavan_Open_SellClient", "15");
            AddServerConfig("RenvaVan", "Renvavan_Open_SellChannel", "500001");
            AddServerConfig("RenvaVan", "Renvavan_Open_PBRequestId", "<request-id>");
            AddServerConfig("RenvaVan", "Renvavan_Open_AppType", "1");
            AddServerConfig("RenvaVan", "Renvavan_PRO_URL", "socket.example");
            AddServerConfig("RenvaVan", "Renvavan_PRO_Port", "8888");
            AddServerConfig("RenvaVan", "Renvavan_Update_URL", "https://interface-g.example/config/conn-point/query");
            //第三方服务器上传行情访问接口
            AddServerConfig("RenvaVan", "Renvavan_MarketDelayTimeUpload_URL", "https://uba.example");
            AddServerConfig("RenvaVan", "Renvavan_MarketDelayTimeUpload_URL_daliy", "https://uba-daily.example");

            //获取行情连接
            AddServerConfig("FutureMarket", "QUERY_URL", "fd.example");
            AddServerConfig("FutureMarket", "SUBSRIBE_URL", "fd.example");
            //获取行情连接端口
            AddServerConfig("FutureMarket", "QUERY_PORT", "51000");
            AddServerConfig("FutureMarket", "SUBSRIBE_PORT", "51000");
            //vtrade下单地址端口
            AddServerConfig("VTrade", "VTrade_FTrade_LoginPort", "63000");
            AddServerConfig("VTrade", "VTrade_FTrade_LoginPort_Sim", "63000");
            AddServerConfig("VTrade", "VTrade_FTrade_TradeIPAddress", "203.0.113.13");
            AddServerConfig("VTrade", "VTrade_FTrade_TradePort", "63004");
            AddServerConfig("VTrade", "VTrade_FTrade_TradeIPAddress_Sim", "203.0.113.14");
            AddServerConfig("VTrade", "VTrade_FTrade_TradePort_Sim", "63003");
            // This repeats the VTrade entry registered earlier. Both read the same appSettings
            // key, so the values match, and GetConfig returns the earlier one.
            AddServerConfig("VTrade", "FVTrade_Trade_Role", "0");

            AddServerConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_IPAddress", "203.0.113.15");
            AddServerConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_Port", "63006");
            AddServerConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_IPAddress_Daliy", "10.73.11.29");
            AddServerConfig("ProOmsMiddle", "VTrade_ProOmsMiddle_Port_Daliy", "63006");

            AddServerConfig("ProLoginManage", "VTrade_ProLoginManage_IPAddress", "203.0.113.15");
            AddServerConfig("ProLoginManage", "VTrade_ProLoginManage_Port", "63007");
            AddServerConfig("ProLoginManage", "VTrade_ProLoginManage_IPAddress_Daliy", "10.73.11.29");
            AddServerConfig("ProLoginManage", "VTrade_ProLoginManage_Port_Daliy", "63007");
        }

        /// <summary>
        /// 构建一个服务配置信息
        /// </summary>
        static void AddServerConfig(string serverType, string configName, string configValue)
        {
            ServerConfig serverConfig = new ServerConfig();
            serverConfig.serverType = serverType;
            serverConfig.configName = configName;
            // The value is resolved once, at registration. Later appSettings edits do not reach
            // GetConfig.
            serverConfig.configValue = GetAppSetting(configName, configValue);
            serverConfigs.Add(serverConfig);
        }

        /// <summary>
        /// 配置文件appSettings中有同名key时取配置文件的值，否则取代码中的默认值
        /// </summary>
        public static string GetAppSetting(string key, string defaultValue)
        {
            // Only a missing key (null) falls back to the default. A key that is present but empty
            // overrides it with "".
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

     

        /// Configer
        /// 根据配置获取常量值
        /// <param name="sectionName"> 配置节名称（一般为xml跟节点名）</param>
        /// <param name="key">       配置节中该项key名称 </param>
        public static string GetConfig(string sectionName, string key)
        {

            // Both names are compared exactly and case-sensitively, and the first match wins. A
            // null argument never matches.
            var config = serverConfigs.Where(a => a.serverType.Equals(sectionName) && a.configName.Equals(key)).FirstOrDefault();
            if (config == null)
            {
                // A miss, including any call made before InitConfigService, logs and returns ""
                // instead of throwing.
                Logger.Singleton.Error($"参数sectionName、key 不允许为空。");
                return "";
            }
            else
            {
                return config.configValue;
            }
        }

        /// Configer
        /// 根据配置文件获取常量值
        /// <param name="sectionName"> 配置节名称（一般为xml跟节点名）</param>
        /// <param name="key">       配置节中该项key名称 </param>
        public static string GetConfigByAppset(string sectionName, string key)
        {
            if (string.IsNullOrEmpty(sectionName) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("参数sectionName、key 不允许为空。");
            }
            // Cache hit: the section is not read again.
            if (ListThread.ContainsKey(sectionName + key))
            {
                return ListThread[sectionName + key].ToString();
            }


            // The section must be declared with a handler that yields an IDictionary; otherwise
            // the cast fails.
            IDictionary appset = (IDictionary)ConfigurationManager.GetSection(sectionName);

            if (!appset.Contains(key))
            {
                // A missing key is not cached, so later calls read the section again and throw
                // again.
                throw new ConfigurationErrorsException(string.Format("该配置文件中不存在{0}节点。", key));
            }
            ListThread.Add(sectionName + key, appset[key].ToString());
            return ListThread[sectionName + key].ToString();
        }

        /// <summary>
        /// 从配置文件中获取数据库连接串
        /// </summary>
        public static string GetconnectString(string key)
        {
            // Opens the running executable's own config file anew on every call, with no caching.
            System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (configuration.HasFile)
            {
                if (configuration.ConnectionStrings.ConnectionStrings[key] == null)
                {
                    throw new ConfigurationErrorsException(string.Format("该配置文件中不存在{0}节点。", key));
                }
                else
                {
                    // ToString on the settings entry yields its connection string.
                    return configuration.ConnectionStrings.ConnectionStrings[key].ToString();
                }
            }
            else
            {
                throw new ConfigurationErrorsException(string.Format("无法读取到{0}配置文件。请检查站点根目录下是否存在该配置文件。", configuration.FilePath));
            }
        }
    }
}
