/*
 * Wraps the platform's TripleDES provider. Encryption UTF-8 encodes the string and uses the
 * caller's key and cipher mode (ECB by default). Decryption returns raw bytes for the caller to
 * decode.
 */
using System.Security.Cryptography;
using System.Text;

namespace GALMEZA.Common
{
    /// <summary>
    /// 3DES 加密解密
    /// </summary>
   public class DesUtil
    {
        /// <summary>
        /// Encrypt3DES
        /// </summary>
        public static byte[] Encrypt3DES(string source, byte[] key, CipherMode mode=CipherMode.ECB)
        {           
            byte[] bytesSource = Encoding.UTF8.GetBytes(source);
            TripleDESCryptoServiceProvider desProvider = new TripleDESCryptoServiceProvider();//实例化一个加载对象
            // The key must be a valid TripleDES length (16 or 24 bytes), or this assignment
            // throws.
            desProvider.Key = key;
            desProvider.Mode = mode;
            ICryptoTransform transform = desProvider.CreateEncryptor();
            // With the provider's default PKCS7 padding, output is always a multiple of 8 bytes. A
            // 5-byte input gives 8 bytes, and an 8-byte input gives 16.
            return transform.TransformFinalBlock(bytesSource, 0, bytesSource.Length);
        }

        /// <summary>
        /// Decrypt3DES
        /// </summary>
        public static byte[] Decrypt3DES(byte[] source, byte[] key,CipherMode mode = CipherMode.ECB)
        {
            TripleDESCryptoServiceProvider desProvider = new TripleDESCryptoServiceProvider();//实例化一个加载对象
            desProvider.Key = key;
            desProvider.Mode = mode;
            ICryptoTransform transform = desProvider.CreateDecryptor();
            // Decrypting with a different key or mode fails with a padding exception or gives
            // wrong bytes.
            return transform.TransformFinalBlock(source, 0, source.Length);
        }

    }
}
