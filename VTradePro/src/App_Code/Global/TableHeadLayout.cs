/*
 * Saves and restores each account's column-header layouts for the open forms in one JSON file
 * shared by every account. Load reads the file into the static list and picks the entry for the
 * logged-in account. Save rebuilds that account's entry from every open BaseForm and rewrites the
 * whole list. Both go through InitFileDirectory first, so the folder and file exist before they
 * are opened.
 */
using Newtonsoft.Json;
using GALMEZA.Common.Logs;
using GALMEZA.UI.Core.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using static System.Environment;

namespace VTradePro.App_Code.Global
{
    public class TableHeadLayout
    {
        private static readonly string fileDirectory = Environment.GetFolderPath(SpecialFolder.ApplicationData) + "\\VTradePro";
        private static readonly string configPath = fileDirectory + "\\TableCol.pg";
        /// <summary>
        /// Entries for all accounts, kept so that one account's save does not drop the others.
        /// </summary>
        public static List<TablesHead> AccTablesHead = new List<TablesHead>();
        /// <summary>
        /// Layout of the current account after Load. It keeps its previous value when the file has
        /// no entry for that account.
        /// </summary>
        public static TablesHead TablesHead = new TablesHead();
        StringBuilder str = new StringBuilder();
        public TableHeadLayout() { }
        public static void Load()
        {
            InitFileDirectory();
            byte[] bytes;
            // Reading happens before the try, so I/O errors here reach the caller instead of being
            // logged.
            using (var fs = new FileStream(configPath, FileMode.Open, FileAccess.Read))
            {
                bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
            }
            try
            {
                var tableHeadLayout = JsonConvert.DeserializeObject<List<TablesHead>>(Encoding.UTF8.GetString(bytes));
                // A newly created empty file deserializes to null, which leaves both static fields
                // as they were.
                if (tableHeadLayout != null)
                {
                    AccTablesHead = tableHeadLayout;
                    TablesHead = tableHeadLayout.Find(acc => acc.Account == UserPrm.SysLoginAccount) ?? TablesHead;
                }
            }
            catch (JsonException e)
            {
                Logger.Singleton.Error("json序列化错误.信息：" + e.Message);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("读取保存列头文件错误.信息：" + ex.Message);
            }
        }

        public static void Save()
        {
            try
            {
                InitFileDirectory();
                var tables = new TablesHead
                {
                    Account = UserPrm.SysLoginAccount
                };
                // Each open BaseForm contributes one model, in the order of Application.OpenForms.
                foreach (var item in Application.OpenForms)
                {
                    if (typeof(BaseForm).IsAssignableFrom(item.GetType()))
                    {
                        var form = item as BaseForm;
                        tables.Models.Add(form.SaveTableHead());
                    }
                }

                // 添加或者更新
                var findIndex = AccTablesHead.FindIndex(item => item.Account == tables.Account);
                // Replaces the account's earlier entry if one exists, otherwise appends it. For
                // example, with entries for accounts A and B and login B, index 1 is overwritten
                // and A is kept.
                if (findIndex < 0)
                {
                    AccTablesHead.Add(tables);
                }
                else
                {
                    AccTablesHead[findIndex] = tables;
                }
                var str = JsonConvert.SerializeObject(AccTablesHead);
                // Truncate needs an existing file, which InitFileDirectory made sure of above.
                using (var fs = new FileStream(configPath, FileMode.Truncate, FileAccess.Write))
                using (var sw = new StreamWriter(fs))
                {
                    sw.Write(str);
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("保存列的设置异常！", ex);
            }
        }

        private static void InitFileDirectory()
        {
            if (!Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }
            if (!File.Exists(configPath))
            {
                // An empty file is created and closed at once, so the streams opened later can
                // open it.
                File.Create(configPath).Dispose();
            }
        }
    }
}
