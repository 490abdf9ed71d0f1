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
    /// 自动更新。更新说明（VTradePro_Update_URL）是 AutoUpdateService.xml：Version 为最新版本号，
    /// Files 下每个 File 的 Name 是 VTradePro_Update_Info 下可下载的文件，其中的 .exe 为安装包。
    /// </summary>
    public class UpdateHelper
    {
        private readonly string url;
        private readonly string infoUrl;
        private readonly Version current;
        private XDocument updateInfo;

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
                updateInfo = XDocument.Parse(client.DownloadString(url));
            }
            var version = new Version(updateInfo.Root.Element("Version").Value.Trim());
            Logger.Singleton.Info($"最新版本 V{version}，当前版本 V{current}");
            return version > current;
        }

        /// <summary>
        /// 下载安装包并启动，启动成功才返回 true
        /// </summary>
        public bool StartUpdate()
        {
            string fileName = updateInfo?.Descendants("File").Select(f => (string)f.Attribute("Name"))
                .FirstOrDefault(n => n != null && n.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
            if (fileName == null)
            {
                Logger.Singleton.Info("更新说明中没有安装包");
                return false;
            }
            string path = Path.Combine(Path.GetTempPath(), fileName);
            using (var client = new WebClient())
            {
                client.DownloadFile(new Uri(new Uri(infoUrl), Uri.EscapeDataString(fileName)), path);
            }
            Logger.Singleton.Info("启动更新程序:" + path);
            return Process.Start(path) != null;
        }
    }
}
