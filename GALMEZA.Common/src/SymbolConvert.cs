/*
 * Normalises instrument codes into two text forms: letters, a space and then digits, or a
 * zero-padded code ending in .HK.
 */
using System;
using System.Text.RegularExpressions;

namespace GALMEZA.Common
{
    public class SymbolConvert
    {
        /// <summary>
        /// 代码转换为标准格式 类型头+空格+4位数字（如 MHI2604 HM380）
        /// </summary>
        public static string ConvertToTradeSymbol(string symbol)
        {
            // Only the first letters-then-digits run is kept; for example "MHI2604" gives "MHI
            // 2604". "MHI  2604" has no adjacent run, so the fallback collapses its spaces and
            // gives "MHI 2604".
            Match match = Regex.Match(symbol, @"([A-Za-z]+)(\d+)");
            if (match.Success)
            {
                return match.Groups[1].Value + " " + match.Groups[2].Value;
            }
            return Regex.Replace(symbol, @"\s+", " ");
        }

        /// <summary>
        /// 代码转换为5位数字(1到5位)+.HK 的格式，如 00280.HK
        /// </summary>
        public static string ConvertToHKSymbol(string symbol)
        {
            string w = symbol;
            if (symbol.EndsWith(".HK"))
            {
                w = symbol.Substring(0, symbol.Length - 3);
            }
            // Codes of five or more characters get a count of zero or less and stay unpadded; for
            // example "280.HK" gives "00280.HK".
            int padCount = 5 - w.Length;
            for (int i = 0; i < padCount; i++)
            {
                w = "0" + w;
            }
            return w + ".HK";
        }
    }
}
