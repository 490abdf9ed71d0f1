/*
 * Uploads today's client log files to a user-info service and keeps per-account auto-sell settings
 * on local disk. The constructor picks the service URL, starts a one-shot timer, deletes old logs
 * and loads the auto-sell state. Each timer callback may call UploadLog and then re-arms the
 * timer. UploadLog asks the server which files it already holds, collects today's files, zips each
 * one and posts it. The auto-sell stock dictionary and flag are read from and written to text
 * files named after the logged-in account, so that account must be known when the constructor
 * runs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Extends;
using GALMEZA.Common.FileHelp;
using GALMEZA.Common.Http;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.VTrade;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GALMEZA.Service.UserInfo
{
    public class UserInforService : IUserInforService
    {
        /// <summary>
        /// Set only by SaveAutoSellStatus and InitAutoSellStatus; nothing shown writes false to
        /// disk.
        /// </summary>
        public bool isAutoSellOpened { get; set; }
        public Dictionary<string, string> autoSellStockOpenDic { get; set; }
        /// <summary>
        /// The file name and path fields are scratch state, overwritten by DeleteHistoryLog,
        /// HandleWaitUploadFileNames and ExcuteUpload on each use.
        /// </summary>
        private string fileFullName;
        private string fileName;
        private string fileFullNameZip;
        private string fileNameZip;
        private string filePath = Environment.ExpandEnvironmentVariables("%USERPROFILE%\\AppData\\Roaming\\VTradePro\\Logs");//打印日志路径
        private string filePathZip = Environment.ExpandEnvironmentVariables("%USERPROFILE%\\AppData\\Roaming\\VTradePro\\Logs\\zip");//打印日志路径
        private string autoSellStockPath = Environment.ExpandEnvironmentVariables("%USERPROFILE%\\AppData\\Roaming\\VTradePro\\AutoSellStock");//自动卖出设置股票路径
        private string autoSellPath = Environment.ExpandEnvironmentVariables("%USERPROFILE%\\AppData\\Roaming\\VTradePro\\AutoSell");//自动卖出路径

        private string url = ConfigHelper.GetConfig("UserInfo", "userInfo_URL");
        private string url_Sim = ConfigHelper.GetConfig("UserInfo", "userInfo_sim_URL");
        private string url_daliy = ConfigHelper.GetConfig("UserInfo", "userInfo_URL_daliy");
        private string url_Sim_daliy = ConfigHelper.GetConfig("UserInfo", "userInfo_sim_URL_daliy");
        private Timer timer;//发送日志定时器
        private VTradeLogin vTradeLogin = VTradeLogin.GetInstance();
        private UserInfoData userInfoData;
        /// <summary>
        /// Rebuilt on each UploadLog call while the lock is held, then read by
        /// HandleWaitUploadFileNames.
        /// </summary>
        private List<string> waitUploadFileNames;
        //已经上传日志的文件
        private List<string> haveUploadLogFiles = new List<string>();

        /// <summary>
        /// Serializes UploadLog between timer callbacks and outside callers, since both share the
        /// fields above.
        /// </summary>
        private object UploadLogObj = new object();

        public UserInforService()
        {
            // Created before InitAutoSellStockOpenDic so it stays empty rather than null when no
            // saved file exists.
            autoSellStockOpenDic = new Dictionary<string, string>();
            vTradeLogin.LoginTradeEvent += Trade_LoginTradeEvent;
            InitUserInfoUrl();
            // One-shot timer (period -1) that first fires after 600000 ms, or 10 minutes;
            // TimerFunc re-arms it each time.
            timer = new Timer(TimerFunc, this, 600000, -1);
            DeleteHistoryLog();
            InitAutoSellStockOpenDic();
            InitAutoSellStatus();
        }

        private void InitUserInfoUrl()
        {
            // Platform "0" selects the non-sim URL; isDaliy chooses between the two URL pairs read
            // from config.
            if (vTradeLogin.isDaliy)
            {
                url = vTradeLogin.Platform.Equals("0") ? url_daliy : url_Sim_daliy;
            }
            else
            {
                //根据登录账户，确定用户信息服务地址
                url = vTradeLogin.Platform.Equals("0") ? url : url_Sim;
            }
        }

        /// <summary>
        /// 删除历史日志文件
        /// </summary>
        private void DeleteHistoryLog()
        {
            // With i running from 1 to 19, the targets are the days 11 through 29 days before
            // today, named yyyy-MM-dd.txt and yyyy-MM-dd.zip.
            var nowData = DateTime.Now.AddDays(-10);
            for (int i = 1; i < 20; i++)
            {
                var day1 = nowData.AddDays(-i).ToString("yyyy-MM-dd");

                fileName = day1 + ".txt";
                fileNameZip = day1 + ".zip";

                fileFullName = filePath + "/" + fileName; //文件路径名称
                fileFullNameZip = filePathZip + "/" + fileNameZip; //zip文件路径名称
                if (!File.Exists(filePathZip))
                {
                    // CreateDirectory does nothing when the folder already exists, so repeated
                    // calls are harmless.
                    Directory.CreateDirectory(filePathZip);
                }

                if (File.Exists(fileFullName))
                {
                    File.Delete(fileFullName);
                }

                if (File.Exists(fileFullNameZip))
                {
                    File.Delete(fileFullNameZip);
                }
            }
        }

        /// <summary>
        /// 定时器方法
        /// </summary>
        /// <param name="state"></param>
        private void TimerFunc(object state)
        {
            var hour = DateTime.Now.Hour;
            var minute = DateTime.Now.Minute;
            // True from 12:00 to 12:51 and from 16:11 onward, including every hour after 16.
            if (hour == 12 && minute < 52 || (hour == 16 && minute > 10 || hour > 16))
            {
                UploadLog();
                // After an upload the next check is 1800000 ms (30 minutes) away; otherwise it is
                // 300000 ms (5 minutes).
                timer.Change(1800000, -1);
            }
            else
            {
                timer.Change(300000, -1);
            }
        }

        /// <summary>
        /// 获取已经上传成功的日志文件列表
        /// </summary>
        private void GetLogFile()
        {
            try
            {
                // Without a login token the server cannot be queried, so the existing list is left
                // unchanged.
                if (string.IsNullOrEmpty(vTradeLogin.token))
                {
                    return;
                }
                var url = this.url + "/client-log/attachments";
                var clientIp = ConfigHelper.clientIp;
                var date = DateTime.Now.ToString("yyyy-MM-dd");
                var param = $"clientIp={clientIp}&date={date}";

                var response = HttpHelper.HttpGet(url + "?" + param, vTradeLogin.token);
                //判断返回值是否成功
                if (string.IsNullOrEmpty(response)) return;
                var result = JObject.Parse(response);
                if (!bool.TryParse(result["success"].ToString(), out var isOperateSuccess) || !isOperateSuccess) return;
                var attachments = result["model"];
                // "model" is expected to be a JSON array of file names, compared later against
                // local names.
                haveUploadLogFiles = attachments.ToObject<List<string>>();
            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"获取日志文件列表异常:{e}");
            }
        }
        private void Trade_LoginTradeEvent(object sender, StringEventArgs e)
        {
        }
        /// <summary>
        /// 上传日志
        /// </summary>
        public void UploadLog()
        {
            lock (UploadLogObj)
            {
                try
                {
                    //首先获取已经上传成功的文件
                    GetLogFile();

                    // Checked after GetLogFile because the upload also needs the token; both
                    // return early when it is empty.
                    if (string.IsNullOrEmpty(vTradeLogin.token))
                    {
                        return;
                    }

                    //获取当前目录下的所有文件
                    string[] files = Directory.GetFiles(filePath);
                    waitUploadFileNames = new List<string>();
                    //判断文件名中是否包含当天日期
                    foreach (string files1 in files)
                    {
                        var fileName = Path.GetFileName(files1);
                        // Reads characters 3 to 12 as yyyy-MM-dd, which fits names like
                        // logyyyy-MM-dd.txt, where the prefix is three letters.
                        var date = fileName.Substring(3, 10);
                        var sysDate = DateTime.Now.ToString("yyyy-MM-dd");
                        if (date.Equals(sysDate))
                        {
                            //筛出当天日期的文件放到需要上传的list
                            waitUploadFileNames.Add(fileName);
                        }
                    }

                    HandleWaitUploadFileNames();
                }
                catch (Exception e)
                {
                    Logger.Singleton.Error($"上传日志异常:{e}");
                }
            }

        }

        /// <summary>
        /// Files the server lacks are zipped as name plus ".zip", for example logX.txt becomes
        /// logX.txt.zip. Today's main log, logyyyy-MM-dd.txt, is sent again even if already
        /// uploaded, as logyyyy-MM-dd.zip, because it keeps growing during the day. Any other file
        /// the server already has is skipped.
        /// </summary>
        private void HandleWaitUploadFileNames()
        {
            var sysDate = DateTime.Now.ToString("yyyy-MM-dd");
            //依次上传需要上传的文件
            foreach (var fileName in waitUploadFileNames)
            {
                this.fileName = fileName;
                if (!haveUploadLogFiles.Contains(this.fileName))
                {
                    fileNameZip = fileName + ".zip";
                    ExcuteUpload(this.fileName, fileNameZip);
                }
                else if (("log" + sysDate + ".txt").Equals(this.fileName))
                {
                    fileNameZip = "log" + sysDate + ".zip";
                    ExcuteUpload(this.fileName, fileNameZip);
                }
            }
        }

        private void ExcuteUpload(string fileName, string fileNameZip)
        {
            try
            {
                var url = this.url + "/client-log/upload";
                fileFullName = filePath + "\\" + fileName;
                fileFullNameZip = filePathZip + "\\" + fileNameZip;
                string fileFullNameNew = Environment.ExpandEnvironmentVariables(fileFullName);

                // Removes any zip left from an earlier run so the new archive starts from the
                // current log.
                if (File.Exists(fileFullNameZip))
                {
                    File.Delete(fileFullNameZip);
                }

                FileInfo fileInfo = new FileInfo(fileFullNameNew);
                // The limit is 30 × 1024 × 1024 = 31457280 bytes; larger logs are skipped
                // silently.
                if (fileInfo.Length > Convert.ToInt64("30") * 1024 * 1024)//文件大于30m不上传
                {
                    return;
                }
                ZLibUtil.ZipFile(fileFullName, fileFullNameZip, null);
                // The token goes in the "interface-access-token" header; the response is only
                // logged, and success is not checked.
                var response = HttpRequestClient.Upload(url, fileFullNameZip, fileNameZip, "interface-access-token", vTradeLogin.token);
                Logger.Singleton.Info(response);
            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"上传文件异常:{e}");
            }
        }

        public void SaveLayOut(string layOutData)
        {
        }

        public void SaveLayOptionalStock(string layOut)
        {
        }

        public void SaveSetting(string layOut)
        {
        }

        public UserInfoData GetUserInfo()
        {
            try
            {
                return userInfoData;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public void AddAutoSellStockToDic(string stockCode)
        {
            // Only a new code changes the dictionary, and only then is the whole dictionary
            // rewritten to the account's file, so a repeated code causes no write.
            if (!autoSellStockOpenDic.ContainsKey(stockCode))
            {
                autoSellStockOpenDic.Add(stockCode, stockCode);
                var fileName = vTradeLogin.Account + ".txt";
                TxtFileHelp.SaveFile(autoSellStockOpenDic, fileName, autoSellStockPath);
            }

        }
        public bool CheckHaveAutoSellStock(string stockCode)
        {
            return autoSellStockOpenDic.ContainsKey(stockCode);
        }

        public void InitAutoSellStockOpenDic()
        {
            try
            {
                var fileName = vTradeLogin.Account + ".txt";
                var autoSellStockDicStr = TxtFileHelp.GetFile(fileName, autoSellStockPath);
                if (!string.IsNullOrEmpty(autoSellStockDicStr))
                {
                    // Replaces the whole dictionary; an empty or missing file keeps the existing
                    // one.
                    autoSellStockOpenDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(autoSellStockDicStr);
                }
            }
            catch (Exception e)
            {

                Logger.Singleton.Info($"取出自动卖出股票异常:{e}");
            }
        }
        public void SaveAutoSellStatus()
        {
            // The flag can only be turned on here, and the value true is saved to the account's
            // file under the AutoSell folder.
            isAutoSellOpened = true;
            var fileName = vTradeLogin.Account + ".txt";
            TxtFileHelp.SaveFile(true, fileName, autoSellPath);
        }
        public void InitAutoSellStatus()
        {
            try
            {
                // Reset first so a missing, empty or unreadable file leaves auto-sell off.
                isAutoSellOpened = false;
                var fileName = vTradeLogin.Account + ".txt";
                var autoSellStockDicStr = TxtFileHelp.GetFile(fileName, autoSellPath);
                if (!string.IsNullOrEmpty(autoSellStockDicStr))
                {
                    isAutoSellOpened = JsonConvert.DeserializeObject<bool>(autoSellStockDicStr);
                }
            }
            catch (Exception e)
            {

                Logger.Singleton.Info($"取出自动卖出股票异常:{e}");
            }
        }
    }
}
