using System;

namespace GALMEZA.Service
{
    /// <summary>
    /// 字符转换
    /// </summary>
    public static class DataConversion
    {
        /// <summary>
        /// 全角转半角
        /// </summary>
        public static string ToDBC(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                {
                    c[i] = (char)(c[i] - 65248);
                }
            }
            return new string(c);
        }
    }
}
