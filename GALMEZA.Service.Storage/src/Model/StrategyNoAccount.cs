namespace GALMEZA.Service.Storage.Model
{
    /// <summary>
    /// 策略号账号绑定信息
    /// </summary>
    public class StrategyNoAccount
    {
        /// <summary>
        /// Holds the account as text, with scientific notation already expanded by the loader.
        /// </summary>
        public string account{ get; set; }

        /// <summary>
        /// Dictionary key. Only the first row for a given strategy number is loaded.
        /// </summary>
        public string strategyno { get; set; }

        /// <summary>
        /// 是否验证VPN
        /// </summary>
        public bool checkvpn { get; set; }

        /// <summary>
        /// 是否验证IP
        /// </summary>
        public bool checkip { get; set; }
    }
}
