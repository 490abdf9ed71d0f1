/*
 * Holds the date, title and value shown in the hover tooltip and turns them into display strings.
 * The date is formatted as yyyy-MM-dd, the weekday becomes a Chinese label, and the value is
 * formatted by ValUnit. ChartPanel fills it for the hovered point, and InfomationBox reads only
 * the string properties when drawing.
 */
using System;

namespace GALMEZA.Control.Charts.LineChart
{
    public class InfoBoxModel
    {

        /// <summary>
        /// 显示类型
        /// </summary>
        public enum ShowType
        {
            NORMAL = 0,
            RADTIO = 1,
            POSITIVEINT = 2
        }

        /// <summary>
        /// 当前日期时间
        /// </summary>
        public DateTime CurDate { get; set; }

        /// <summary>
        /// 当前日期
        /// </summary>
        public string DateStr
        {
            get
            {
                return this.CurDate.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// 周几
        /// </summary>
        public string DateWeek
        {
            get
            {
                return Week2Chinese(this.CurDate.DayOfWeek);

            }
        }
        /// <summary>
        /// 标题文字
        /// </summary>
        public string TitleStr { get; set; }

        /// <summary>
        /// 值本身
        /// </summary>
        private decimal _boxValue;
        /// <summary>
        /// Write-only; the value is read back only through BoxValueStr.
        /// </summary>
        public decimal BoxValue
        {
            set
            {
                this._boxValue = value;

            }
        }

        /// <summary>
        /// 值字符串展示
        /// </summary>
        public string BoxValueStr
        {
            get
            {
                // Formats with the current culture: NORMAL gives two grouped decimals, RADTIO
                // gives a percent that multiplies by 100 (0.756 gives 75.60%), and POSITIVEINT
                // gives a grouped whole number.
                switch (this.ValUnit)
                {
                    case ShowType.NORMAL:
                        return this._boxValue.ToString("N2");
                    case ShowType.RADTIO:
                        return this._boxValue.ToString("0.00%");
                    case ShowType.POSITIVEINT:
                        return this._boxValue.ToString("N0");
                    default:
                        return this._boxValue.ToString("N2");
                }

            }
        }


        /// <summary>
        /// 实例化
        /// </summary>
        public InfoBoxModel()
        {
            // Defaults let the box be drawn before any hover has set real values.
            this.CurDate = DateTime.Now;
            this.TitleStr = "";
            this.BoxValue = 0;
            this.ValUnit = ShowType.NORMAL;
        }
        /// <summary>
        /// 周几转化
        /// </summary>
        /// <param name="week">星期</param>
        /// <returns>中文星期</returns>
        private string Week2Chinese(DayOfWeek week)
        {
            // Stays empty only for a DayOfWeek outside the seven defined days.
            string chineseWeek = "";
            switch (week)
            {
                case DayOfWeek.Sunday:

                    chineseWeek = "周日";
                    break;
                case DayOfWeek.Monday:

                    chineseWeek = "周一";
                    break;
                case DayOfWeek.Tuesday:

                    chineseWeek = "周二";
                    break;
                case DayOfWeek.Wednesday:

                    chineseWeek = "周三";
                    break;
                case DayOfWeek.Thursday:

                    chineseWeek = "周四";
                    break;
                case DayOfWeek.Friday:

                    chineseWeek = "周五";
                    break;
                case DayOfWeek.Saturday:

                    chineseWeek = "周六";
                    break;
                default:
                    break;

            }

            return chineseWeek;
        }


        /// <summary>
        /// 值显示类型
        /// </summary>
        public ShowType ValUnit { get; set; }
    }
}
