/*
 * Provides one shared configuration object that reads, when constructed, which trade source the
 * client should use. The value comes from a small text file under the user's roaming application
 * data folder. The file holds one integer that is cast directly to TradeSource; empty content or
 * text that is not an integer selects TradeSource.Auto. Instance creates the object lazily under a
 * lock, but the constructor is public, so each direct new also rereads the file.
 */
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Logs;
using GALMEZA.Service.TradeModel;
using System;

namespace GALMEZA.Service.Storage.GlobolConfig
{
    /// <summary>
    /// 全局配置
    /// </summary>
    public class GlobolConfigServer
    {
        private static GlobolConfigServer _instance;
        private static readonly object _lock = new object();
        /// <summary>
        /// 客户端交易ip地址指向
        /// </summary>
        public TradeSource tradeSource { get; set; }

        public static GlobolConfigServer Instance => GetInstance();

        /// <summary>
        /// 获取全局唯一的 GlobolConfigServer 实例
        /// </summary>
        private static GlobolConfigServer GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    // Checked again inside the lock so that two threads which both saw null do not
                    // each build an instance.
                    if (_instance == null)
                    {
                        _instance = new GlobolConfigServer();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public GlobolConfigServer()
        {
            InitTradeSource();
        }
        /// <summary>
        /// 初始化交易服务器地址指向
        /// </summary>
        private void InitTradeSource()
        {
            try
            {
                string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ("\\SelvaRiaPro\\ClientIpSource\\");
                string filesJson = TxtFileHelp.GetFile("ClientIpSource.txt", directoryPath);
                if (!string.IsNullOrEmpty(filesJson) && int.TryParse(filesJson, out int sourceResult))
                {
                    this.tradeSource = (TradeSource)sourceResult;
                }
                else
                {
                    this.tradeSource = TradeSource.Auto;
                }
            }
            catch (Exception ex)
            {
                // On an exception tradeSource is never assigned, so it keeps the default value of
                // its type rather than Auto, and the error goes only to the console.
                Console.WriteLine(string.Format("InitTradeSource error: {0}", ex));
            }
        }
    }
}
