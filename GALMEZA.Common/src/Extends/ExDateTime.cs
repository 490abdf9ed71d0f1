/*
 * Converts a DateTime to milliseconds since local-time 1970-01-01, at 10,000 ticks per
 * millisecond.
 */
using System;

namespace GALMEZA.Common.Extends
{
    public static class ExDateTime
    {

        static long Time19700101 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).Ticks;
        public static long GetTime(this DateTime dt)
        {
            return (dt.Ticks - Time19700101) / 10000;
        }
    }
}
