/*
 * Builds a signed login request for an account and posts it to a configured URL. LoginAsync packs
 * client metadata from TellezaAccountLoginOption into a "base" JSON string and the credentials
 * into a "buzz" JSON string. It joins them with a "format" field into an ampersand-separated form
 * string and signs that text with HMACSHA1Util using the option's key. The Base64 signature is
 * appended as "sign", the body is sent with HttpHelper.HttpPost, and the "member" object of the
 * JSON reply is read as a UserProfile.
 */
using Newtonsoft.Json.Linq;
using GALMEZA.Common.Extends;
using GALMEZA.Service.Market.StockMarket.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALMEZA.Common;
using GALMEZA.Common.Http;
using System.Linq;
using System;

namespace GALMEZA.Service.Market.StockMarket.Login
{
    public class AccountLoginService : IAccountLoginSerivce
    {
        /// <summary>
        /// Supplies the endpoint, agent metadata and signing key that every request built by
        /// LoginAsync reads.
        /// </summary>
        private readonly TellezaAccountLoginOption option;

        public AccountLoginService(TellezaAccountLoginOption option)
        {
            this.option = option;
        }
        public Task<string> LoginAsync(string account, string passwd)
        {
            JObject jObject1 = JObject.FromObject(
                new
                {
                    timestamp = DateTime.Now.GetTime(),
                    agentId = option.AgentId,
                    version = option.AppType,
                    clientType = option.ClientType
                });
            string strBase = jObject1.ToString();
            JObject jObject2 = JObject.FromObject(
                new
                {
                    account = account,
                    passwd = passwd,
                    telephone = "0086"
                });
            string strBuzz = jObject2.ToString();
            Dictionary<string, string> dictionary = new Dictionary<string, string>()
            {
                {
                    "base",
                    strBase
                },
                {
                    "buzz",
                    strBuzz
                },
                {
                    "format",
                    "json"
                }
            };
            // Values are joined raw, without URL encoding, e.g. base={...}&buzz={...}&format=json,
            // and this exact text is what gets signed.
            string str1 = string.Join("&", dictionary.Select(m => m.Key + "=" + m.Value));
            byte[] dataByteByAgent = HMACSHA1Util.Encrypt(str1, option.Signkey);
            string str2 = System.Convert.ToBase64String(dataByteByAgent);
            // The sign pair is appended only after signing, so the signature covers everything
            // else in the body.
            string str3 = str1 + "&" + "sign" + "=" + str2;
            try
            {
                string jsonResult = HttpHelper.HttpPost(option.Url, str3);
                // Any error from the post or the parse, including a reply without a member field,
                // is swallowed by the empty catch.
                UserProfile userProfile = JObject.Parse(jsonResult)["member"].ToObject<UserProfile>();
            }
            catch
            {

            }
            throw new System.NotImplementedException("暂未实现");
        }
    }

    /// <summary>
    /// Settings for AccountLoginService: AgentId, AppType and ClientType go into the base JSON as
    /// agentId, version and clientType, and Signkey is the raw HMAC-SHA1 key for the sign field.
    /// </summary>
    public class TellezaAccountLoginOption
    {
        public string Url { get; set; }

        public string AgentId { get; set; }

        public byte[] Signkey { get; set; }

        public string AppType { get; set; }

        public string ClientType { get; set; }
    }
}
