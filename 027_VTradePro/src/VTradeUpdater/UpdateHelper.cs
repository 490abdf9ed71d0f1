using GALMEZA.Common.Logs;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace VTradeUpdater
{
    /// <summary>
    /// 自动更新。更新说明（VTradePro_Update_URL）是一个 XML，含 Version（新版本号）和 FileName（安装包名）：
    /// &lt;AutoUpdateService&gt;&lt;Version&gt;1.0.0.1&lt;/Version&gt;&lt;FileName&gt;VTradeProSetup.exe&lt;/FileName&gt;&lt;/AutoUpdateService&gt;
    /// 安装包从 VTradePro_Update_Info 下的 FileName 取得。
    /// </summary>
    public class UpdateHelper
    {
        private readonly string url;
        private readonly string infoUrl;
        private readonly Version current;
        private string fileName;

        public UpdateHelper(string url, string infoUrl, Version current)
        {
            this.url = url;
            this.infoUrl = infoUrl;
            this.current = current;
        }

        /// <summary>
        /// 更新说明中的版本比当前版本新时返回 true
        /// </summary>
        public bool CheckUpdate()
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                var doc = XDocument.Parse(client.DownloadString(url));
                string version = Element(doc, "Version");
                fileName = Element(doc, "FileName");
                Logger.Singleton.Info($"最新版本 V{version}，当前版本 V{current}");
                return new Version(version) > current && !string.IsNullOrEmpty(fileName);
            }
        }

        /// <summary>
        /// 下载安装包并启动，启动成功才返回 true
        /// </summary>
        public bool StartUpdate()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileName));
            using (var client = new WebClient())
            {
                client.DownloadFile(new Uri(new Uri(infoUrl), fileName), path);
            }
            Logger.Singleton.Info("启动更新程序:" + path);
            return Process.Start(path) != null;
        }

        private static string Element(XDocument doc, string name)
        {
            return doc.Descendants().FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value.Trim();
        }
    }
}
