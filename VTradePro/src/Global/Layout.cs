/*
 * Saves and restores the arrangement of open windows for each login account. One copy is a JSON
 * file in the user's application data folder, and another is sent to the risk-management server.
 * SaveLayout records each visible BaseForm's bounds and settings, stamps the layout with a save
 * time, rewrites the local file and sends the same JSON to the server. Load waits briefly for the
 * server copy, reads the local file, picks one of the two by comparing their stamps, and writes
 * that choice back to both sides when they differ. CurrentLayout keeps the last layout text read
 * or written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VTradePro.FrmCommon;
using GALMEZA.Common;
using System.IO;
using GALMEZA.Common.Logs;
using GALMEZA.UI.Core;
using System.Windows.Forms;
using GALMEZA.UI.Core.Forms;
using GALMEZA.Service.RiskMgt;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALMEZA.Service.DataExport;

namespace VTradePro.Global
{
    /// <summary>
    /// A named list of window entries, serialized with Json.NET as the unit stored for each
    /// account. Besides real windows, Forms may hold one entry of Type "SetTime" whose Desc is the
    /// save stamp.
    /// </summary>
    public class Layout
    {

        #region 类型
        /// <summary>
        /// 布局窗口。
        /// </summary>
        public class LayoutForm
        {


            /// <summary>
            /// 类型。
            /// </summary>
            public string Type { get; set; }


            /// <summary>
            /// 分组Id.
            /// </summary>
            public char GroupId { get; set; }

            /// <summary>
            /// 描述。
            /// </summary>
            public string Desc { get; set; }


            /// <summary>
            /// 代码分类
            /// </summary>
            public int SymbolTypeCode { get; set; }


            /// <summary>
            /// 界面大小。
            /// </summary>
            public Rectangle Bounds { get; set; }

            /// <summary>
            /// 窗口特殊设置参数
            /// </summary>
            public string FrmSetParam1 { get; set; }

            /// <summary>
            /// 窗口特殊设置参数
            /// </summary>
            public string FrmSetParam2 { get; set; }

        }

        /// <summary>
        /// 布局本地对象。
        /// </summary>
        class LayOutLocal
        {
            /// <summary>
            /// 资金账号。
            /// </summary>
            public string Account { get; set; }

            /// <summary>
            /// 布局。
            /// </summary>
            public Layout Layout { get; set; }

            /// <summary>
            /// Returns the account, so a list of entries displays by account.
            /// </summary>
            public override string ToString()
            {
                return Account;
            }

        }
        #endregion



        /// <summary>
        /// 布局名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 窗口。
        /// </summary>
        public List<LayoutForm> Forms { get; set; }

        /// <summary>
        /// Load first sets this to the whole local file text, then replaces it with the server JSON
        /// when that exists. SaveLayout(Layout) sets it to the one layout's JSON, and DeleteLayout
        /// sets it to null.
        /// </summary>
        public static string CurrentLayout;


        /// <summary>
        /// 获取窗口位置。
        /// </summary>
        /// <param name="frm"></param>
        /// <returns></returns>
        private static Rectangle GetBounds(Form frm)
        {
            // A minimized form is restored first so that its real position can be read. As a side
            // effect, a hidden minimized form becomes visible.
            if (frm.WindowState == FormWindowState.Minimized)
            {
                //是否处于隐藏
                if (frm.Visible == false)
                {
                    //取消隐藏
                    frm.Visible = true;
                }
                //还原界面
                frm.WindowState = FormWindowState.Normal;
            }
            // Windows moves minimized windows to about -32000, so RestoreBounds gives the normal
            // position instead.
            var location = frm.Location.X <= -32000 ? frm.RestoreBounds.Location : frm.Location;
            // The rectangle pairs the outer window location with the client-area size, not the
            // full window size.
            var layoutForm = new Rectangle(location, frm.ClientSize);
            return layoutForm;
        }


        /// <summary>
        /// 添加布局保存时间
        /// </summary>
        public void AddTimeFiled()
        {
            // A layout gets only one stamp, so saving a loaded layout again keeps its original
            // time.
            if (this.GetSetTime() != null) return;
            // The stamp is UTC+8 in the fixed-width yyyyMMddHHmmss format, so an ordinal string
            // comparison in Load orders stamps by time. It is stored as a pseudo form entry after
            // the real ones.
            var form = new LayoutForm { Type = "SetTime", Desc = DateTime.Now.ToUniversalTime().AddHours(8).ToString("yyyyMMddHHmmss") };
            Forms.Add(form);
        }


        /// <summary>
        /// 获取布局保存时的时间
        /// </summary>
        string GetSetTime()
        {
            if (Forms == null || Forms.Count == 0) return null;
            // Searching from the end makes the last stamp win if there are several. Null entries
            // are skipped, and a layout with no forms returns null.
            for (var i = Forms.Count - 1; i >= 0; i--)
            {
                var f1 = Forms[i];
                if (f1 != null && f1.Type == "SetTime") return f1.Desc;
            }
            return null;
        }



        /// <summary>
        /// 删除布局
        /// </summary>
        public static void DeleteLayout()
        {
            //删除服务端布局。
            var jsonDetle = new JObject(
                                      new JProperty("Key", "SaveLayout"),
                                      new JProperty("Account", UserPrm.SysLoginAccount),
                                      new JProperty("Content", JsonConvert.SerializeObject("")));
            // Deleting on the server means saving under the same "SaveLayout" key with Content set
            // to the JSON of an empty string. SendResult ignores the reply.
            RiskMgtServer.Instance.SendMessage(SendResult, "SendLayoutMessage", jsonDetle.ToString());

            CurrentLayout = null;
            var isOld = false;
            // The local file holds every account's layout. Only the current account's entry is
            // removed, and the rest are written back.
            var layOutLocals = LoadLocalList(ref isOld, out _);
            if (layOutLocals != null)
            {
                var layOutLocal = layOutLocals.FindIndex(l => l.Account == UserPrm.SysLoginAccount);
                if (layOutLocal != -1 && layOutLocal >= 0 && layOutLocal < layOutLocals.Count)
                {
                    layOutLocals.RemoveAt(layOutLocal);
                }
            }
            var txt = Newtonsoft.Json.JsonConvert.SerializeObject(layOutLocals);
            System.IO.File.WriteAllText(FileName, txt);
        }


        /// <summary>
        /// 保存布局。
        /// </summary>
        public static string SaveLayout()
        {
            var layout = new Layout();
            try
            {
                // Every saved layout is named "primary".
                layout.Name = "primary";
                layout.Forms = new System.Collections.Generic.List<LayoutForm>();
                // Only visible BaseForm windows are recorded. Each entry stores Model.Type as Type
                // and Model.Code as Desc, along with the group, symbol type and two parameters
                // needed to rebuild the window.
                foreach (var frm in Application.OpenForms)
                {
                    var layoutScript = frm as BaseForm;
                    //只保存可见的窗口。
                    if (layoutScript != null && layoutScript.Visible == true)
                    {
                        LayoutForm layoutForm = new LayoutForm
                        {
                            Bounds = GetBounds(layoutScript),
                            Type = layoutScript.Model.Type.ToString(),
                            Desc = layoutScript.Model.Code,
                            GroupId = layoutScript.GroupId,
                            SymbolTypeCode = layoutScript.SymbolTypeCode,
                            FrmSetParam1 = layoutScript.FrmSetParam1,
                            FrmSetParam2 = layoutScript.FrmSetParam2
                        };
                        if (layoutForm != null)
                        {
                            layout.Forms.Add(layoutForm);

                        }

                    }

                }
                // The stamp is added after the forms, so it is the last entry.
                layout.AddTimeFiled();
            }
            catch (Exception ex)
            {
                // If an error occurs, the forms collected so far are still saved by the next line.
                Logger.Singleton.Error("保存布局,读取当前窗口位置信息。", ex);
            }
            return SaveLayout(layout);
        }

        /// <summary>
        /// Puts the layout into the local list under the current account, replacing that account's
        /// entry or appending one, then sends the same JSON to the server. Returns that JSON, or an
        /// empty string on failure.
        /// </summary>
        public static string SaveLayout(Layout layout)
        {
            try
            {
                var isOld = false;
                // Because the whole list is written back below, a file in the old separator format
                // is rewritten as a JSON array here.
                var layOutLocals = LoadLocalList(ref isOld, out _);
                if (layOutLocals == null)
                {
                    layOutLocals = new List<LayOutLocal>();
                }
                var layOutLocal = layOutLocals.FindIndex(l => l.Account == UserPrm.SysLoginAccount);
                if (layOutLocal != -1 && layOutLocal >= 0 && layOutLocal < layOutLocals.Count)
                {
                    layOutLocals[layOutLocal].Layout = layout;
                }
                else
                {
                    layOutLocals.Add(new LayOutLocal()
                    {
                        Account = UserPrm.SysLoginAccount,
                        Layout = layout
                    });
                }
                string txt = Newtonsoft.Json.JsonConvert.SerializeObject(layOutLocals);
                System.IO.File.WriteAllText(FileName, txt);

                //客户端保存服务端布局。
                string content = Newtonsoft.Json.JsonConvert.SerializeObject(layout);
                var jsonSave = new JObject(
                                             new JProperty("Key", "SaveLayout"),
                                             new JProperty("Account", UserPrm.SysLoginAccount),
                                             new JProperty("Content", content));
                RiskMgtServer.Instance.SendMessage(SendResult, "SendLayoutMessage", jsonSave.ToString());
                //记录当前布局。
                CurrentLayout = content;
                return content;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("布局信息保存异常！", ex);
                return "";
            }
        }

        private static void SendResult(object arg1, object arg2)
        { }

        /// <summary>
        /// Returns the chosen layout, or null when neither the local file nor the server has one
        /// for this account.
        /// </summary>
        public static Layout Load(int outTime = 1000)
        {
            //服务端历史布局(新)。
            Layout layout = null;
            Layout layoutRemote = null;
            var isOld = false;
            try
            {
                //等待时间：一般百毫秒以上
                System.Threading.AutoResetEvent autoWait = new System.Threading.AutoResetEvent(false);
                bool timedout = false;
                Task.Run(() =>
                {
                    var spinWait = new System.Threading.SpinWait();
                    while (true)
                    {
                        if (!System.Threading.Volatile.Read(ref CurrentInfo.Instance.IsLoadingLayouData))
                        {
                            autoWait.Set();
                            break;
                        }
                        if (System.Threading.Volatile.Read(ref timedout))
                        {
                            break;
                        }
                        spinWait.SpinOnce();
                    }
                });
                if (!autoWait.WaitOne(outTime))
                {
                    System.Threading.Volatile.Write(ref timedout, true);
                }

                //客户端历史布局文件(旧)。
                var layOutLocals = LoadLocalList(ref isOld, out CurrentLayout);
                layout = layOutLocals?.FirstOrDefault(l => l.Account == UserPrm.SysLoginAccount)?.Layout;

                if (!string.IsNullOrEmpty(CurrentInfo.Instance.LayOutData))
                {
                    CurrentLayout = CurrentInfo.Instance.LayOutData;
                    // If either text fails to parse, the catch logs both, and whatever was set
                    // before the failure is used.
                    layoutRemote = Newtonsoft.Json.JsonConvert.DeserializeObject<Layout>(CurrentInfo.Instance.LayOutData);
                }

            }
            catch
            {
                Logger.Singleton.Error($"布局本地Json转换错误:{layout}");
                Logger.Singleton.Error("布局服务端Json转换错误:" + CurrentInfo.Instance.LayOutData);
            }

            Layout userLayout = null;

            var timeLocal = layout?.GetSetTime();
            var timeRemote = layoutRemote?.GetSetTime();

            //比较本地和服务器谁更新。 
            if (timeLocal != null && timeRemote != null)
            {
                //本地布局<服务端布局，使用服务端布局
                userLayout = string.Compare(timeLocal, timeRemote, StringComparison.OrdinalIgnoreCase) > 0 ? layout : layoutRemote;
            }
            else
            {
                // When at most one side has a stamp, the server layout is preferred whenever it
                // exists.
                userLayout = layoutRemote ?? layout;
            }

            if (userLayout == null) return userLayout;

            // Neither side is stamped, so the layout is stamped now and has a time to compare on
            // the next load.
            if (timeLocal == null && timeRemote == null)
            {
                userLayout.AddTimeFiled();
            }

            //本地单机文件布局格式不一样，将优先服务器。
            if ((isOld || timeLocal == null || timeRemote == null || timeLocal != timeRemote))
            {
                //覆盖本地布局文件到服务端。
                SaveLayout(userLayout);
            }
            return userLayout;
        }

        /// <summary>
        /// Reads the local file and reports its raw text through content. isOld is true only for
        /// the old separator format, and the method returns null when the file does not exist.
        /// </summary>
        static List<LayOutLocal> LoadLocalList(ref bool isOld, out string content)
        {
            content = null;
            if (System.IO.File.Exists(FileName) == false)
            {
                isOld = false;
                return null;
            }
            var rLayOutScript = System.IO.File.ReadAllText(FileName);
            content = rLayOutScript;
            // In the old format, entries are split by 【△】, and each entry is the account and the
            // layout JSON split by 【□】.
            if (rLayOutScript.IndexOf("【△】", StringComparison.Ordinal) != -1)
            {
                var newLayOutLocals = new List<LayOutLocal>();
                var tmp0 = rLayOutScript.Split(new string[] { "【△】" }, StringSplitOptions.RemoveEmptyEntries);
                var tmp1 = new string[] { "【□】" };
                foreach (var s in tmp0)
                {
                    var tmp2 = s.Split(tmp1, StringSplitOptions.RemoveEmptyEntries);

                    // Entries without both an account and a layout part are skipped.
                    if (tmp2.Length >= 2 && !string.IsNullOrEmpty(tmp2[0]) && !string.IsNullOrEmpty(tmp2[1]))
                    {
                        var layOut = new LayOutLocal
                        {
                            Account = tmp2[0],
                            Layout = JsonConvert.DeserializeObject<Layout>(tmp2[1])
                        };
                        newLayOutLocals.Add(layOut);
                    }
                }
                isOld = true;
                return newLayOutLocals;
            }
            isOld = false;
            // The JSON format is an array of account and layout pairs.
            return JsonConvert.DeserializeObject<List<LayOutLocal>>(rLayOutScript);
        }

        #region 主界面框架位置
        /// <summary>
        /// 文件的保存路径
        /// </summary>
        public static string SavePath
        {
            get
            {
                // The folder is created on each access when it is missing, so writes to FileName
                // always have a directory.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\VTradePro\\";

                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        private static string FileName
        {
            get { return SavePath + "Layout.Setup"; }
        }

        #endregion
    }
}
