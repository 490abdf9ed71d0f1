/*
 * Converts between plain integers and short unit strings ending in K or M.
 */
using System;

namespace GALMEZA.Common
{
    public class UnitConvert
    {
        /// <summary>
        /// 将带k的格式换为数值 如 3.1k=3100
        /// </summary>
        public static bool ConvertToInt(string dataStr, out int data)
        {
            data = 0;
            if (dataStr == null || dataStr.Length == 0)
            {
                return false;
            }
            // "3.1k" parses as 3.1 and gives 3100, while a bare "k" leaves an empty number and
            // returns false. Convert.ToInt32 rounds to the nearest integer and throws
            // OverflowException for results outside the int range.
            if (dataStr.EndsWith("K") || dataStr.EndsWith("k"))
            {
                double dataDouble;
                if (Double.TryParse(dataStr.Substring(0, dataStr.Length - 1), out dataDouble))
                {
                    data = System.Convert.ToInt32(1000 * dataDouble);
                    return true;
                }
                return false;//未知格式
            }
            else
            {
                return Int32.TryParse(dataStr, out data);
            }
        }

        /// <summary>
        /// 将数值换为带k的格式
        /// </summary>
        public static string ConvertIntToUnitStr(int inputdData)
        {
            double data = System.Convert.ToDouble(inputdData);
            // The thresholds are strict, so 1000 prints as "1000" and 1000000 as "1000K", while
            // 2500000 gives "2.5M"; negative values always fall through to the plain number.
            if (data > 1000000)
            {
                double m = data / 1000000;
                return String.Format("{0}M", m);
            }
            else if (data > 1000)
            {
                double k = data / 1000;
                return String.Format("{0}K", k);
            }
            else
            {
                return inputdData.ToString();
            }
        }
    }
}
