using System.Linq;
using System.Text;
using GALMEZA.Common;
using Xunit;

namespace Common.Tests
{
    public class ZLibUtilTests
    {
        [Fact]
        public void CompressedBytesAreZlibAndInflateBack()
        {
            byte[] raw = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("00700 腾讯控股 350.2;", 200)));
            byte[] packed = ZLibUtil.compressBytes(raw);
            Assert.True(packed.Length < raw.Length);
            Assert.Equal(0x78, packed[0]);
            Assert.Equal(raw, ZLibUtil.deCompressBytes(packed));
        }
    }
}
