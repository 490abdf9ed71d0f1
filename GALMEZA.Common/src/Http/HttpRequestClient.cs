using System;
using System.IO;
using System.Net;
using System.Text;

namespace GALMEZA.Common.Http
{
    /// <summary>
    /// multipart/form-data 文件上传
    /// </summary>
    public static class HttpRequestClient
    {
        /// <summary>
        /// 上传文件（表单字段 file），令牌放在 headerName 头中，返回响应文本
        /// </summary>
        public static string Upload(string url, string file, string name, string headerName, string token)
        {
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            if (!string.IsNullOrEmpty(headerName))
            {
                request.Headers.Add(headerName, token);
            }

            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\n"
                + "Content-Disposition: form-data; name=\"file\"; filename=\"" + name + "\"\r\n"
                + "Content-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(head, 0, head.Length);
                using (FileStream fs = File.OpenRead(file))
                {
                    fs.CopyTo(stream);
                }
                stream.Write(tail, 0, tail.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
