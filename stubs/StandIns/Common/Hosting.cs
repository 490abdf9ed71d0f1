// Shared plumbing of the stand-ins: TCP servers in the three framings the client speaks (4-byte little-endian
// length + UTF-8 JSON; newline-delimited JSON; HP-Socket "pack" with flag 0xFF), a small HTTP server, and log lines.
// Everything listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class Log
    {
        private static readonly object sync = new object();

        public static void Info(string server, string text)
        {
            lock (sync)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{server}] {text}");
            }
        }
    }

    public enum Framing
    {
        /// <summary>4-byte little-endian body length, then the body</summary>
        LengthPrefixed,
        /// <summary>one UTF-8 line per message</summary>
        Line,
        /// <summary>HP-Socket pack: little-endian header (0xFF &lt;&lt; 22) | length, then the body</summary>
        Pack
    }

    /// <summary>
    /// One client connection of a TCP stand-in; frames are written whole under a lock.
    /// </summary>
    public class Session
    {
        private readonly object sendLock = new object();
        private readonly Stream stream;

        public Session(TcpHost host, TcpClient client)
        {
            Host = host;
            Client = client;
            stream = client.GetStream();
        }

        public TcpHost Host { get; }

        public TcpClient Client { get; }

        /// <summary>account the session logged in as (null before login or after a kick-off)</summary>
        public string Account { get; set; }

        public string Token { get; set; }

        /// <summary>pushed out by a login of the same account elsewhere</summary>
        public bool Kicked { get; set; }

        public bool Closed { get; private set; }

        public Stream Stream => stream;

        public void SendBytes(byte[] body)
        {
            byte[] frame;
            switch (Host.Framing)
            {
                case Framing.Line:
                    frame = new byte[body.Length + 1];
                    body.CopyTo(frame, 0);
                    frame[body.Length] = (byte)'\n';
                    break;
                case Framing.Pack:
                    frame = new byte[body.Length + 4];
                    BitConverter.GetBytes((0xFFu << 22) | (uint)body.Length).CopyTo(frame, 0);
                    body.CopyTo(frame, 4);
                    break;
                default:
                    frame = new byte[body.Length + 4];
                    BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
                    body.CopyTo(frame, 4);
                    break;
            }
            lock (sendLock)
            {
                if (Closed)
                {
                    return;
                }
                try
                {
                    stream.Write(frame, 0, frame.Length);
                }
                catch (Exception)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Sends a string as it is, anything else as JSON.
        /// </summary>
        public void Send(object message)
        {
            string text = message as string ?? JsonConvert.SerializeObject(message, Formatting.None);
            SendBytes(Encoding.UTF8.GetBytes(text));
        }

        public void Close()
        {
            Closed = true;
            try
            {
                Client.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// A TCP listener that reads whole messages in its framing and hands their bodies to the server's handler.
    /// </summary>
    public class TcpHost
    {
        private readonly List<Session> sessions = new List<Session>();
        private readonly Action<Session, byte[]> onMessage;
        private readonly Action<Session> onClose;

        private TcpHost(string name, Framing framing, Action<Session, byte[]> onMessage, Action<Session> onClose)
        {
            Name = name;
            Framing = framing;
            this.onMessage = onMessage;
            this.onClose = onClose;
        }

        public string Name { get; }

        public Framing Framing { get; }

        public List<Session> Sessions
        {
            get
            {
                lock (sessions)
                {
                    return sessions.Where(s => !s.Closed).ToList();
                }
            }
        }

        public static TcpHost Start(string name, int port, Framing framing, Action<Session, byte[]> onMessage, Action<Session> onClose = null)
        {
            TcpHost host = new TcpHost(name, framing, onMessage, onClose);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log.Info(name, $"listening on 127.0.0.1:{port} ({framing})");
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    Session session = new Session(host, client);
                    lock (host.sessions)
                    {
                        host.sessions.Add(session);
                    }
                    new Thread(() => host.Read(session)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return host;
        }

        private void Read(Session session)
        {
            try
            {
                Log.Info(Name, $"client {session.Client.Client.RemoteEndPoint} connected");
                StreamReader reader = Framing == Framing.Line ? new StreamReader(session.Stream, new UTF8Encoding(false)) : null;
                while (true)
                {
                    byte[] body;
                    if (reader != null)
                    {
                        string line = reader.ReadLine();
                        body = line == null ? null : Encoding.UTF8.GetBytes(line);
                    }
                    else
                    {
                        body = ReadFrame(session.Stream);
                    }
                    if (body == null)
                    {
                        break;
                    }
                    try
                    {
                        onMessage(session, body);
                    }
                    catch (Exception ex)
                    {
                        Log.Info(Name, "request failed: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(Name, "read failed: " + ex.Message);
            }
            session.Close();
            lock (sessions)
            {
                sessions.Remove(session);
            }
            onClose?.Invoke(session);
            Log.Info(Name, "client disconnected");
        }

        private byte[] ReadFrame(Stream stream)
        {
            byte[] head = ReadFully(stream, 4);
            if (head == null)
            {
                return null;
            }
            int length;
            if (Framing == Framing.Pack)
            {
                uint header = BitConverter.ToUInt32(head, 0);
                if ((header >> 22) != 0xFF)
                {
                    throw new InvalidDataException("bad pack header " + header.ToString("X8"));
                }
                length = (int)(header & 0x3FFFFF);
            }
            else
            {
                length = BitConverter.ToInt32(head, 0);
                if (length < 0 || length > 4 * 1024 * 1024)
                {
                    throw new InvalidDataException("bad length " + length);
                }
            }
            return ReadFully(stream, length);
        }

        private static byte[] ReadFully(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    return null;
                }
                offset += read;
            }
            return buffer;
        }
    }

    public class HttpReply
    {
        public int Status { get; set; } = 200;

        public string ContentType { get; set; } = "application/json;charset=UTF-8";

        public byte[] Body { get; set; } = new byte[0];

        public static HttpReply Json(object value)
        {
            return Text(value as string ?? JsonConvert.SerializeObject(value, Formatting.None), "application/json;charset=UTF-8");
        }

        public static HttpReply Text(string text, string contentType = "text/plain;charset=UTF-8", int status = 200)
        {
            return new HttpReply { Body = Encoding.UTF8.GetBytes(text), ContentType = contentType, Status = status };
        }

        public static HttpReply NotFound()
        {
            return Text("not found", status: 404);
        }
    }

    /// <summary>
    /// A small HTTP server: each request is answered by the handler from its method, path, query, headers and body.
    /// </summary>
    public static class HttpHost
    {
        public static void Start(string name, int port, Func<HttpListenerRequest, byte[], HttpReply> handler)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Log.Info(name, $"listening on http://127.0.0.1:{port}/");
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(name, context, handler));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Answer(string name, HttpListenerContext context, Func<HttpListenerRequest, byte[], HttpReply> handler)
        {
            HttpReply reply;
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                Log.Info(name, $"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery}");
                reply = handler(context.Request, body) ?? HttpReply.NotFound();
            }
            catch (Exception ex)
            {
                Log.Info(name, "request failed: " + ex.Message);
                reply = HttpReply.Text(ex.Message, status: 500);
            }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                Log.Info(name, "reply failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Splits a form body the way the client writes it (a=1&amp;b=2, values not URL-encoded).
        /// </summary>
        public static Dictionary<string, string> Form(byte[] body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    form[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
            }
            return form;
        }
    }

    public static class JsonExtensions
    {
        /// <summary>
        /// Property by name, any casing (the client's request classes are camelCase, its API forwarder's PascalCase).
        /// </summary>
        public static JToken Get(this JObject json, string name)
        {
            return json?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        public static string Str(this JObject json, string name)
        {
            JToken token = json.Get(name);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }
    }
}
