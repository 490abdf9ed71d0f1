using GALMEZA.Common.Logs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static System.Environment;

namespace UI.Style.Common
{
    /// <summary>
    /// 全局设置（按账号保存在 %AppData%\VTradePro\WholeSet.Setup）
    /// </summary>
    public class CfgWholeSet
    {
        private static readonly string fileDirectory = Environment.GetFolderPath(SpecialFolder.ApplicationData) + "\\VTradePro";
        private static readonly string configPath = fileDirectory + "\\WholeSet.Setup";

        /// <summary>
        /// 每个账号一份设置
        /// </summary>
        private static Dictionary<string, CfgWholeSet> accSets = new Dictionary<string, CfgWholeSet>();
        private static string account = string.Empty;

        public static CfgWholeSet Current { get; private set; } = new CfgWholeSet();

        /// <summary>
        /// L2界面样式切换：0 现代模式，1 经典模式
        /// </summary>
        public static event Action<int> L2FrmStyleChanged;

        public static void RaiseL2FrmStyleChanged(int mode)
        {
            L2FrmStyleChanged?.Invoke(mode);
        }

        /// <summary>
        /// L2样式：0 现代模式，1 经典模式
        /// </summary>
        public int L2StyleMode { get; set; }

        public TradeSet Trade { get; set; } = new TradeSet();

        /// <summary>
        /// 交易设置
        /// </summary>
        public class TradeSet
        {
            /// <summary>
            /// TOS超买超卖显示
            /// </summary>
            public bool ShowTosOver { get; set; } = true;
            /// <summary>
            /// 成交消息提示
            /// </summary>
            public bool ShowTradeMsg { get; set; } = true;
            /// <summary>
            /// 改单确认提示
            /// </summary>
            public bool ShowChangeOrderMsg { get; set; } = true;
            /// <summary>
            /// L2显示盈亏
            /// </summary>
            public bool OpenProfitLoss { get; set; } = true;
            /// <summary>
            /// 下单数量单位
            /// </summary>
            public bool SetOrderVolUnit { get; set; }
            /// <summary>
            /// 自动隐藏下单面板
            /// </summary>
            public bool SetAutoHideOrderPanel { get; set; }
            /// <summary>
            /// 撤单确认窗口
            /// </summary>
            public bool ShowCancelOrderFrom { get; set; } = true;
        }

        /// <summary>
        /// 读取账号的设置；没有保存过的账号使用默认值
        /// </summary>
        public static void Load(string acc)
        {
            account = acc ?? string.Empty;
            try
            {
                if (File.Exists(configPath))
                {
                    var sets = JsonConvert.DeserializeObject<Dictionary<string, CfgWholeSet>>(File.ReadAllText(configPath, Encoding.UTF8));
                    if (sets != null)
                    {
                        accSets = sets;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("读取全局设置文件错误.信息：" + ex.Message);
            }
            Current = accSets.TryGetValue(account, out var set) && set != null ? set : new CfgWholeSet();
        }

        public static void Save()
        {
            try
            {
                if (!Directory.Exists(fileDirectory))
                {
                    Directory.CreateDirectory(fileDirectory);
                }
                accSets[account] = Current;
                File.WriteAllText(configPath, JsonConvert.SerializeObject(accSets), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("保存全局设置异常！", ex);
            }
        }
    }
}
