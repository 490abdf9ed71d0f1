// Stand-in for HPSocketCS (HP-Socket's C# wrapper over its native library, not served here): the
// client members RiskMgtServer uses, over System.Net.Sockets, with HP-Socket's event order
// (OnPrepareConnect, OnConnect, OnSend/OnReceive, OnClose).
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace HPSocketCS
{
    public enum HandleResult
    {
        Ok = 0,
        Ignore = 1,
        Error = 2,
    }

    public enum SocketOperation
    {
        Unknown = 0,
        Accept = 1,
        Connect = 2,
        Send = 3,
        Receive = 4,
        Close = 5,
    }

    public class TcpClientEvent
    {
        public delegate HandleResult OnPrepareConnectEventHandler(TcpClient sender, IntPtr socket);
        public delegate HandleResult OnConnectEventHandler(TcpClient sender);
        public delegate HandleResult OnSendEventHandler(TcpClient sender, byte[] bytes);
        public delegate HandleResult OnReceiveEventHandler(TcpClient sender, byte[] bytes);
        public delegate HandleResult OnCloseEventHandler(TcpClient sender, SocketOperation enOperation, int errorCode);
    }

    /// <summary>
    /// TCP client: OnReceive gets each chunk as it is read.
    /// </summary>
    public class TcpClient
    {
        public event TcpClientEvent.OnPrepareConnectEventHandler OnPrepareConnect;
        public event TcpClientEvent.OnConnectEventHandler OnConnect;
        public event TcpClientEvent.OnSendEventHandler OnSend;
        public event TcpClientEvent.OnReceiveEventHandler OnReceive;
        public event TcpClientEvent.OnCloseEventHandler OnClose;

        private NetworkStream stream;
        private readonly object sendLock = new object();

        /// <summary>
        /// Connects to address:port; with async the connection is made on a background thread and
        /// a failure is reported through OnClose(SocketOperation.Connect).
        /// </summary>
        public bool Connect(string address, ushort port, bool async = true)
        {
            System.Net.Sockets.TcpClient socketClient = new System.Net.Sockets.TcpClient();
            if (OnPrepareConnect != null && OnPrepareConnect(this, socketClient.Client.Handle) == HandleResult.Error)
            {
                socketClient.Close();
                return false;
            }
            if (async)
            {
                new Thread(() => Run(socketClient, address, port)) { IsBackground = true }.Start();
                return true;
            }
            if (!Open(socketClient, address, port))
            {
                return false;
            }
            new Thread(() => Receive(socketClient)) { IsBackground = true }.Start();
            return true;
        }

        public bool Send(byte[] bytes, int size)
        {
            NetworkStream current = stream;
            byte[] data = ToMessage(bytes, size);
            if (current == null || data == null)
            {
                return false;
            }
            try
            {
                lock (sendLock)
                {
                    current.Write(data, 0, data.Length);
                }
            }
            catch (IOException)
            {
                return false;
            }
            OnSend?.Invoke(this, bytes);
            return true;
        }

        /// <summary>
        /// The bytes put on the wire for one Send; null when they cannot be sent.
        /// </summary>
        protected virtual byte[] ToMessage(byte[] bytes, int size)
        {
            byte[] data = new byte[size];
            Array.Copy(bytes, data, size);
            return data;
        }

        /// <summary>
        /// Reads the next message; null at the end of the stream.
        /// </summary>
        protected virtual byte[] ReadMessage(Stream input)
        {
            byte[] buffer = new byte[4096];
            int count = input.Read(buffer, 0, buffer.Length);
            if (count <= 0)
            {
                return null;
            }
            Array.Resize(ref buffer, count);
            return buffer;
        }

        private void Run(System.Net.Sockets.TcpClient socketClient, string address, ushort port)
        {
            if (Open(socketClient, address, port))
            {
                Receive(socketClient);
            }
        }

        private bool Open(System.Net.Sockets.TcpClient socketClient, string address, ushort port)
        {
            try
            {
                socketClient.Connect(address, port);
            }
            catch (SocketException ex)
            {
                socketClient.Close();
                OnClose?.Invoke(this, SocketOperation.Connect, ex.ErrorCode);
                return false;
            }
            stream = socketClient.GetStream();
            if (OnConnect != null && OnConnect(this) == HandleResult.Error)
            {
                Close(socketClient, SocketOperation.Connect, 0);
                return false;
            }
            return true;
        }

        private void Receive(System.Net.Sockets.TcpClient socketClient)
        {
            try
            {
                byte[] bytes;
                while ((bytes = ReadMessage(socketClient.GetStream())) != null)
                {
                    if (OnReceive != null && OnReceive(this, bytes) == HandleResult.Error)
                    {
                        Close(socketClient, SocketOperation.Receive, 0);
                        return;
                    }
                }
                Close(socketClient, SocketOperation.Close, 0);
            }
            catch (Exception ex)
            {
                Close(socketClient, SocketOperation.Receive, (ex.InnerException as SocketException)?.ErrorCode ?? 13);
            }
        }

        private void Close(System.Net.Sockets.TcpClient socketClient, SocketOperation operation, int errorCode)
        {
            stream = null;
            socketClient.Close();
            OnClose?.Invoke(this, operation, errorCode);
        }
    }
}
