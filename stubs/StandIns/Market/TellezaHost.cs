// Server side of the Telleza quote socket protocol shared by the stand-ins H3 (request server), H4 (push server),
// H5 (platform server) and H6 (value-added server), as 017 ProtoBufDefinition reads it: a 4-byte big-endian header
// (bits 31-30 protocol, 1 = protobuf; 29-26 type, 0 heartbeat 1 request 2 response 3 notify; bit 25 set = not
// compressed; 24-0 body length), then a protobuf body, zlib-compressed unless bit 25 is set.
// Every session starts with SOCKET_INIT carrying a sid that H2 issued (SidRegistry); heartbeats are echoed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GALMEZA.Service.Market.StockMarket.Model;

namespace StandIns.Market
{
    internal sealed class TellezaSession
    {
        public readonly object SendLock = new object();
        public NetworkStream Stream;
        public string Sid;
        public bool Inited, Compress, Closed;
        /// <summary>H4: subscribed codes per topic, each with what was last pushed (trade number or content key).</summary>
        public readonly Dictionary<string, Dictionary<string, string>> Topics = new Dictionary<string, Dictionary<string, string>>();
    }

    internal abstract class TellezaHost
    {
        /// <summary>sid unknown or expired: the client logs in again</summary>
        public const int SidInvalid = 10007;

        private readonly List<TellezaSession> sessions = new List<TellezaSession>();
        private int notifyId;

        protected TellezaHost(string name, int port)
        {
            Name = name;
            Port = port;
        }

        public string Name { get; }

        public int Port { get; }

        public List<TellezaSession> Sessions
        {
            get
            {
                lock (sessions)
                {
                    return sessions.Where(s => !s.Closed).ToList();
                }
            }
        }

        public virtual void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Log.Info(Name, $"listening on 127.0.0.1:{Port} (Telleza)");
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    var session = new TellezaSession { Stream = client.GetStream() };
                    lock (sessions)
                    {
                        sessions.Add(session);
                    }
                    new Thread(() => Serve(client, session)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client, TellezaSession session)
        {
            EndPoint remote = null;
            try
            {
                remote = client.Client.RemoteEndPoint;
                Log.Info(Name, $"client {remote} connected");
                while (true)
                {
                    var head = ReadFully(session.Stream, 4);
                    int header = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                    var body = ReadFully(session.Stream, header & 0x1FFFFFF);
                    int type = (header >> 26) & 0x0F;
                    if (type == 0)
                    {
                        Send(session, 0, new byte[0]);
                        continue;
                    }
                    if (type != 1)
                    {
                        continue;
                    }
                    // PBSubRequest differs from PBRequest only in the type of the unused sign (bytes/string), same wire type
                    var request = PBRequest.Parser.ParseFrom(((header >> 25) & 1) == 0 ? Inflate(body) : body);
                    PBResponse response;
                    if (!SidRegistry.IsValid(request.Sid))
                    {
                        response = Reply(request, ResponseMsgType.CommonResponseMsgType, null, SidInvalid, "sid无效,请重新登录");
                    }
                    else if (request.RequestMsgType == RequestMsgType.SocketInitRequestMsgType)
                    {
                        var init = request.Payload?.Unpack<SocketInitRequest>();
                        session.Sid = request.Sid;
                        session.Compress = init?.RequireCompress == "YES";
                        session.Inited = true;
                        response = Reply(request, ResponseMsgType.CommonResponseMsgType, null);
                    }
                    else if (!session.Inited)
                    {
                        response = Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10001, "请先初始化连接");
                    }
                    else
                    {
                        session.Sid = request.Sid;
                        try
                        {
                            response = Handle(session, request);
                        }
                        catch (Exception ex)
                        {
                            response = Reply(request, ResponseMsgType.CommonResponseMsgType, null, 10003, "请求参数错误:" + ex.Message);
                        }
                    }
                    if (response != null)
                    {
                        Send(session, 2, response.ToByteArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(Name, $"client {remote} disconnected: {ex.Message}");
            }
            session.Closed = true;
            lock (sessions)
            {
                sessions.Remove(session);
            }
            client.Close();
        }

        /// <summary>
        /// Answers one request of an initialised session (null: no answer).
        /// </summary>
        protected abstract PBResponse Handle(TellezaSession session, PBRequest request);

        protected static PBResponse Reply(PBRequest request, ResponseMsgType type, IMessage payload, int code = 0, string msg = "")
        {
            var response = new PBResponse { ResponseMsgType = type, RequestId = request.RequestId, RequestMsgType = request.RequestMsgType, ResponseCode = code, ResponseMsg = msg };
            if (payload != null)
            {
                response.Payload = Any.Pack(payload);
            }
            return response;
        }

        public void Notify(TellezaSession session, NotifyMsgType type, IMessage payload)
        {
            var notify = new PBNotify { NotifyMsgType = type, NotifyId = Interlocked.Increment(ref notifyId), NotifyTime = (ulong)MarketData.UnixMs(MarketData.Now), Payload = Any.Pack(payload) };
            Send(session, 3, notify.ToByteArray());
        }

        private void Send(TellezaSession session, int type, byte[] body)
        {
            bool compress = session.Compress && body.Length > 0;
            if (compress)
            {
                body = Deflate(body);
            }
            int header = (1 << 30) | (type << 26) | (compress ? 0 : 1 << 25) | body.Length;
            var frame = new byte[4 + body.Length];
            frame[0] = (byte)(header >> 24);
            frame[1] = (byte)(header >> 16);
            frame[2] = (byte)(header >> 8);
            frame[3] = (byte)header;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
            lock (session.SendLock)
            {
                if (session.Closed)
                {
                    return;
                }
                try
                {
                    session.Stream.Write(frame, 0, frame.Length);
                }
                catch (Exception)
                {
                    session.Closed = true;
                }
            }
        }

        private static byte[] ReadFully(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException("closed");
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>RFC 1950: 2-byte header, raw deflate, Adler-32 (not checked).</summary>
        private static byte[] Inflate(byte[] zlib)
        {
            using (var input = new MemoryStream(zlib, 2, zlib.Length - 2))
            using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                deflate.CopyTo(output);
                return output.ToArray();
            }
        }

        private static byte[] Deflate(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                uint a = 1, b = 0;
                foreach (byte x in data)
                {
                    a = (a + x) % 65521;
                    b = (b + a) % 65521;
                }
                uint adler = (b << 16) | a;
                output.WriteByte((byte)(adler >> 24));
                output.WriteByte((byte)(adler >> 16));
                output.WriteByte((byte)(adler >> 8));
                output.WriteByte((byte)adler);
                return output.ToArray();
            }
        }
    }
}
