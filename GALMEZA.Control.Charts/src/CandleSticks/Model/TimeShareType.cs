/*
 * Holds the session layout for an intraday chart: minute counts for up to three sessions, their
 * total, and one timestamp per minute for the X axis. Assigning TradeTime recomputes all of these
 * from the session ranges, and TimeStartMin searches the same ranges to find which session a time
 * falls in. Until TradeTime gets a non-empty sequence, the counts keep their defaults (total 331)
 * and TimeXAxis stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    public class TimeShareType
    {
        //盘前
        public int ShareStartPointCount = 0;
        //盘中
        public int ShareMidPointCount = 0;
        //盘后
        public int ShareEndPointCount = 0;
        //全天（清盘集合竞价算入盘后）
        public int ShareTotalPointCount = 331;

        /// <summary>
        /// TimeStartMin reads this backing field directly.
        /// </summary>
        private IEnumerable<(DateTime StartTime, DateTime EndTime)> _tradeTime;
        public IEnumerable<(DateTime StartTime, DateTime EndTime)> TradeTime
        {
            get
            {
                return _tradeTime;
            }
            set
            {
                _tradeTime = value;
                // Setting TradeTime rebuilds the counts and TimeXAxis.
                SelectTimePoint(value);
            }
        }

        /// <summary>
        /// Each session adds its start and end minute, so the list holds one entry more per session
        /// than its minute count; e.g. sessions 9:30–11:30 and 13:00–15:00 give 242 entries while
        /// ShareTotalPointCount is 240.
        /// </summary>
        public List<DateTime> TimeXAxis = new List<DateTime>();

        private void SelectTimePoint(IEnumerable<(DateTime StartTime, DateTime EndTime)> tradeTimeLst)
        {
            // An empty sequence leaves all previous counts and TimeXAxis as they were.
            var tradeTimeCount = tradeTimeLst.Count();
            if (tradeTimeCount > 0)
            {
                ShareTotalPointCount = 0;
                ShareStartPointCount = 0;
                ShareMidPointCount = 0;
                ShareEndPointCount = 0;
                TimeXAxis.Clear();
                var index = 0;
                foreach (var item in tradeTimeLst)
                {
                    // The int cast drops partial minutes; a 90.5-minute session counts as 90.
                    var minute = (int)(item.EndTime - item.StartTime).TotalMinutes;
                    ShareTotalPointCount += minute;

                    // Only the first three sessions get their own count; any later session adds
                    // only to the total and the axis.
                    if (index == 0)
                    {
                        ShareStartPointCount = minute;
                    }
                    else if (index == 1)
                    {
                        ShareMidPointCount = minute;
                    }
                    else if (index == 2)
                    {
                        ShareEndPointCount = minute;
                    }

                    // The <= bound includes the session's end minute.
                    for (int i = 0; i <= minute; i++)
                    {
                        TimeXAxis.Add(item.StartTime.AddMinutes(i));
                    }

                    index++;
                }
            }
        }

        /// <summary>
        ///返回当前时间所在交易时段开始时间的分钟值,没查到返回-1
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public int TimeStartMin(DateTime dt)
        {
            // Sessions are checked in order and the first match wins; both bounds are inclusive,
            // only the time of day is compared, and the result is start.Minute, the minute within
            // the hour (a 9:30 start returns 30).
            foreach (var item in _tradeTime)
            {
                var start = item.StartTime;
                var end = item.EndTime;
                if (start.Day != end.Day) //港股等跨越0点的交易时间，
                {
                    // A wrapping session matches times after its start or before its end; e.g.
                    // 21:00 to 02:30 matches both 23:00 and 01:00.
                    if (dt.TimeOfDay >= start.TimeOfDay || dt.TimeOfDay <= end.TimeOfDay)
                    {
                        return start.Minute;
                    }
                }
                else if (dt.TimeOfDay >= start.TimeOfDay && dt.TimeOfDay <= end.TimeOfDay)
                {
                    return start.Minute;
                }
            }
            // No session covers dt.
            return -1;
        }
    }
}
