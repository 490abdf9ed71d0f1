using System;
using System.IO;
using System.Net;
using System.Text;
using GALMEZA.Common.Logs;

namespace GALMEZA.Common.Http
{
    /// <summary>
    /// HTTP 请求：失败时记录日志并返回空字符串
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 令牌请求头
        /// </summary>
        private const string TokenHeader = "interface-access-token";

        public static string HttpGet(string url)
        {
            return HttpGet(url, null);
        }

        /// <summary>
        /// GET，token 放在 interface-access-token 头中
        /// </summary>
        public static string HttpGet(string url, string token)
        {
            return Send(url, "GET", null, null, token);
        }

        /// <summary>
        /// POST 表单（a=1&amp;b=2）
        /// </summary>
        public static string HttpPost(string url, string postData)
        {
            return Send(url, "POST", postData, "application/x-www-form-urlencoded;charset=UTF-8", null);
        }

        /// <summary>
        /// POST JSON
        /// </summary>
        public static string HttpPostJson(string url, string json)
        {
            return Send(url, "POST", json, "application/json;charset=UTF-8", null);
        }

        private static string Send(string url, string method, string body, string contentType, string token)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Add(TokenHeader, token);
                }
                if (body != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    request.ContentType = contentType;
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error($"HTTP {method} {url} 异常", ex);
                return string.Empty;
            }
        }
    }
}
