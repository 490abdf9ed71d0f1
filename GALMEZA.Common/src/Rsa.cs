/*
 * Uses BouncyCastle to turn a Base64, DER-encoded RSA public key into the XML key format that
 * RSACryptoServiceProvider accepts. RSAEncrypt takes that XML and encrypts text in key-sized
 * chunks with PKCS#1 v1.5 padding, joins the ciphertext blocks and returns them as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Encodings;

public class Rsa
{
    public static string RSAPublicKeyJava2DotNet(string publicKey)
    {
        // A key that is not RSA fails this cast. ToByteArrayUnsigned drops the sign byte, giving
        // the exact modulus and exponent bytes the XML format expects.
        RsaKeyParameters publicKeyParam = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
        return string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
                    Convert.ToBase64String(publicKeyParam.Modulus.ToByteArrayUnsigned()),
                    Convert.ToBase64String(publicKeyParam.Exponent.ToByteArrayUnsigned()));
    }
    /// <summary>
    /// PKCS#1 v1.5 padding takes 11 bytes per block. A 2048-bit key allows 245 plaintext bytes per
    /// block, and each block gives 256 ciphertext bytes, so 300 bytes of text give 512 bytes. Any
    /// failure prints a message and returns null. Empty text gives "".
    /// </summary>
    public static string RSAEncrypt(string text, string EnRsaPublicKeyXml)//带publickeyXml超32进制的
    {
        try
        {
            // text 要加密的文本
            // public_key 公钥
            byte[] bText = Encoding.Default.GetBytes(text);

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(EnRsaPublicKeyXml);

                int bufferSize = (rsa.KeySize / 8) - 11;
                byte[] buffer = new byte[bufferSize];
                using (MemoryStream inputStream = new MemoryStream(bText),
                     outputStream = new MemoryStream())
                {
                    while (true)
                    {
                        int readSize = inputStream.Read(buffer, 0, bufferSize);
                        if (readSize <= 0)
                        {
                            break;
                        }

                        byte[] temp = new byte[readSize];
                        Array.Copy(buffer, 0, temp, 0, readSize);
                        // false selects PKCS#1 v1.5 padding rather than OAEP.
                        byte[] encrypt = rsa.Encrypt(temp, false);
                        outputStream.Write(encrypt, 0, encrypt.Length);

                    }
                    byte[] cipherBytes = outputStream.ToArray();
                    rsa.Clear();
                    return Convert.ToBase64String(cipherBytes);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("RSA加密异常" + ex.Message);
            return null;
        }

    }
}
