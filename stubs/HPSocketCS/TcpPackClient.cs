// Stand-in for HPSocketCS.TcpPackClient (HP-Socket "pack" mode): each message travels as a 4-byte
// little-endian header, whose low 22 bits hold the body length and high 10 bits PackHeaderFlag,
// followed by the body. OnSend/OnReceive see bodies only.
using System;
using System.IO;

namespace HPSocketCS
{
    public class TcpPackClient : TcpClient
    {
        /// <summary>
        /// Header flag (0 to 0x3FF); a frame with another flag closes the connection.
        /// </summary>
        public ushort PackHeaderFlag { get; set; }

        /// <summary>
        /// Largest body (at most 0x3FFFFF); HP-Socket's default is 256 KB.
        /// </summary>
        public uint MaxPackSize { get; set; } = 0x40000;

        protected override byte[] ToMessage(byte[] bytes, int size)
        {
            if ((uint)size > MaxPackSize)
            {
                return null;
            }
            byte[] data = new byte[size + 4];
            BitConverter.GetBytes(((uint)PackHeaderFlag << 22) | (uint)size).CopyTo(data, 0);
            Array.Copy(bytes, 0, data, 4, size);
            return data;
        }

        protected override byte[] ReadMessage(Stream input)
        {
            byte[] head = ReadFully(input, 4);
            if (head == null)
            {
                return null;
            }
            uint header = BitConverter.ToUInt32(head, 0);
            uint length = header & 0x3FFFFF;
            if ((header >> 22) != PackHeaderFlag || length > MaxPackSize)
            {
                throw new InvalidDataException("bad pack header " + header.ToString("X8"));
            }
            return ReadFully(input, (int)length);
        }

        /// <summary>
        /// Reads exactly count bytes; null when the stream ends first.
        /// </summary>
        private static byte[] ReadFully(Stream input, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = input.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    return null;
                }
                offset += read;
            }
            return buffer;
        }
    }
}
