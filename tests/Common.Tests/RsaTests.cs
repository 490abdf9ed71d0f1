using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Common.Tests
{
    public class RsaTests
    {
        [Fact]
        public void PasswordEncryptedWithJavaPublicKeyDecryptsBlockByBlock()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
            string javaKey = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pair.Public).GetDerEncoded());
            // 超过一个 117 字节的分段
            string password = new string('p', 150);

            string cipher = Rsa.RSAEncrypt(password, Rsa.RSAPublicKeyJava2DotNet(javaKey));

            byte[] data = Convert.FromBase64String(cipher);
            Assert.Equal(256, data.Length);
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(false, pair.Private);
            var plain = new MemoryStream();
            for (int i = 0; i < data.Length; i += 128)
            {
                byte[] block = engine.ProcessBlock(data, i, 128);
                plain.Write(block, 0, block.Length);
            }
            Assert.Equal(password, Encoding.UTF8.GetString(plain.ToArray()));
        }
    }
}
