using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using GALMEZA.Service.Market.StockMarket.Model;

namespace StockMarket.Tests
{
    /// <summary>
    /// Stands in, on 127.0.0.1 only, for a Telleza quote server (H3 request / H4 push): 4-byte big-endian
    /// header (bits 31-30 protocol, 29-26 type, 25 = not compressed, 24-0 length), zlib body, protobuf.
    /// It answers SOCKET_INIT and heartbeats, records every other request and answers it through Reply.
    /// The header is packed here by hand, not with the client's MessageHeader, so the wire format is checked.
    /// </summary>
    internal sealed class TellezaServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<NetworkStream> streams = new List<NetworkStream>();

        public BlockingCollection<(int Header, PBRequest Request)> Requests { get; } = new BlockingCollection<(int, PBRequest)>();
        public Func<PBRequest, PBResponse> Reply { get; set; }
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public TellezaServer()
        {
            listener.Start();
            Task.Run(AcceptAsync);
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                lock (streams)
                {
                    streams.Add(stream);
                }
                var _ = Task.Run(() => Serve(stream));
            }
        }

        private void Serve(NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    int header = ReadInt(stream);
                    byte[] body = ReadExactly(stream, header & 0x1ffffff);
                    int type = (header >> 26) & 0x0f;
                    if (type == 0)
                    {
                        Send(stream, 0, new byte[0]);
                        continue;
                    }
                    if (((header >> 25) & 1) == 0)
                    {
                        body = Inflate(body);
                    }
                    var request = PBRequest.Parser.ParseFrom(body);
                    if (request.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                    {
                        Send(stream, 2, new PBResponse { RequestMsgType = request.RequestMsgType, RequestId = request.RequestId }.ToByteArray());
                        continue;
                    }
                    Requests.Add((header, request));
                    var response = Reply?.Invoke(request);
                    if (response != null)
                    {
                        Send(stream, 2, response.ToByteArray());
                    }
                }
            }
            catch (Exception)
            {
                // The client closed the connection.
            }
        }

        /// <summary>
        /// Pushes a notify, uncompressed, to every connected client.
        /// </summary>
        public void Push(PBNotify notify)
        {
            lock (streams)
            {
                foreach (var stream in streams)
                {
                    try
                    {
                        Send(stream, 3, notify.ToByteArray());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void Send(NetworkStream stream, int type, byte[] body)
        {
            int header = (1 << 30) | (type << 26) | (1 << 25) | body.Length;
            var frame = new byte[4 + body.Length];
            frame[0] = (byte)(header >> 24);
            frame[1] = (byte)(header >> 16);
            frame[2] = (byte)(header >> 8);
            frame[3] = (byte)header;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
            lock (stream)
            {
                stream.Write(frame, 0, frame.Length);
            }
        }

        private static int ReadInt(Stream stream)
        {
            var b = ReadExactly(stream, 4);
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// RFC 1950: a 2-byte zlib header, then raw deflate.
        /// </summary>
        public static byte[] Inflate(byte[] zlib)
        {
            using (var input = new MemoryStream(zlib, 2, zlib.Length - 2))
            using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                deflate.CopyTo(output);
                return output.ToArray();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// Stands in for the market node directory (H1, Renvavan_Update_URL in App.config): every POST gets
    /// one endpoint whose platform and request servers are the request server and whose push server is the push server.
    /// </summary>
    internal static class TellezaNodes
    {
        public static readonly TellezaServer RequestServer = new TellezaServer();
        public static readonly TellezaServer PushServer = new TellezaServer();
        private static readonly HttpListener http = Start();

        private static HttpListener Start()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18741/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    string Server(string code, int port) => $"{{\"serverCode\":\"{code}\",\"urls\":[{{\"host\":\"127.0.0.1\",\"port\":\"{port}\",\"ip\":\"127.0.0.1\"}}]}}";
                    string json = "{\"data\":{\"hqConfig\":{\"areaCode\":\"hk\",\"siteCode\":\"hk\",\"clientEndpointList\":[{\"endpointId\":1,\"endpointName\":\"local\",\"endpointCode\":\"HK1\",\"serverList\":["
                        + Server("pc-platform-socket", RequestServer.Port) + "," + Server("pro-pc-hq-socket", RequestServer.Port) + "," + Server("pro-pc-hq-push-socket", PushServer.Port)
                        + "]}]}},\"ro\":{\"respCode\":\"0\",\"ok\":true}}";
                    var bytes = Encoding.UTF8.GetBytes(json);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Makes the market node list known to every client built so far.
        /// </summary>
        public static void Publish()
        {
            GC.KeepAlive(http);
            GALMEZA.Service.Market.StockMarket.ClientImpl.MarketConfigServer.Instance.RefrashConnectNodeList();
        }
    }
}
