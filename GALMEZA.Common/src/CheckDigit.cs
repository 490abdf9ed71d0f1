/*
 * Validation helpers for numeric text input. CheckIsEndWithUnit strips one trailing K or M suffix
 * and passes the rest to CheckIsDigit's pattern, adding a check that at least one digit is
 * present.
 */
using System;
using System.Text.RegularExpressions;

namespace GALMEZA.Common
{
    /// <summary>
    /// 输入框的处理
    /// </summary>
    public class CheckDigit
    {
        /// <summary>
        /// 检测数据是否为数字（最多三位小数）
        /// </summary>
        public static bool CheckIsDigit(string data)
        {
            // The pattern allows an optional minus, any number of digits, an optional dot, then at
            // most three digits. "12.345" and "12345" match, but "1.2345" does not. Every part is
            // optional, so "" and "-" also match.
            Regex myReg = new Regex(@"^(-?[0-9]*[.]?[0-9]{0,3})$");
            return myReg.IsMatch(data);
        }

        /// <summary>
        /// 检测是不是终止位置 是不是k或者是m类型
        /// </summary>
        public static bool CheckIsEndWithUnit(string data)
        {
            if (data.ToUpper().EndsWith("K") || data.ToUpper().EndsWith("M"))
            {
                // The digit check is needed because CheckIsDigit accepts "" and "-". A bare "k"
                // therefore returns false, while "1.5k" leaves "1.5" and returns true. EndsWith
                // runs on the untrimmed text, so "5k " fails before this point.
                if (CheckDigit.CheckIsDigit(data.Trim().Substring(0, data.Trim().Length - 1)) && Regex.IsMatch(data, "[0-9]"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
    }
}
