// Stands in for H13, the RiskMgt "system" server (020 RiskMgtServer over HPSocketCS.TcpPackClient): HP-Socket pack frames
// (flag 0xFF), each body the UTF-16LE text of base64(3DES-CBC(UTF-8 JSON)) with the key and IV of App.config. Requests
// {"Key":"Login","Content":{Account,UserName,UserPwd,UserRole,ClientVision}} (version and password check),
// SelectMyStock / InsertMyStock (watch list), GetLayout / SaveLayout (window layout), StaffPosition (positions report);
// replies {"Key","Result","Content"}. The watch lists clients save are kept in the temp folder (StandIns/watchlists.json),
// so that the next run starts with them, as the server's own store would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class RiskMgtServer
    {
        private static string watchListFile;

        /// <summary>the watch lists clients saved, by account</summary>
        private static Dictionary<string, string> savedWatchLists = new Dictionary<string, string>();

        public static void Start(int port)
        {
            watchListFile = Path.Combine(Path.GetTempPath(), "StandIns", "watchlists.json");
            if (File.Exists(watchListFile))
            {
                savedWatchLists = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(watchListFile));
                foreach (KeyValuePair<string, string> saved in savedWatchLists)
                {
                    Account account = Store.Find(saved.Key);
                    if (account != null)
                    {
                        account.watchList = saved.Value;
                    }
                }
            }
            TcpHost.Start("H13 RiskMgt", port, Framing.Pack, OnMessage);
        }

        private static void OnMessage(Session session, byte[] body)
        {
            JObject request = JObject.Parse(Crypt(Encoding.Unicode.GetString(body), false));
            string key = request.Str("Key");
            JObject reply;
            lock (Store.Sync)
            {
                reply = Answer(key, request);
            }
            if (reply != null)
            {
                session.SendBytes(Encoding.Unicode.GetBytes(Crypt(reply.ToString(Formatting.None), true)));
            }
        }

        private static JObject Answer(string key, JObject request)
        {
            if (key == "Login")
            {
                JObject content = request.Get("Content") as JObject ?? new JObject();
                Account login = Store.Find(content.Str("Account"));
                Version.TryParse(content.Str("ClientVision"), out Version version);
                if (version == null || version < Version.Parse((string)Store.Config["minClientVersion"]))
                {
                    return Result(key, false, "IncorrectVersion");
                }
                return login != null && content.Str("UserPwd") == login.password ? Result(key, true, "登录成功") : Result(key, false, "账号或密码错误");
            }
            Account account = Store.Find(request.Str("Account"));
            if (account == null)
            {
                return Result(key, false, "账号不存在");
            }
            switch (key)
            {
                case "SelectMyStock":
                    return Result(key, !string.IsNullOrEmpty(account.watchList), account.watchList ?? string.Empty);
                case "InsertMyStock":
                    account.watchList = request.Str("Content") ?? string.Empty;
                    savedWatchLists[account.account] = account.watchList;
                    Directory.CreateDirectory(Path.GetDirectoryName(watchListFile));
                    File.WriteAllText(watchListFile, JsonConvert.SerializeObject(savedWatchLists));
                    return Result(key, true, account.watchList);
                case "GetLayout":
                    return Result(key, !string.IsNullOrEmpty(account.Layout), account.Layout);
                case "SaveLayout":
                    // The client sends the layout JSON as a JSON string; an empty one deletes the saved layout.
                    string layout = request.Str("Content") ?? string.Empty;
                    account.Layout = layout.StartsWith("\"") ? JsonConvert.DeserializeObject<string>(layout) : layout;
                    return Result(key, true, string.Empty);
                case "StaffPosition":
                    return Result(key, true, $"{(request.Get("Content") as JArray)?.Count ?? 0}");
                default:
                    return Result(key, false, "未知请求");
            }
        }

        private static JObject Result(string key, bool result, string content)
        {
            return new JObject { ["Key"] = key, ["Result"] = result, ["Content"] = content };
        }

        /// <summary>
        /// 3DES-CBC with the key and IV (UTF-8 text) the client reads from App.config; ciphertext as base64.
        /// </summary>
        private static string Crypt(string text, bool encrypt)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                des.Key = Encoding.UTF8.GetBytes((string)Store.Config["riskMgtDesKey"]);
                des.IV = Encoding.UTF8.GetBytes((string)Store.Config["riskMgtDesIv"]);
                des.Mode = CipherMode.CBC;
                using (ICryptoTransform transform = encrypt ? des.CreateEncryptor() : des.CreateDecryptor())
                {
                    byte[] input = encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
                    byte[] output = transform.TransformFinalBlock(input, 0, input.Length);
                    return encrypt ? Convert.ToBase64String(output) : Encoding.UTF8.GetString(output);
                }
            }
        }
    }
}
