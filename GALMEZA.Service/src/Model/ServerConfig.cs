namespace GALMEZA.Service.Model
{
    /// <summary>
    /// 配置
    /// </summary>
    public class ServerConfig
    {
        /// <summary>
        /// 服务器类型 1. oms 2. fixserver
        /// </summary>
        public string serverType { get; set; }

        /// <summary>
        /// 配置项名称
        /// </summary>
        public string configName { get; set; }

        /// <summary>
        /// 配置值
        /// </summary>
        public string configValue { get; set; }

    }
}
