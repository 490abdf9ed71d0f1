/*
 * Computes an HMAC-SHA1 tag with a caller-supplied key of any length, either over raw bytes or
 * over the UTF-8 bytes of a string.
 */
using System.Security.Cryptography;
using System.Text;

namespace GALMEZA.Common
{
    /// <summary>
    /// HMAC验签 加密方法类
    /// </summary>
    public class HMACSHA1Util
    {
        /// <summary>
        /// 使用HMACSHA1加密算法加密
        /// </summary>
        /// <param name="source">字符串</param>
        /// <param name="key">密钥</param>
        /// <returns>加密后的字节数组</returns>
        public static byte[] Encrypt(byte[] source, byte[] key)
        {
            byte[] result;
            using (HMACSHA1 hmac = new HMACSHA1(key))
            {
                // The tag is always 20 bytes. The HMAC object is disposed as soon as the hash is
                // taken.
                result = hmac.ComputeHash(source);
            }
            return result;
        }

        /// <summary>
        /// 使用HMACSHA1加密算法加密
        /// </summary>
        /// <param name="source">字符串</param>
        /// <param name="key">key</param>
        /// <returns>加密后的字节数组</returns>
        public static byte[] Encrypt(string source, byte[] key)
        {
            // The string overload encodes as UTF-8 and delegates to the byte overload. A null
            // source throws.
            return Encrypt(Encoding.UTF8.GetBytes(source.ToCharArray()), key);
        }
    }
}
