// Stands in for H21, the updater (027 Program: VTradeUpdater.UpdateHelper with VTradePro_Update_URL and
// VTradePro_Update_Info): HTTP GET …/vtradeProDownload/AutoUpdateService.xml describes the latest release (config.json
// "update": version and description; files from Data/update with their size and MD5), and …/vtradeProDownload/<file>
// serves those files.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace StandIns
{
    public static class UpdaterServer
    {
        private const string Root = "/vtradeProDownload/";

        public static void Start(int port)
        {
            HttpHost.Start("H21 updater", port, Handle);
        }

        private static HttpReply Handle(HttpListenerRequest request, byte[] body)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod != "GET" || !path.StartsWith(Root))
            {
                return null;
            }
            string folder = Path.Combine(Store.DataDir, "update");
            string name = Uri.UnescapeDataString(path.Substring(Root.Length));
            if (name == "AutoUpdateService.xml")
            {
                XElement files = new XElement("Files", Directory.GetFiles(folder).OrderBy(f => f).Select(f =>
                {
                    using (MD5 md5 = MD5.Create())
                    using (FileStream stream = File.OpenRead(f))
                    {
                        return new XElement("File",
                            new XAttribute("Name", Path.GetFileName(f)),
                            new XAttribute("Size", new FileInfo(f).Length),
                            new XAttribute("MD5", string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")))),
                            new XAttribute("Url", $"http://{request.Url.Authority}{Root}{Uri.EscapeDataString(Path.GetFileName(f))}"));
                    }
                }));
                XDocument xml = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("AutoUpdateService",
                    new XElement("Version", (string)Store.Config["update"]["version"]),
                    new XElement("Description", (string)Store.Config["update"]["description"]),
                    new XElement("UpdateTime", File.GetLastWriteTime(folder).ToString("yyyy-MM-dd HH:mm:ss")),
                    files));
                return HttpReply.Text(xml.Declaration + xml.ToString(), "text/xml;charset=UTF-8");
            }
            string file = Path.Combine(folder, Path.GetFileName(name));
            return File.Exists(file) ? new HttpReply { Body = File.ReadAllBytes(file), ContentType = "application/octet-stream" } : HttpReply.NotFound();
        }
    }
}
