namespace GALMEZA.Service.Market.StockMarket.ClientImpl
{
    using Google.Protobuf;
    using Newtonsoft.Json;
    using GALMEZA.Service.Market.StockMarket.Model;
    using System;
    using System.Linq;

    /// <summary>
    /// 宏声行情SOCKET协议
    /// </summary>
    public abstract class ProtoBufDefinition
    {
        /// <summary>
        /// 右移协议类型 30位
        /// </summary>
        const int L_PROTOCOL = 30;

        /// <summary>
        /// 右移消息类型 26位
        /// </summary>
        const int L_MSG_TYPE = 26;

        /// <summary>
        /// 右移压缩
        /// </summary>
        const int L_COMPRESS = 25;

        /// <summary>
        /// 协议头
        /// </summary>
        /// <remarks>
        /// 使用数值字节表示
        /// [ 0: 0~3]: 压缩 0| 1
        /// [ 1: 4~7]: 保留
        /// [ 2:3~10]: 消息长度
        /// [3:11~15]: 消息长度
        /// [ 4:16~18]:消息类型 0:心跳 1:请求 2:响应 3:通知
        /// [ 5:20~23]:消息类型 或响应类型
        /// [ 6:24~30]:保留
        /// [ 7:31   ]:协议类型 0:Json 1:Protobuf
        /// </remarks>       
        public struct MessageHeader
        {
            public TELLEZAProtoclType Protocol { get; set; }
            public TELLEZAMessageType MessageType { get; set; }

            public bool IsCompress { get; set; }

            public int Length { get; set; }

            /// <summary>
            /// 解析头部
            /// </summary>
            /// <param name="byteHeader"></param>
            /// <returns></returns>
            public static MessageHeader Parse(byte[] byteHeader)
            {
                // The header is always exactly 4 bytes, big-endian on the wire; it is reversed
                // before BitConverter, which assumes a little-endian host.
                if (byteHeader.Length != 4) throw new InvalidCastException("the byte length need 4");

                // Example: bytes 4A 00 00 10 give 0x4A000010, which is Protobuf, Response, not
                // compressed, length 16.
                var header = BitConverter.ToInt32(byteHeader.Reverse().ToArray(), 0);

                return new MessageHeader
                {
                    Protocol = (TELLEZAProtoclType)(header >> L_PROTOCOL),
                    MessageType = (TELLEZAMessageType)(header >> L_MSG_TYPE & 0x0f),
                    IsCompress = ((header >> L_COMPRESS) & 1) == 0,
                    Length = header & 0x1ffffff
                };
            }

            public byte[] Concat(byte[] message)
            {
                //协议类型 消息类型  压缩  长度
                var binary = 0 | (int)Protocol << L_PROTOCOL | (int)MessageType << L_MSG_TYPE | (IsCompress ? 0 : 1) << L_COMPRESS | Length;
                return BitConverter.GetBytes(binary).Reverse().Concat(message).ToArray();
            }

            public override string ToString()
            {
                return string.Format("Protocol:{0},MessageType:{1},IsCompress:{2},Length:{3}", Protocol, MessageType, IsCompress, Length);
            }
        }

        /// <summary>
        /// 协议类型 [31位]
        /// </summary>
        public enum TELLEZAProtoclType
        {
            /// <summary>
            /// JSON协议
            /// </summary>
            Json = 0,

            /// <summary>
            /// Protobuf标准协议
            /// </summary>
            Protobuf = 1
        }

        /// <summary>
        /// 消息类型 [27,28,29位]
        /// </summary>
        public enum TELLEZAMessageType
        {
            /// <summary>
            /// 心跳包
            /// </summary>
            Heartbeats = 0,

            /// <summary>
            /// 请求
            /// </summary>
            Requst = 1,

            /// <summary>
            /// 响应
            /// </summary>
            Response = 2,

            /// <summary>
            /// 通知
            /// </summary>
            Notify = 3
        }

        public class ResponseCallbacker
        {
            /// <summary>
            /// Elapsed time since the Unix epoch, taken in UTC when the callback is created.
            /// </summary>
            public TimeSpan CreateTimeSpen { get; } = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);

            public Action<PBResponse> Func { get; set; }

            public ResponseCallbacker(Action<PBResponse> callback)
            {
                Func = callback;
            }

            // 时间戳转为C#格式时间
            public TimeSpan Compare(DateTime dt) => dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0) - CreateTimeSpen;
        }
    }
}
