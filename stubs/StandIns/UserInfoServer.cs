// Stands in for H16, the user-info / client-log server (024 UserInforService, 009 HttpHelper/HttpRequestClient): HTTP on
// {userInfo_URL} (/api live, /sim-api simulation). GET …/client-log/attachments?clientIp=..&date=yyyy-MM-dd and POST
// …/client-log/upload (multipart field "file", a zip of one log) both carry the trade token (H9) in the header
// interface-access-token. Uploads are kept under the temp folder; the list answers {"success","model":[log names]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace StandIns
{
    public static class UserInfoServer
    {
        private static readonly List<Tuple<string, DateTime, string>> uploads = new List<Tuple<string, DateTime, string>>();
        private static string folder;

        public static void Start(int port)
        {
            folder = Path.Combine(Path.GetTempPath(), "StandIns", "client-logs");
            HttpHost.Start("H16 user info", port, Handle);
        }

        /// <summary>
        /// Whether the account uploaded today's log (log yyyy-MM-dd.txt) today.
        /// </summary>
        public static bool HasLogOfToday(string account)
        {
            lock (uploads)
            {
                return uploads.Any(u => u.Item1 == account && u.Item2 == DateTime.Today && u.Item3 == $"log{DateTime.Today:yyyy-MM-dd}.txt");
            }
        }

        private static HttpReply Handle(HttpListenerRequest request, byte[] body)
        {
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith("/api/client-log/") && !path.StartsWith("/sim-api/client-log/"))
            {
                return null;
            }
            Account account = Store.ByToken("trade", request.Headers["interface-access-token"]);
            if (account == null)
            {
                return HttpReply.Json(new { success = false, message = "token认证失败" });
            }
            if (request.HttpMethod == "GET" && path.EndsWith("/attachments"))
            {
                DateTime date = DateTime.TryParse(request.QueryString["date"], out DateTime d) ? d.Date : DateTime.Today;
                lock (uploads)
                {
                    return HttpReply.Json(new { success = true, model = uploads.Where(u => u.Item1 == account.account && u.Item2 == date).Select(u => u.Item3).Distinct().ToList() });
                }
            }
            if (request.HttpMethod == "POST" && path.EndsWith("/upload"))
            {
                byte[] zip = FilePart(body, request.ContentType, out string name);
                if (zip == null)
                {
                    return HttpReply.Json(new { success = false, message = "没有文件" });
                }
                string dir = Path.Combine(folder, account.account, DateTime.Today.ToString("yyyy-MM-dd"));
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(name)), zip);
                List<string> logs = new List<string>();
                using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                {
                    // The client names the entry by the file's path; only the last part is the log's name.
                    logs.AddRange(archive.Entries.Select(e => e.FullName.Split('\\', '/').Last()));
                }
                lock (uploads)
                {
                    logs.ForEach(l => uploads.Add(Tuple.Create(account.account, DateTime.Today, l)));
                }
                Log.Info("H16 user info", $"{account.account} uploaded {name} ({zip.Length} bytes: {string.Join(", ", logs)})");
                return HttpReply.Json(new { success = true, model = logs });
            }
            return null;
        }

        /// <summary>
        /// The bytes and file name of the first file part of a multipart/form-data body.
        /// </summary>
        private static byte[] FilePart(byte[] body, string contentType, out string name)
        {
            name = null;
            int at = contentType?.IndexOf("boundary=", StringComparison.Ordinal) ?? -1;
            if (at < 0)
            {
                return null;
            }
            Encoding latin = Encoding.GetEncoding("ISO-8859-1");
            string text = latin.GetString(body);
            string boundary = "--" + contentType.Substring(at + 9).Trim('"');
            int start = text.IndexOf("filename=\"", StringComparison.Ordinal);
            if (start < 0)
            {
                return null;
            }
            int nameEnd = text.IndexOf('"', start + 10);
            name = Encoding.UTF8.GetString(latin.GetBytes(text.Substring(start + 10, nameEnd - start - 10)));
            int dataStart = text.IndexOf("\r\n\r\n", nameEnd, StringComparison.Ordinal) + 4;
            int dataEnd = text.IndexOf("\r\n" + boundary, dataStart, StringComparison.Ordinal);
            return latin.GetBytes(text.Substring(dataStart, dataEnd - dataStart));
        }
    }
}
