/*
 * Persists the conditions of the stock and futures services to one JSON file in the
 * application-data folder, and can reload or wipe them. The file holds a list of entries keyed by
 * user ID and trade environment, both taken from the IConditionInfo given to SetConditionInfo, so
 * that call must come before any load or save. SaveCondition rewrites the current account's entry
 * from both services. LoadCondition hands a saved entry back to both services only when it was
 * saved within the current session, where sessions are bounded at 17:00. A timer started by the
 * constructor calls ClearCondition, which empties both services and deletes the file.
 */
using Newtonsoft.Json;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Trade.Abstract.Enum;
using GALMEZA.Service.Trade.Abstract.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;
using System.IO;

namespace GALMEZA.Service.Trade.Abstract
{
    public class ConditionOperate : IConditionOperate
    {
        //条件单保存路径
        private static readonly string fileDirectory = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\VTradePro";
        /// <summary>
        /// One file is shared by every user and environment, and the entries inside it are told
        /// apart by UserID and Enviroment.
        /// </summary>
        private static readonly string configPath = $@"{fileDirectory}\Conditions.pg";

        /// <summary>
        /// Resolves a condition service by key. This class only asks for "Stock" and "Futures".
        /// </summary>
        private Func<string, IConditionService> conditionServices;

        /// <summary>
        /// Taken only by SaveCondition. Because it is static, saves from all instances are
        /// serialized.
        /// </summary>
        private static object LockWriteFile = new object();
        private System.Threading.Timer TimerClear; //每天17点清理条件单

        /// <summary>
        /// Set once the first callback has rescheduled the timer, so later callbacks skip Change.
        /// </summary>
        private bool TimerChanged;//是否改变计时器时间

        private IConditionInfo conditionInfo;
        /// <summary>
        /// 保存条件单存储对象
        /// </summary>
        public class SaveConditionsModel
        {
            /// <summary>
            /// 账户ID
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// 交易环境
            /// </summary>
            public string Enviroment { get; set; }
            /// <summary>
            /// 条件单时间
            /// </summary>
            public DateTime DateTime { get; set; }
            /// <summary>
            /// 条件单集合
            /// </summary>
            public IEnumerable<Condition> ListCondition;
        }

        /// <summary>
        /// 条件单操作类构造方法
        /// </summary>
        public ConditionOperate(Func<string, IConditionService> conditions)
        {
            this.conditionServices = conditions;
            // The clear timer is scheduled as soon as the instance is constructed.
            TimerClearConditions();
        }

        /// <summary>
        /// 设置条件单账户信息
        /// </summary>
        /// <param name="info"></param>
        public void SetConditionInfo(IConditionInfo info)
        {
            this.conditionInfo = info;
        }
        /// <summary>
        /// 清除条件单
        /// </summary>
        public void ClearCondition()
        {
            try
            {
                // Both services are emptied and the file is deleted. A failure at any step, such
                // as an unknown service key, is logged and the remaining steps are skipped.
                conditionServices("Stock").Clear();
                conditionServices("Futures").Clear();
                if (!Directory.Exists(fileDirectory))
                {
                    Directory.CreateDirectory(fileDirectory);
                }
                if (File.Exists(configPath))
                {
                    File.Delete(configPath);
                }
            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"清理条件单失败：{e.Message}");
            }
        }

        /// <summary>
        /// 加载条件单
        /// </summary>
        public void LoadCondition()
        {
            try
            {
                if (!Directory.Exists(fileDirectory))
                {
                    Directory.CreateDirectory(fileDirectory);
                }
                // No file means nothing has been saved yet, so loading stops without adding
                // anything.
                if (!File.Exists(configPath))
                {
                    return;
                }

                byte[] byData;
                using (FileStream fs = new FileStream(configPath, FileMode.Open, FileAccess.Read))
                {
                    byData = new byte[fs.Length];
                    fs.Read(byData, 0, byData.Length);
                    fs.Close();
                }

                try
                {
                    //读取保存的条件
                    var savedConditionList = JsonConvert.DeserializeObject<List<SaveConditionsModel>>(Encoding.UTF8.GetString(byData));
                    //存在条件单
                    if (savedConditionList != null)
                    {
                        // Only the first entry for this user and environment counts. Without one,
                        // nothing loads.
                        var savedModel = savedConditionList.FirstOrDefault(m => m.UserID == conditionInfo.UserID && m.Enviroment == conditionInfo.TradeEnvironment);
                        if (savedModel == null) return;
                        // cleartime is today at 17:00. nowDateTime is the current time cut to the
                        // minute.
                        var cleartime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd 17:00:00"));
                        var nowDateTime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:00"));
                        // The session before today's began at 17:00 on the previous weekday (Friday on a Monday).
                        var lastSessionDate = cleartime.Date.AddDays(cleartime.DayOfWeek == DayOfWeek.Monday ? -3 : -1);
                        //条件单保存时间在当前交易时段内（以17点为界）则加载条件单
                        if ((savedModel.DateTime.Date < cleartime.Date && savedModel.DateTime.Date >= lastSessionDate && savedModel.DateTime.TimeOfDay > cleartime.TimeOfDay && nowDateTime.TimeOfDay < cleartime.TimeOfDay) ||
                            (savedModel.DateTime.Date == cleartime.Date && ((nowDateTime.TimeOfDay < cleartime.TimeOfDay && savedModel.DateTime.TimeOfDay < cleartime.TimeOfDay) || (nowDateTime.TimeOfDay >= cleartime.TimeOfDay && savedModel.DateTime.TimeOfDay > cleartime.TimeOfDay)))
                            )
                        {
                            // Example with the time now Tuesday 10:00: an entry saved Monday 18:30
                            // loads through the first branch, one saved Tuesday 09:00 loads
                            // through the second, and one saved Monday 16:00 does not load. On
                            // Monday at 09:00 an entry from Friday 20:00 loads, because
                            // lastSessionDate is Friday. At 18:00 only entries saved today after
                            // 17:00 load.
                            conditionServices("Stock").AddConditions(savedModel.ListCondition);
                            // Every saved condition is passed to both services, and each service's
                            // AddConditions keeps only those of its own MarketType.
                            conditionServices("Futures").AddConditions(savedModel.ListCondition);
                        }
                    }
                }
                catch (JsonException e)
                {
                    Logger.Singleton.Error($"止盈止损json序列化错误.信息：{e.Message}");
                }
                catch (Exception e)
                {
                    // Other failures while parsing or adding are logged rather than thrown,
                    // including a conditionInfo that was never set.
                    Logger.Singleton.Error($"读取保存列头文件错误.信息：{e.Message}");
                }
            }
            catch (FileNotFoundException e)
            {
                // Only FileNotFoundException is caught at this level. Other I/O errors from the
                // directory or read steps reach the caller.
                Logger.Singleton.Error($"读取条件单文件失败：{e.Message}");
            }
        }
        /// <summary>
        /// 保存条件单
        /// </summary>
        public void SaveCondition()
        {
            try
            {
                // The lock spans read, merge and write, so two saves cannot interleave their
                // updates of the shared file. The Union compares Condition objects by reference
                // and is enumerated only when serialized below.
                lock (LockWriteFile)
                {
                    //当前条件单
                    var nowConditionList = conditionServices("Stock").AllCondition.Union(conditionServices("Futures").AllCondition);

                    //文件中条件单
                    var savedConditionList = GetFileConditionsList();

                    // A null list also stands for a file that could not be parsed. In that case a
                    // new single-entry list is written in its place.
                    if (savedConditionList != null)
                    {
                        var savedModel = savedConditionList.FirstOrDefault(m => m.UserID == conditionInfo.UserID && m.Enviroment == conditionInfo.TradeEnvironment);
                        // The existing entry is overwritten in place with the current time and
                        // conditions, and entries for other accounts are left as they were.
                        if (savedModel != null)
                        {
                            savedModel.DateTime = DateTime.Now;
                            savedModel.ListCondition = nowConditionList;
                        }
                        else
                        {
                            savedConditionList.Add(new SaveConditionsModel()
                            {
                                DateTime = DateTime.Now,
                                ListCondition = nowConditionList,
                                Enviroment = conditionInfo.TradeEnvironment,
                                UserID = conditionInfo.UserID
                            });
                        }
                    }
                    else
                    {
                        savedConditionList = new List<SaveConditionsModel>
                        {
                            new SaveConditionsModel()
                            {
                                DateTime = DateTime.Now,
                                UserID = conditionInfo.UserID,
                                Enviroment = conditionInfo.TradeEnvironment,
                                ListCondition = nowConditionList
                            }
                        };
                    }
                    // A JsonException thrown here is outside the inner try, so the outer catch
                    // handles it.
                    var data = JsonConvert.SerializeObject(savedConditionList);
                    try
                    {
                        //创建文件，写模式打开

                        if (!Directory.Exists(fileDirectory))
                        {
                            Directory.CreateDirectory(fileDirectory);
                        }
                        // Opening with FileMode.Truncate throws when the file is missing, so an
                        // empty file is created and its handle closed first.
                        if (!File.Exists(configPath))
                        {
                            File.Create(configPath).Dispose();
                        }
                        using (FileStream fs = new FileStream(configPath, FileMode.Truncate, FileAccess.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(fs))
                            {
                                sw.Write(data);
                                sw.Flush();
                                sw.Close();
                            }

                            fs.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Singleton.Error($"保存条件单失败：{e.Message}");
                    }
                }
            }
            catch (JsonException e)
            {
                Logger.Singleton.Error($"保存条件单Json转换失败：{e.Message}");
            }
            catch (Exception e)
            {
                Logger.Singleton.Error($"保存条件单失败：{e.Message}");
            }
            
        }
        /// <summary>
        /// 每天17点清理条件单
        /// </summary>
        public void TimerClearConditions()
        {
            
             // Example: at 15:30 the first clear is due at 17:00 today, 5,400,000 ms away. At
             // 18:00 it moves to 17:00 tomorrow, 82,800,000 ms away.
             var cleartime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd 17:00:00"));
             if (DateTime.Now.Hour >= cleartime.Hour)
             {
                 cleartime = cleartime.AddDays(1);
             }
             var ts = Math.Abs((cleartime - DateTime.Now).TotalMilliseconds);
             // A period of -1 makes the timer fire once, and the callback then reschedules it.
             TimerClear = new System.Threading.Timer(_ => {
                 ClearCondition();
                 if (!TimerChanged)
                 {
                     // Change returns true on success, so this rescheduling happens only once.
                     // After the first clear, the next one runs 10 seconds later and then every
                     // 86,390,000 ms.
                     TimerChanged = TimerClear.Change(10000, 24 * 3600 * 1000 - 10000);//修改时间为10秒后执行,之后每天执行一次
                 }
             }, null, (long)ts, -1);
            
        }

        /// <summary>
        /// 获取保存的条件单集合
        /// </summary>
        /// <returns></returns>
        private List<SaveConditionsModel> GetFileConditionsList()
        {
            // Creates the folder and an empty file when they are missing, so the read below always
            // opens an existing file.
            if (!Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }
            //如果文件不存在
            if (!File.Exists(configPath))
            {
                File.Create(configPath).Dispose();
            }
            byte[] byData;
            //打开文件
            using (FileStream fs = new FileStream(configPath, FileMode.Open, FileAccess.Read))
            {
                //读取出所有内容
                byData = new byte[fs.Length];
                fs.Read(byData, 0, byData.Length);
                fs.Close();
            }

            try
            {
                //读取保存的条件
                var savedConditionList = JsonConvert.DeserializeObject<List<SaveConditionsModel>>(Encoding.UTF8.GetString(byData));
                return savedConditionList;
            }
            catch (Exception)
            {
                // Any parse failure returns null, which SaveCondition handles the same as having
                // no saved list.
                return null;
            }
        }
    }
}
