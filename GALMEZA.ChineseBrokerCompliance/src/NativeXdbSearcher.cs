/*
 * Looks up IPv4 addresses in an ip2region xdb file held fully in memory and returns the matching
 * region record as UTF-8 text, or null when no record is found. The first two octets pick a slot
 * in a fixed vector index. A binary search over that slot's 14-byte segment records then finds the
 * range that contains the address.
 */
using System;
using System.IO;
using System.Text;

namespace GALMEZA.ChineseBrokerCompliance
{
    /// <summary>
    /// 纯原生版兼容 ip2region_v4.xdb
    /// </summary>
    public class NativeXdbSearcher : IDisposable
    {
        private byte[] _vectorIndex;
        private byte[] _content;

        public NativeXdbSearcher(string dbPath)
        {
            if (!File.Exists(dbPath))
                throw new FileNotFoundException("找不到 ip2region xdb 数据文件", dbPath);

            _content = File.ReadAllBytes(dbPath);
            // Holds 65,536 slots, one per pair of first two octets, at 8 bytes each, copied from
            // offset 256 of the file.
            _vectorIndex = new byte[512 * 1024]; // 官方索引固定 512KB
            Array.Copy(_content, 256, _vectorIndex, 0, _vectorIndex.Length);
        }

        public string Search(string ipStr)
        {
            string[] p = ipStr.Split('.');
            if (p.Length != 4) return null;
            uint ip = (uint.Parse(p[0]) << 24) | (uint.Parse(p[1]) << 16) | (uint.Parse(p[2]) << 8) | uint.Parse(p[3]);
            uint idx = (ip >> 24) & 0xFF;
            uint idx2 = (ip >> 16) & 0xFF;
            uint offset = (idx * 256 + idx2) * 8;
            uint l = BitConverter.ToUInt32(_vectorIndex, (int)offset);
            uint r = BitConverter.ToUInt32(_vectorIndex, (int)offset + 4);
            // Each segment record is 14 bytes: a 4-byte start IP, a 4-byte end IP, a 2-byte data
            // length and a 4-byte data offset. The upper bound is the last record's index.
            int low = 0, high = (int)((r - l) / 14);

            while (low <= high)
            {
                int mid = (low + high) >> 1;
                // A record is found when start <= ip <= end; otherwise the search halves towards
                // the side that ip falls on.
                int pos = (int)(l + mid * 14);
                uint start = BitConverter.ToUInt32(_content, pos);
                if (ip < start) { high = mid - 1; continue; }
                uint end = BitConverter.ToUInt32(_content, pos + 4);
                if (ip > end) { low = mid + 1; continue; }

                uint len = BitConverter.ToUInt16(_content, pos + 8);
                uint dataPtr = BitConverter.ToUInt32(_content, pos + 10);
                return Encoding.UTF8.GetString(_content, (int)dataPtr, (int)len);
            }
            return null;
        }

        /// <summary>
        /// After disposal both buffers are null, so any later Search throws.
        /// </summary>
        public void Dispose()
        {
            _vectorIndex = null;
            _content = null;
        }


    }
}
