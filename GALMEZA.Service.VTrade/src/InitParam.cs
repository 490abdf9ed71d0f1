using GALMEZA.Common.Logs;
using System.Configuration;

namespace GALMEZA.Service.VTrade
{
    /// <summary>
    /// 从配置文件解析初始化参数
    /// </summary>
    public sealed class InitParam : ConfigurationSection
    {

        /// <summary>
        /// The property names "BaseURL" and "APPSECRET" match
        /// the indexer keys "BaseURL" and "APPSECRET" that the getters and setters use.
        /// </summary>
        [ConfigurationProperty("BaseURL", IsRequired = true)]
        public string BaseURL
        {
            get { return (string)this["BaseURL"]; }
            set { this["BaseURL"] = value; }
        }

        [ConfigurationProperty("APPID", IsRequired = true)]
        public string APPID
        {
            get { return (string)this["APPID"]; }
            set { this["APPID"] = value; }
        }

        [ConfigurationProperty("APPSECRET", IsRequired = true)]
        public string APPSECRET
        {
            get { return (string)this["APPSECRET"]; }
            set { this["APPSECRET"] = value; }
        }
    }
}
