using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VTrade.Tests
{
    /// <summary>
    /// Stands in, on 127.0.0.1 only, for the HS stock trade gateway (4-byte length + UTF-8 JSON, H10)
    /// or the futures trade gateway (one JSON object per line, H19). Replies are computed by Reply.
    /// </summary>
    internal sealed class TradeServer
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly TcpListener listener;
        private readonly bool framed;
        private readonly object sendLock = new object();
        private Stream stream;

        /// <summary>
        /// Every request as it arrived: the raw frame (length prefix included) and its JSON.
        /// </summary>
        private readonly List<(byte[] Raw, JObject Json)> requests = new List<(byte[], JObject)>();

        public Func<JObject, IEnumerable<object>> Reply = request => new object[0];

        public TradeServer(int port, bool framed)
        {
            this.framed = framed;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                stream = client.GetStream();
                var lines = new StreamReader(stream, new UTF8Encoding(false));
                try
                {
                    while (true)
                    {
                        byte[] raw = framed ? ReadFrame() : Encoding.UTF8.GetBytes(lines.ReadLine() ?? "");
                        if (raw == null || raw.Length == 0)
                        {
                            break;
                        }
                        var json = JObject.Parse(Encoding.UTF8.GetString(raw, framed ? 4 : 0, raw.Length - (framed ? 4 : 0)));
                        lock (requests)
                        {
                            requests.Add((raw, json));
                        }
                        foreach (object reply in Reply(json))
                        {
                            Send(reply);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] ReadFrame()
        {
            byte[] head = ReadExactly(new byte[4]);
            if (head == null)
            {
                return null;
            }
            byte[] frame = new byte[4 + BitConverter.ToInt32(head, 0)];
            Array.Copy(head, frame, 4);
            byte[] body = ReadExactly(new byte[frame.Length - 4]);
            Array.Copy(body, 0, frame, 4, body.Length);
            return frame;
        }

        private byte[] ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return null;
                }
            }
            return buffer;
        }

        public void Send(object message)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message) + (framed ? "" : "\n"));
            lock (sendLock)
            {
                if (framed)
                {
                    stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
                }
                stream.Write(body, 0, body.Length);
                stream.Flush();
            }
        }

        /// <summary>
        /// The first request received so far, or within the wait, that matches.
        /// </summary>
        public (byte[] Raw, JObject Json) Find(Func<JObject, bool> match)
        {
            (byte[] Raw, JObject Json) found = (null, null);
            Until(() =>
            {
                lock (requests)
                {
                    found = requests.Find(r => match(r.Json));
                }
                return found.Json != null;
            });
            return found;
        }

        public bool Received(Func<JObject, bool> match)
        {
            lock (requests)
            {
                return requests.Exists(r => match(r.Json));
            }
        }

        public static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now + Wait;
            while (!done())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("not reached in time");
                }
                System.Threading.Thread.Sleep(20);
            }
        }

        public static object Answer(JObject request, object payload, int code = 0)
        {
            int type = (int)(request["requestType"] ?? request["RequestType"]);
            return new { RequestType = type, ResponseCode = code, ResponseType = type, RequestId = (string)(request["requestId"] ?? request["RequestId"]), Payload = payload, ResponseMsg = code == 0 ? "" : "rejected" };
        }

        public static object Push(int responseType, object payload)
        {
            return new { RequestType = 0, ResponseCode = 0, ResponseType = responseType, Payload = payload };
        }
    }
}
