using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GALMEZA.Common.Http;
using Xunit;

namespace Common.Tests
{
    public class HttpHelperTests
    {
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// 本机 HttpListener 回显：方法|令牌头|Content-Type|请求体
        /// </summary>
        private static Task Echo(HttpListener listener, int count)
        {
            return Task.Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    string reply = ctx.Request.HttpMethod + "|" + ctx.Request.Headers["interface-access-token"] + "|" + ctx.Request.ContentType + "|" + body;
                    using (var w = new StreamWriter(ctx.Response.OutputStream))
                    {
                        w.Write(reply);
                    }
                }
            });
        }

        [Fact]
        public void GetSendsTokenHeaderAndPostSendsFormBody()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task server = Echo(listener, 3);

            Assert.Equal("GET|T1||", HttpHelper.HttpGet(url + "client-log/attachments?date=2024-01-02", "T1"));
            Assert.Equal("POST||application/x-www-form-urlencoded;charset=UTF-8|account=a&password=b", HttpHelper.HttpPost(url, "account=a&password=b"));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "zipdata");
            string upload = HttpRequestClient.Upload(url + "client-log/upload", file, "log.zip", "interface-access-token", "T2");
            Assert.StartsWith("POST|T2|multipart/form-data; boundary=", upload);
            Assert.Contains("filename=\"log.zip\"", upload);
            Assert.Contains("zipdata", upload);

            server.Wait(5000);
            listener.Stop();
        }

        [Fact]
        public void FailedRequestGivesEmptyString()
        {
            Assert.Equal(string.Empty, HttpHelper.HttpPostJson("http://127.0.0.1:" + FreePort() + "/", "{}"));
        }
    }
}
