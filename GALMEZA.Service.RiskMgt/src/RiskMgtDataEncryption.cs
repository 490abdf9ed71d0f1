using System;
using System.Security.Cryptography;
using System.Text;

namespace GALMEZA.Service.RiskMgt
{
    /// <summary>
    /// 风控系统消息 3DES 加解密（密钥为24或16字节、向量为8字节的UTF-8字符串，取自配置文件；密文为Base64）
    /// </summary>
    public class RiskMgtDataEncryption
    {
        /// <summary>
        /// 3DES 加密
        /// </summary>
        public static string Encrypt3Des(string text, string key, CipherMode mode, string iv)
        {
            using (TripleDESCryptoServiceProvider desProvider = CreateProvider(key, mode, iv))
            using (ICryptoTransform transform = desProvider.CreateEncryptor())
            {
                byte[] bytesSource = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(transform.TransformFinalBlock(bytesSource, 0, bytesSource.Length));
            }
        }

        /// <summary>
        /// 3DES 解密
        /// </summary>
        public static string Decrypt3Des(string text, string key, CipherMode mode, string iv)
        {
            using (TripleDESCryptoServiceProvider desProvider = CreateProvider(key, mode, iv))
            using (ICryptoTransform transform = desProvider.CreateDecryptor())
            {
                byte[] bytesSource = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(bytesSource, 0, bytesSource.Length));
            }
        }

        private static TripleDESCryptoServiceProvider CreateProvider(string key, CipherMode mode, string iv)
        {
            TripleDESCryptoServiceProvider desProvider = new TripleDESCryptoServiceProvider();
            desProvider.Key = Encoding.UTF8.GetBytes(key);
            desProvider.IV = Encoding.UTF8.GetBytes(iv);
            desProvider.Mode = mode;
            return desProvider;
        }
    }
}
