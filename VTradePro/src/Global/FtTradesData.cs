using GALMEZA.Common.Extends;
using GALMEZA.Common.Logs;
using GALMEZA.Service.DataExport;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace VTradePro.Global
{
    /// <summary>
    /// 期货止损止盈的计价方式
    /// </summary>
    public enum FtPriceType
    {
        [Description("价差")]
        Spread,
        [Description("百分比")]
        AmountPercent,
        [Description("金额")]
        Amount,
    }

    /// <summary>
    /// 单个期货合约的交易预设
    /// </summary>
    public class FtTradeInfo
    {
        public string Symbol { get; set; }
        public string Name { get; set; }
        public float CutLoss { get; set; }
        public float TarProfit { get; set; }
        public FtPriceType LossType { get; set; }
        public FtPriceType ProfitType { get; set; }
        public int OverBuy { get; set; }
        public int OverSell { get; set; }
        public int VolNum { get; set; }

        public string GetNameAndSymbol()
        {
            return FtTradesData.NameAndSymbol(Name, Symbol);
        }

        public override string ToString()
        {
            return GetNameAndSymbol();
        }
    }

    /// <summary>
    /// 期货交易预设，保存在 %AppData%\VTradePro\FtTrades.Setup
    /// </summary>
    public class FtTradesData
    {
        private static readonly string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro", "FtTrades.Setup");

        public static FtTradesData Current { get; private set; } = new FtTradesData();

        /// <summary>
        /// "名称(代码)" → (代码, 名称)
        /// </summary>
        public static Dictionary<string, KeyValuePair<string, string>> DicNameCode2Symbol { get; } = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 代码 → 名称
        /// </summary>
        public static Dictionary<string, string> DicSymbol2Name { get; } = new Dictionary<string, string>();

        public List<FtTradeInfo> Items { get; set; } = new List<FtTradeInfo>();

        internal static string NameAndSymbol(string name, string symbol)
        {
            return $"{name}({symbol})";
        }

        public static bool TryGetTradeInfo(string symbol, out FtTradeInfo info)
        {
            info = Current.Items.FirstOrDefault(m => string.Equals(m.Symbol, symbol, StringComparison.OrdinalIgnoreCase));
            return info != null;
        }

        public static string GetString(FtPriceType type)
        {
            return type.GetDescription();
        }

        public static FtPriceType GetLossPrifitType(string text)
        {
            return Enum.GetValues(typeof(FtPriceType)).Cast<FtPriceType>().FirstOrDefault(m => GetString(m) == text);
        }

        public static List<string> GetLossPrifitTypeStringList()
        {
            return Enum.GetValues(typeof(FtPriceType)).Cast<FtPriceType>().Select(GetString).ToList();
        }

        /// <summary>
        /// 读取预设，并从代码表取出期货合约（代码分类 11000 及以上）
        /// </summary>
        public static void Load()
        {
            try
            {
                if (File.Exists(filePath))
                {
                    Current = JsonConvert.DeserializeObject<FtTradesData>(File.ReadAllText(filePath)) ?? new FtTradesData();
                }
                var symbols = CurrentInfo.SymbolDataService?.SymbolInfos;
                if (symbols != null)
                {
                    foreach (var item in symbols.Where(s => s.SymbolType != null && s.SymbolType.Code >= 11000))
                    {
                        DicSymbol2Name[item.Symbol] = item.Name;
                        DicNameCode2Symbol[NameAndSymbol(item.Name, item.Symbol)] = new KeyValuePair<string, string>(item.Symbol, item.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("读取期货交易设置失败", ex);
            }
        }

        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, JsonConvert.SerializeObject(Current));
            }
            catch (Exception ex)
            {
                Logger.Singleton.Error("保存期货交易设置失败", ex);
            }
        }
    }
}
