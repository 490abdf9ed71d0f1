/*
 * Produces the MD5 digest of a string's UTF-8 bytes in four encodings: raw bytes, lowercase hex
 * built byte by byte, Base64, and lowercase hex via BitConverter. Every method throws
 * ArgumentNullException for null or empty input, so no digest of "" can be produced here.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GALMEZA.Common
{
    /// <summary>
    ///Md5加密
    /// </summary>
    public class Md5Util
    {
        /// <summary>
        /// 生成md5信息摘要 字节数组格式
        /// </summary>
        /// <param name="source">散列内容</param>
        /// <returns>md5字节数组</returns>
        /// <exception cref="System.ArgumentNullException">Throws when source is null or empty string.</exception>
        public static byte[] GetMD5(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source", "生成MD5方法不能传入空字符串.");
            }
            // Always returns 16 bytes.
            return MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(source));
        }

        /// <summary>
        /// 生成md5信息摘要 16进制字符串小写。
        /// </summary>
        /// <param name="source">散列内容</param>
        /// <returns>md5字符串</returns>
        /// <exception cref="System.ArgumentNullException">Throws when source is null or empty string.</exception>
        public static string GetMD5str(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source", "生成MD5方法不能传入空字符串.");
            }
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(source));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte with a leading zero, so byte 10
                // becomes "0a". The result is always 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 生成md5信息摘要 64进制字符串
        /// </summary>
        /// <param name="source">散列内容</param>
        /// <returns>md5字符串</returns>
        /// <exception cref="System.ArgumentNullException">Throws when source is null or empty string.</exception>
        public static string GetMD5Str64(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source", "生成MD5方法不能传入空字符串.");
            }
            var encode = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(source));
            // 16 bytes encode to 24 Base64 characters, always ending in "==".
            return Convert.ToBase64String(encode);
        }

        /// <summary>
        /// 生成md5信息摘要 32位16进制字符串
        /// </summary>
        /// <param name="source">散列内容</param>
        /// <returns>md5字符串</returns>
        /// <exception cref="System.ArgumentNullException">Throws when source is null or empty string.</exception>
        public static string GetMD5Str32(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source", "生成MD5方法不能传入空字符串.");
            }
            var encode = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(source));
            // BitConverter yields uppercase pairs separated by dashes, such as "0A-1B". Removing
            // the dashes and lower-casing gives the same 32-character string as GetMD5str.
            return BitConverter.ToString(encode).Replace("-", "").ToLower();
        }
    }
}
