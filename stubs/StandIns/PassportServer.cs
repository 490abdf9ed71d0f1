// Stands in for H2, the market passport login (017 HsLogin): HTTP POST {Renvavan_Interface_URL}/passport/login with the
// raw form base={..}&buzz={"account","password":<RSA, base64, '+' sent as ' '>,"countryCode"}&format=json&sign=<base64
// HMAC-SHA1(agentKey, text before &sign)>. Checks agent, signature and password (decrypted with the private key of the
// RSA public key in App.config) and answers {"sid","member":{"lv2","stockAccount"},"ro"} or {"ro":{"respCode","respMsg"}}.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;

namespace StandIns
{
    public static class PassportServer
    {
        private static AsymmetricKeyParameter privateKey;

        public static void Start(int port)
        {
            using (StreamReader reader = new StreamReader(Path.Combine(Store.DataDir, (string)Store.Config["rsaPrivateKey"])))
            {
                object key = new PemReader(reader).ReadObject();
                privateKey = key as AsymmetricKeyParameter ?? ((AsymmetricCipherKeyPair)key).Private;
            }
            HttpHost.Start("H2 passport", port, Handle);
        }

        private static HttpReply Handle(HttpListenerRequest request, byte[] body)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/passport/login")
            {
                return null;
            }
            string text = Encoding.UTF8.GetString(body);
            int signAt = text.LastIndexOf("&sign=", StringComparison.Ordinal);
            int buzzAt = text.IndexOf("&buzz=", StringComparison.Ordinal);
            int formatAt = text.IndexOf("&format=", StringComparison.Ordinal);
            if (!text.StartsWith("base=") || signAt < 0 || buzzAt < 0 || formatAt < buzzAt)
            {
                return Fail("1001", "参数错误");
            }
            JObject baseJson = JObject.Parse(text.Substring(5, buzzAt - 5));
            JObject buzz = JObject.Parse(text.Substring(buzzAt + 6, formatAt - buzzAt - 6));
            string signed = text.Substring(0, signAt);
            string expected;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes((string)Store.Config["agentKey"])))
            {
                expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed)));
            }
            if ((string)baseJson["agentId"] != (string)Store.Config["agentId"] || text.Substring(signAt + 6) != expected)
            {
                return Fail("1002", "签名校验失败");
            }
            Account account = Store.Find((string)buzz["account"]);
            string password = Decrypt(((string)buzz["password"] ?? string.Empty).Replace(' ', '+'));
            if (account == null || password != account.password)
            {
                return Fail("1003", "账号或密码错误");
            }
            string sid = Store.Issue("sid", account.account);
            Market.SidRegistry.Register(sid, account.lv2 != 0);
            return HttpReply.Json(new
            {
                sid,
                member = new { account.lv2, account.stockAccount, memberId = account.account },
                ro = new { respCode = "0", respMsg = "成功", sid, respTime = Store.Now, result = true, ok = true }
            });
        }

        /// <summary>
        /// PKCS#1 v1.5 decryption, block by block as the client encrypts (117-byte pieces of the UTF-8 password).
        /// </summary>
        private static string Decrypt(string base64)
        {
            try
            {
                byte[] data = Convert.FromBase64String(base64);
                IAsymmetricBlockCipher cipher = new Pkcs1Encoding(new RsaEngine());
                cipher.Init(false, privateKey);
                int block = cipher.GetInputBlockSize();
                using (MemoryStream plain = new MemoryStream())
                {
                    for (int offset = 0; offset < data.Length; offset += block)
                    {
                        byte[] part = cipher.ProcessBlock(data, offset, Math.Min(block, data.Length - offset));
                        plain.Write(part, 0, part.Length);
                    }
                    return Encoding.UTF8.GetString(plain.ToArray());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static HttpReply Fail(string code, string message)
        {
            return HttpReply.Json(new { ro = new { respCode = code, respMsg = message, result = false, ok = false } });
        }
    }
}
